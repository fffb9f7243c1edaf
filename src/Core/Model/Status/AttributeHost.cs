namespace Core.Model.Status
{
	/// <summary>
	/// An element that takes attributes merged from elsewhere, as a shape's fill and stroke take
	/// the shape's fillcolor and strokecolor.
	/// </summary>
	internal interface AttributeHost
	{
		AttributeCollection2 Attributes { get; }

		void AddAttribute(ElementDefinition name, CssValue value);
	}
}
