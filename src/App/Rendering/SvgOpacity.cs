namespace App.Rendering
{
	/// <summary>
	/// The opacity an element paints its fill and stroke with: its opacity times its (inherited)
	/// fill-opacity or stroke-opacity, each between 0 and 1.
	/// </summary>
	internal class SvgOpacity
	{
		private SvgNumberAttribute fill;
		private SvgNumberAttribute stroke;

		public SvgOpacity(SvgNode owner)
		{
			double opacity = Clamp(SvgNumberAttribute.Parse(owner.GetAttribute("opacity"), 1).Value);
			fill = new SvgNumberAttribute(opacity * Clamp(SvgNumberAttribute.Parse(owner.GetProperty("fill-opacity"), 1).Value));
			stroke = new SvgNumberAttribute(opacity * Clamp(SvgNumberAttribute.Parse(owner.GetProperty("stroke-opacity"), 1).Value));
		}

		private static double Clamp(double value)
		{
			return value < 0 ? 0 : value > 1 ? 1 : value;
		}

		public SvgNumberAttribute Fill
		{
			get { return fill; }
		}

		public SvgNumberAttribute Stroke
		{
			get { return stroke; }
		}
	}
}
