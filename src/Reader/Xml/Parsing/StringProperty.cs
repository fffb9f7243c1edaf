namespace Reader.Xml.Parsing
{
	/// <summary>
	/// A property value kept as text, such as a URI or an index key.
	/// </summary>
	internal class StringProperty : global::Xml.Parsing.String
	{
		public StringProperty(string value) : base(value)
		{
		}
	}
}
