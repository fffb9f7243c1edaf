using System;
using Xml.Layout.Spans;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// The box of a glyph or a run on its line: its bounds, how far it is shifted from the line's
	/// baseline, and the baselines it aligns on.
	/// </summary>
	internal struct BoxInfo
	{
		public FormattingContext Bounds;
		public double Shift;
		public BaselineTable Baselines;
	}
}
