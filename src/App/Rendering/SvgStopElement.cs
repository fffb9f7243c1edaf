namespace App.Rendering
{
	/// <summary>
	/// A gradient stop: its offset (0 to 1) and colour with opacity.
	/// </summary>
	internal class SvgStopElement : SvgNode
	{
		public double Offset
		{
			get
			{
				SvgLengthAttribute offset = new SvgLengthAttribute(GetAttribute("offset"), 0);
				double value = offset.IsPercentage ? offset.Value / 100 : offset.Value;
				return value < 0 ? 0 : value > 1 ? 1 : value;
			}
		}

		/// <summary>
		/// stop-color (black by default; currentColor takes color).
		/// </summary>
		public SvgColor Color
		{
			get
			{
				SvgPaintAttribute color = new SvgPaintAttribute(GetAttribute("stop-color") ?? "black", GetProperty("color"));
				return color.GetColor() ?? new SvgColor(0, 0, 0);
			}
		}

		public double Opacity
		{
			get { return SvgNumberAttribute.Parse(GetAttribute("stop-opacity"), 1).Value; }
		}
	}
}
