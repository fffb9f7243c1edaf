using App.Core;

namespace App.Rendering
{
	/// <summary>
	/// A basic shape or path. ShapeType: 1 rect, 2 circle, 3 line, 4 polyline, 5 polygon,
	/// 6 ellipse, 7 path.
	/// </summary>
	internal abstract class SvgShapeElement : SvgNamedElement
	{
		public override int Type
		{
			get { return 14; }
		}

		public abstract int ShapeType { get; }

		/// <summary>
		/// False where the geometry disables rendering, such as a rect of zero width.
		/// </summary>
		public virtual bool IsRendered
		{
			get { return true; }
		}

		public SvgDisplayAttribute Display
		{
			get { return new SvgDisplayAttribute(this); }
		}

		public SvgTransformAttribute Transform
		{
			get { return new SvgTransformAttribute(GetAttribute("transform")); }
		}

		public SvgClipAttribute Clip
		{
			get { return new SvgClipAttribute(this); }
		}

		public SvgMaskingAttribute Masking
		{
			get { return new SvgMaskingAttribute(this); }
		}

		public SvgOpacity Opacity
		{
			get { return new SvgOpacity(this); }
		}

		public SvgPaint Color
		{
			get { return new SvgPaint(this); }
		}

		protected SvgLengthAttribute Length(string name)
		{
			return new SvgLengthAttribute(GetAttribute(name), 0);
		}

		/// <summary>
		/// The radius reference of SVG: the viewport diagonal divided by the square root of 2.
		/// </summary>
		protected static double Diagonal(BoundingBox viewport)
		{
			return System.Math.Sqrt(viewport.Width * viewport.Width + viewport.Height * viewport.Height) / System.Math.Sqrt(2);
		}
	}
}
