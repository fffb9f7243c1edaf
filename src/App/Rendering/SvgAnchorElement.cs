namespace App.Rendering
{
	/// <summary>
	/// An a element: a link over its children, to "#id" in the document or to a URI.
	/// </summary>
	internal class SvgAnchorElement : SvgContainer
	{
		public override int Type
		{
			get { return 18; }
		}

		public SvgStringAttribute Href
		{
			get { return new SvgStringAttribute(GetAttribute("href")); }
		}

		public SvgOpacity Opacity
		{
			get { return new SvgOpacity(this); }
		}

		public SvgClipAttribute Clip
		{
			get { return new SvgClipAttribute(this); }
		}
	}
}
