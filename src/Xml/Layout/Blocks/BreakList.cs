using System;
using System.Collections;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// The break points of the line being filled, in order. Stop is true once the last break
	/// point lies past the line's width: the content after the last break point that fits goes
	/// on the next line. Rollback takes the overflowing break points back.
	/// </summary>
	internal class BreakList
	{
		/// <summary>
		/// The list a measuring pass fills; its break points are looked up by index.
		/// </summary>
		internal class Indexed : BreakList
		{
			public Indexed(double width) : base(width)
			{
			}
		}

		private ArrayList points = new ArrayList();
		private double width;

		public BreakList(double width)
		{
			this.width = width;
		}

		public BreakPoint Add(BreakInfo info, FlowNode previous, FlowNode next)
		{
			BreakPoint point = new BreakPoint();
			point.Info = info;
			point.Previous = previous;
			point.Next = next;
			points.Add(point);
			return point;
		}

		public BreakPoint Last
		{
			get { return points.Count == 0 ? null : (BreakPoint)points[points.Count - 1]; }
		}

		public int Count
		{
			get { return points.Count; }
		}

		public BreakPoint this[int index]
		{
			get { return (BreakPoint)points[index]; }
		}

		public bool Stop
		{
			get { return Last != null && Last.Width > width; }
		}

		public void Rollback()
		{
			while(Stop)
				points.RemoveAt(points.Count - 1);
		}
	}
}
