namespace App.Rendering
{
	/// <summary>
	/// A marker: drawn at the vertices of paths and lines that refer to it.
	/// </summary>
	internal class SvgMarkerElement : SvgContainer
	{
		private static readonly string[] UnitKeywords = { "strokeWidth", "userSpaceOnUse" };

		public SvgLengthAttribute MarkerWidth { get { return new SvgSizeAttribute(GetAttribute("markerWidth"), 3); } }
		public SvgLengthAttribute MarkerHeight { get { return new SvgSizeAttribute(GetAttribute("markerHeight"), 3); } }
		public SvgLengthAttribute RefX { get { return new SvgLengthAttribute(GetAttribute("refX"), 0); } }
		public SvgLengthAttribute RefY { get { return new SvgLengthAttribute(GetAttribute("refY"), 0); } }

		public SvgViewBox ViewBox
		{
			get { return new SvgViewBox(GetAttribute("viewBox")); }
		}

		/// <summary>
		/// 0 for strokeWidth (the default), 1 for userSpaceOnUse.
		/// </summary>
		public SvgNumberAttribute MarkerUnits
		{
			get { return SvgNumberAttribute.Parse(GetAttribute("markerUnits"), UnitKeywords, 0); }
		}

		public SvgNumberAttribute Overflow
		{
			get { return SvgSymbolElement.Clipping(this); }
		}

		public OrientAttribute Orient
		{
			get { return new OrientAttribute(GetAttribute("orient")); }
		}

		/// <summary>
		/// orient: auto, or a fixed angle (given in degrees, kept in radians).
		/// </summary>
		internal class OrientAttribute
		{
			private bool isAuto;
			private SvgNumberAttribute angle;

			public OrientAttribute(string text)
			{
				isAuto = text != null && text.Trim() == "auto";
				angle = new SvgNumberAttribute(SvgNumberAttribute.Parse(text, 0).Value * System.Math.PI / 180);
			}

			public bool IsAuto
			{
				get { return isAuto; }
			}

			public SvgNumberAttribute Angle
			{
				get { return angle; }
			}
		}
	}
}
