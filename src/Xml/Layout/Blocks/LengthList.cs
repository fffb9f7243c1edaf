using System;
using System.Collections;
using Xml.Layout.Spans;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// The minimum, optimum and maximum lengths a line's content adds up to, one range for each
	/// adjustment level (0 the spaces inside text); a level not yet added to is zero.
	/// </summary>
	internal class LengthList
	{
		private ArrayList levels = new ArrayList();

		public LengthRange this[int level]
		{
			get
			{
				if(level < levels.Count)
					return (LengthRange)levels[level];
				return new LengthRange(0, 0, 0);
			}
			set
			{
				while(levels.Count <= level)
					levels.Add(new LengthRange(0, 0, 0));
				levels[level] = value;
			}
		}
	}
}
