namespace App.Rendering
{
	/// <summary>
	/// An image element: a picture (or another drawing) from Href, in the box X, Y, Width,
	/// Height.
	/// </summary>
	internal class SvgImageElement : SvgNamedElement
	{
		public override int Type
		{
			get { return 12; }
		}

		public SvgStringAttribute Href
		{
			get { return new SvgStringAttribute(GetAttribute("href")); }
		}

		public SvgLengthAttribute GetX() { return new SvgLengthAttribute(GetAttribute("x"), 0); }
		public SvgLengthAttribute GetY() { return new SvgLengthAttribute(GetAttribute("y"), 0); }
		public SvgLengthAttribute GetWidth() { return new SvgSizeAttribute(GetAttribute("width"), 0); }
		public SvgLengthAttribute GetHeight() { return new SvgSizeAttribute(GetAttribute("height"), 0); }

		/// <summary>
		/// The place in the document, where the reader knows it; -1 otherwise.
		/// </summary>
		public int LineNumber
		{
			get { return -1; }
		}

		public int LinePosition
		{
			get { return -1; }
		}

		public SvgTransformAttribute Transform
		{
			get { return new SvgTransformAttribute(GetAttribute("transform")); }
		}

		public SvgClipAttribute Clip
		{
			get { return new SvgClipAttribute(this); }
		}

		public SvgOpacity Opacity
		{
			get { return new SvgOpacity(this); }
		}

		public SvgMaskingAttribute Masking
		{
			get { return new SvgMaskingAttribute(this); }
		}

		public SvgPaint Color
		{
			get { return new SvgPaint(this); }
		}
	}
}
