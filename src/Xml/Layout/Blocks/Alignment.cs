using System;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// How the content of a line aligns across it: on the baselines of the line's dominant font.
	/// </summary>
	internal class Alignment
	{
		private BaselineTable baselines;

		public Alignment(BaselineTable baselines)
		{
			this.baselines = baselines;
		}

		public BaselineTable Baselines
		{
			get { return baselines; }
		}
	}
}
