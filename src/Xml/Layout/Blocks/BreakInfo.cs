using System;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// What may happen at a break opportunity: Flags 0 no break, 1 a break allowed, 2 a break
	/// after a hyphenation point, 3 a forced break. Where two nodes meet, the stronger wins.
	/// </summary>
	internal struct BreakInfo
	{
		public byte Flags;

		public void Merge(ref BreakInfo other)
		{
			if(other.Flags > Flags)
				Flags = other.Flags;
		}
	}
}
