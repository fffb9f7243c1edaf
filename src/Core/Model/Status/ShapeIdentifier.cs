namespace Core.Model.Status
{
	/// <summary>
	/// The id of a shape, by which a shape's type attribute ("#name") finds its shape type.
	/// </summary>
	internal class ShapeIdentifier : CssValue
	{
		private string id;

		public ShapeIdentifier(string id)
		{
			this.id = id;
		}

		public int Type
		{
			get { return ValueTypes.String; }
		}

		public override string ToString()
		{
			return id;
		}

		public static readonly ParserBase.ParseHandler Handler = new ParserBase.ParseHandler(Parse);

		private static void Parse(XmlTokenReader token, AttributeParser parser, StyleTarget target)
		{
			target.Attributes.Add(token.CurrentName, new ShapeIdentifier(token.CurrentValue.Trim().ToString()));
		}
	}
}
