using System;
using System.Collections;

namespace App.Drawing.Document
{
	/// <summary>
	/// The z-order key of a layer: a path of numbers, one per nesting level, compared level by
	/// level. A key combined with a parent key is the parent's path followed by its own.
	/// </summary>
	internal class PageOptions : IComparable
	{
		private double[] levels;

		public PageOptions()
		{
			levels = new double[] {0};
		}

		public PageOptions(double level)
		{
			levels = new double[] {level};
		}

		public PageOptions(int level) : this((double)level)
		{
		}

		public PageOptions(PageOptions key, PageOptions parent)
		{
			levels = new double[parent.levels.Length + key.levels.Length];
			parent.levels.CopyTo(levels, 0);
			key.levels.CopyTo(levels, parent.levels.Length);
		}

		public int Count
		{
			get { return levels.Length; }
		}

		public double GetName(int index)
		{
			return levels[index];
		}

		public double GetLevel(int index)
		{
			return levels[index];
		}

		/// <summary>
		/// A shorter path that is a prefix of a longer one sorts first.
		/// </summary>
		public int CompareTo(object obj)
		{
			PageOptions other = (PageOptions)obj;
			for (int i = 0; i < levels.Length && i < other.levels.Length; i++)
				if (levels[i] != other.levels[i])
					return levels[i] < other.levels[i] ? -1 : 1;
			return levels.Length == other.levels.Length ? 0 : levels.Length < other.levels.Length ? -1 : 1;
		}

		public override bool Equals(object obj)
		{
			return obj is PageOptions && CompareTo(obj) == 0;
		}

		public override int GetHashCode()
		{
			int hash = 0;
			foreach (double level in levels)
				hash = hash * 31 + level.GetHashCode();
			return hash;
		}
	}
}
