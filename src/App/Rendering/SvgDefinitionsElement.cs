namespace App.Rendering
{
	/// <summary>
	/// A defs element: its children are only painted where they are referred to.
	/// </summary>
	internal class SvgDefinitionsElement : SvgContainer
	{
	}
}
