namespace App.Rendering
{
	/// <summary>
	/// The inherited marker-start, marker-mid and marker-end references ("#id"); the marker
	/// property sets all three.
	/// </summary>
	internal class SvgMarkers
	{
		private SvgStringAttribute start;
		private SvgStringAttribute mid;
		private SvgStringAttribute end;

		public SvgMarkers(SvgNode owner)
		{
			string all = owner.GetProperty("marker");
			start = SvgStringAttribute.FromUrl(owner.GetProperty("marker-start") ?? all);
			mid = SvgStringAttribute.FromUrl(owner.GetProperty("marker-mid") ?? all);
			end = SvgStringAttribute.FromUrl(owner.GetProperty("marker-end") ?? all);
		}

		public SvgStringAttribute Start
		{
			get { return start; }
		}

		public SvgStringAttribute Mid
		{
			get { return mid; }
		}

		public SvgStringAttribute End
		{
			get { return end; }
		}
	}
}
