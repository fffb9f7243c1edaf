namespace App.Rendering
{
	/// <summary>
	/// A textPath: its text is set along the path Href names, from StartOffset on.
	/// </summary>
	internal class SvgTextPathElement : SvgTextPositioning
	{
		public SvgStringAttribute Href
		{
			get { return new SvgStringAttribute(GetAttribute("href")); }
		}

		public SvgLengthAttribute StartOffset
		{
			get { return new SvgLengthAttribute(GetAttribute("startOffset"), 0); }
		}
	}
}
