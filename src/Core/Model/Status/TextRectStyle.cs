namespace Core.Model.Status
{
	/// <summary>
	/// v:textpath: text set along the shape's path. A shape with one has a text rectangle.
	/// </summary>
	internal class TextRectStyle : ShapeStyle
	{
		public TextRectStyle(ElementDefinition name, StyleTarget parent, AttributeParser context) : base(name, parent, context)
		{
		}

		public TextRectStyle()
		{
		}

		/// <summary>
		/// True for a v:textpath the shape holds (the element has a name; the default one made
		/// by Bind has none) unless it is turned off.
		/// </summary>
		public bool HasTextRect
		{
			get { return Name != null && GetFlag("on", "on", true); }
		}
	}
}
