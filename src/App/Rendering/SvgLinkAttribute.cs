namespace App.Rendering
{
	/// <summary>
	/// The xlink:href of an element that refers to another one (a pattern or gradient it
	/// inherits from, the target of a reference element).
	/// </summary>
	internal class SvgLinkAttribute
	{
		private SvgStringAttribute link;

		public SvgLinkAttribute(string href)
		{
			link = new SvgStringAttribute(href);
		}

		public SvgStringAttribute Link
		{
			get { return link; }
		}
	}
}
