namespace Core.Model.Status
{
	/// <summary>
	/// v:textbox: the text a shape holds. Its text is not drawn.
	/// </summary>
	internal class TextBoxStyle : ShapeStyle
	{
		public TextBoxStyle(ElementDefinition name, StyleTarget parent, AttributeParser context) : base(name, parent, context)
		{
		}

		public TextBoxStyle()
		{
		}
	}
}
