namespace App.Rendering
{
	/// <summary>
	/// A tspan element.
	/// </summary>
	internal class SvgTSpanElement : SvgTextPositioning
	{
	}
}
