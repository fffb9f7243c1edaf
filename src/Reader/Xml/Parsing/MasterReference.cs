using Core.Xml;

namespace Reader.Xml.Parsing
{
	/// <summary>
	/// A name one FO object gives and others refer to: master-name and master-reference,
	/// region-name, flow-name, id and ref-id. Key is the shared name object, so references compare
	/// by reference.
	/// </summary>
	internal class MasterReference : global::Xml.Parsing.Name
	{
		public MasterReference(string name, NameDictionary names) : base(name, names)
		{
		}
	}
}
