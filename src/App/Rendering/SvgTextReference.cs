namespace App.Rendering
{
	/// <summary>
	/// A tref element, which the painter leaves out.
	/// </summary>
	internal class SvgTextReference : SvgReferenceElement
	{
	}
}
