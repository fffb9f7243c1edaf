namespace Xml.Parsing.Elements
{
	/// <summary>
	/// What a parsed document knows of the factory that built it: the parser interface itself, so
	/// element handlers can be given the factory to read on with.
	/// </summary>
	internal interface FactoryDefault : IElementParser
	{
	}
}
