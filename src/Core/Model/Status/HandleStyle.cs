namespace Core.Model.Status
{
	/// <summary>
	/// v:handles: where the adjust values of a shape can be dragged; nothing is drawn for it.
	/// </summary>
	internal class HandleStyle : ShapeStyle
	{
		public HandleStyle(ElementDefinition name, StyleTarget parent, AttributeParser context) : base(name, parent, context)
		{
		}

		public HandleStyle()
		{
		}
	}
}
