namespace App.Rendering
{
	/// <summary>
	/// An element that refers to another one by its xlink:href.
	/// </summary>
	internal abstract class SvgReferenceElement : SvgNamedElement
	{
		public SvgLinkAttribute GetHref()
		{
			return new SvgLinkAttribute(GetAttribute("href"));
		}
	}
}
