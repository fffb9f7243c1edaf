namespace Core.Model.Status
{
	/// <summary>
	/// The connection sites of a shape, where connectors attach; nothing is drawn for them. A
	/// shape with a text rectangle has them turned off.
	/// </summary>
	internal class ConnectionStyle : ShapeStyle
	{
		private bool enabled = true;

		public ConnectionStyle(ElementDefinition name, StyleTarget parent, AttributeParser context) : base(name, parent, context)
		{
		}

		public ConnectionStyle()
		{
		}

		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}
	}
}
