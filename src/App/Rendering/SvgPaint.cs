/*
 * Collects the fill and stroke settings of one element and parses them once, in the constructor.
 * Each value is looked up through GetProperty, so an unset value comes from the nearest ancestor
 * that sets it. The getters return the parsed objects, and HasFill and HasStroke decide whether
 * anything is painted.
 */
using System.Drawing.Drawing2D;

namespace App.Rendering
{
	/// <summary>
	/// The fill and stroke properties of an element, inherited from its ancestors where it sets
	/// none: fill black, no stroke, stroke width 1, butt caps, miter joins, miter limit 4.
	/// </summary>
	internal class SvgPaint
	{
		private static readonly string[] FillRules = { "nonzero", "evenodd" };

		private SvgPaintAttribute fill;
		private SvgPaintAttribute stroke;
		private SvgLengthAttribute strokeWidth;
		private LineCapAttribute lineCap;
		private LineJoinAttribute lineJoin;
		private SvgNumberAttribute miterLimit;
		private SvgLengthList dashArray;
		private SvgLengthAttribute dashOffset;
		private SvgNumberAttribute fillRule;

		public SvgPaint(SvgNode owner)
		{
			// Color is read once and passed to both paints, so currentColor resolves to the same
			// colour in fill and stroke.
			string color = owner.GetProperty("color");
			string fillText = owner.GetProperty("fill");
			// Only fill falls back to black; a stroke that nothing sets arrives as null, which
			// SvgPaintAttribute reads as none.
			fill = new SvgPaintAttribute(fillText == null ? "black" : fillText, color);
			stroke = new SvgPaintAttribute(owner.GetProperty("stroke"), color);
			// Width 1 applies both when the value is unset and when it does not parse as a length.
			strokeWidth = new SvgLengthAttribute(owner.GetProperty("stroke-width"), 1);
			lineCap = new LineCapAttribute(owner.GetProperty("stroke-linecap"));
			lineJoin = new LineJoinAttribute(owner.GetProperty("stroke-linejoin"));
			miterLimit = SvgNumberAttribute.Parse(owner.GetProperty("stroke-miterlimit"), 4);
			dashArray = new SvgLengthList(owner.GetProperty("stroke-dasharray"));
			dashOffset = new SvgLengthAttribute(owner.GetProperty("stroke-dashoffset"), 0);
			// Any other text, or none at all, gives index 0 (nonzero).
			fillRule = SvgNumberAttribute.Parse(owner.GetProperty("fill-rule"), FillRules, 0);
		}

		public SvgPaintAttribute Fill
		{
			get { return fill; }
		}

		public SvgPaintAttribute Stroke
		{
			get { return stroke; }
		}

		public SvgLengthAttribute StrokeWidth
		{
			get { return strokeWidth; }
		}

		public LineCapAttribute StrokeLineCap
		{
			get { return lineCap; }
		}

		public LineJoinAttribute StrokeLineJoin
		{
			get { return lineJoin; }
		}

		public SvgNumberAttribute StrokeMiterLimit
		{
			get { return miterLimit; }
		}

		public SvgLengthList StrokeDashArray
		{
			get { return dashArray; }
		}

		public SvgLengthAttribute StrokeDashOffset
		{
			get { return dashOffset; }
		}

		/// <summary>
		/// 0 for nonzero, 1 for evenodd.
		/// </summary>
		public SvgNumberAttribute FillRule
		{
			get { return fillRule; }
		}

		public bool HasFill()
		{
			// A url reference counts as a fill even when it has no fallback colour.
			return !fill.IsNone && (fill.GetColor() != null || fill.IsReference);
		}

		public bool HasStroke()
		{
			// A stroke also needs a positive width in user units: 0 or -1 turns it off, while 1mm
			// counts as about 2.83.
			return !stroke.IsNone && (stroke.GetColor() != null || stroke.IsReference) && strokeWidth.GetValue() > 0;
		}

		internal class LineCapAttribute
		{
			private LineCap cap = LineCap.Flat;

			public LineCapAttribute(string text)
			{
				// Any other value, null included, keeps the flat cap. The comparison is exact, so
				// a value with blanks around it stays flat.
				if (text == "round")
					cap = LineCap.Round;
				else if (text == "square")
					cap = LineCap.Square;
			}

			public LineCap Cap
			{
				get { return cap; }
			}
		}

		internal class LineJoinAttribute
		{
			private LineJoin join = LineJoin.Miter;

			public LineJoinAttribute(string text)
			{
				if (text == "round")
					join = LineJoin.Round;
				else if (text == "bevel")
					join = LineJoin.Bevel;
			}

			public LineJoin Join
			{
				get { return join; }
			}
		}
	}
}
