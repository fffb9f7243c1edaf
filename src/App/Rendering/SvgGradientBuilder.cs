using System.Collections;
using App.Core;
using Reader.Drawing;
using Reader.Drawing.Colors;

namespace App.Rendering
{
	/// <summary>
	/// Turns a linear or radial gradient into the colour an element is filled or stroked with.
	/// Attributes and stops the gradient leaves out come from the gradients its href names, in
	/// turn. In objectBoundingBox units the gradient is placed on the element's bounds, in user
	/// space percentages are taken of the viewport. The result is in user space; the output
	/// places it by the current transform. No stops give no colour, one stop a plain colour.
	/// </summary>
	internal class SvgGradientBuilder
	{
		private ArrayList chain = new ArrayList();
		private IColor color;

		public SvgGradientBuilder(SvgGradientElement gradient, BoundingBox bounds, BoundingBox viewport, ArrayList definitions, ArrayList transformStack, double scaleX, double scaleY)
		{
			for (SvgGradientElement item = gradient; item != null && !chain.Contains(item); item = Find(item.Href.Link.Value, definitions))
				chain.Add(item);

			ArrayList stops = new ArrayList();
			foreach (SvgGradientElement item in chain)
			{
				if (item.Stops.Count != 0)
				{
					stops = item.Stops;
					break;
				}
			}
			if (stops.Count == 0)
				return;
			if (stops.Count == 1)
			{
				SvgStopElement only = (SvgStopElement)stops[0];
				color = only.Color.ToColor(null, only.Opacity);
				return;
			}

			ArrayList brushStops = new ArrayList();
			double offset = 0;
			foreach (SvgStopElement stop in stops)
			{
				// Offsets never go back: a smaller one is taken as the largest before it.
				offset = System.Math.Max(offset, stop.Offset);
				brushStops.Add(new GradientBrush.GradientStop(offset, stop.Color.ToColor(null, stop.Opacity)));
			}

			bool boundingBox = ((SvgUnitsAttribute)Attribute("gradientUnits", new SvgUnitsAttribute(null, 1))).Value == 1;
			BoundingBox reference = boundingBox ? new BoundingBox(0, 0, 1, 1) : viewport;
			Point a, b;
			if (gradient.IsRadial)
			{
				double cx = Coordinate("cx", "50%", reference.Width, boundingBox);
				double cy = Coordinate("cy", "50%", reference.Height, boundingBox);
				double r = Coordinate("r", "50%", System.Math.Sqrt(reference.Width * reference.Width + reference.Height * reference.Height) / System.Math.Sqrt(2), boundingBox);
				double fx = Find("fx") == null ? cx : Coordinate("fx", "50%", reference.Width, boundingBox);
				double fy = Find("fy") == null ? cy : Coordinate("fy", "50%", reference.Height, boundingBox);
				a = new Point(fx, fy);
				b = new RadialBounds(cx, cy, r);
			}
			else
			{
				a = new Point(Coordinate("x1", "0%", reference.Width, boundingBox), Coordinate("y1", "0%", reference.Height, boundingBox));
				b = new Point(Coordinate("x2", "100%", reference.Width, boundingBox), Coordinate("y2", "0%", reference.Height, boundingBox));
			}

			GradientBrush brush = new GradientBrush(a, b, brushStops, false);
			GradientBrush.GradientPaint paint = (GradientBrush.GradientPaint)brush.Profile;
			paint.Spread = (GradientBrush.SpreadMode)(int)((SvgNumberAttribute)Attribute("spreadMethod", gradient.SpreadMethod)).Value;
			AffineTransform transform = new SvgTransformAttribute(Find("gradientTransform")).Matrix;
			if (boundingBox && bounds != null)
				transform = AffineTransform.Multiply(transform, new AffineTransform(bounds.Width, 0, 0, bounds.Height, bounds.Left, bounds.Bottom));
			paint.Transform = AffineTransform.Multiply(transform, new AffineTransform(scaleX, 0, 0, scaleY, 0, 0));
			color = brush;
		}

		public IColor Color
		{
			get { return color; }
		}

		private static SvgGradientElement Find(string href, ArrayList definitions)
		{
			if (href == null || !href.StartsWith("#"))
				return null;
			string id = href.Substring(1);
			foreach (object definition in definitions)
			{
				SvgGradientElement gradient = definition as SvgGradientElement;
				if (gradient != null && gradient.Core.Id.Value == id)
					return gradient;
			}
			return null;
		}

		/// <summary>
		/// The attribute of the first gradient in the chain that gives it, or null.
		/// </summary>
		private string Find(string name)
		{
			foreach (SvgGradientElement item in chain)
			{
				string value = item.GetAttribute(name);
				if (value != null)
					return value;
			}
			return null;
		}

		private object Attribute(string name, object fallback)
		{
			string value = Find(name);
			if (value == null)
				return fallback;
			if (name == "gradientUnits")
				return new SvgUnitsAttribute(value, 1);
			return SvgNumberAttribute.Parse(value, new string[] { "pad", "reflect", "repeat" }, 0);
		}

		/// <summary>
		/// In objectBoundingBox units a number is a fraction of the box (a percentage too); in
		/// user space a percentage is taken of the viewport length.
		/// </summary>
		private double Coordinate(string name, string defaultValue, double length, bool boundingBox)
		{
			SvgLengthAttribute value = new SvgLengthAttribute(Find(name) ?? defaultValue, 0);
			if (boundingBox)
				return value.IsPercentage ? value.Value / 100 : value.GetValue();
			return value.ToDouble(SvgLengthAttribute.DefaultFontSize, SvgLengthAttribute.DefaultFontSize / 2, length);
		}
	}
}
