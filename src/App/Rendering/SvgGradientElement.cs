using System.Collections;

namespace App.Rendering
{
	/// <summary>
	/// A linearGradient or radialGradient paint server. Its stops are its children; attributes
	/// and stops it does not give are taken from the gradient its href names.
	/// </summary>
	internal class SvgGradientElement : SvgContainer
	{
		private static readonly string[] SpreadKeywords = { "pad", "reflect", "repeat" };

		private bool isRadial;

		public SvgGradientElement(bool isRadial)
		{
			this.isRadial = isRadial;
		}

		public bool IsRadial
		{
			get { return isRadial; }
		}

		public SvgLinkAttribute Href
		{
			get { return new SvgLinkAttribute(GetAttribute("href")); }
		}

		public SvgUnitsAttribute GradientUnits
		{
			get { return new SvgUnitsAttribute(GetAttribute("gradientUnits"), 1); }
		}

		public SvgTransformAttribute GradientTransform
		{
			get { return new SvgTransformAttribute(GetAttribute("gradientTransform")); }
		}

		/// <summary>
		/// 0 pad, 1 reflect, 2 repeat.
		/// </summary>
		public SvgNumberAttribute SpreadMethod
		{
			get { return SvgNumberAttribute.Parse(GetAttribute("spreadMethod"), SpreadKeywords, 0); }
		}

		/// <summary>
		/// The stop children, in order.
		/// </summary>
		public ArrayList Stops
		{
			get
			{
				ArrayList stops = new ArrayList();
				foreach (object child in children)
					if (child is SvgStopElement)
						stops.Add(child);
				return stops;
			}
		}
	}
}
