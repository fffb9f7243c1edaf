using System.Xml;

namespace Core.Xml
{
  /// <summary>
  /// XmlValidatingReader that reads inner XML through its inner reader.
  /// </summary>
	internal class InnerXmlValidatingReader : System.Xml.XmlValidatingReader
	{
		public InnerXmlValidatingReader( System.Xml.XmlTextReader textReader )
			: base( textReader )
		{
		}

		/// <summary>
		/// Reads EntityReferences as normal text.
		/// </summary>
		public override string ReadInnerXml()
		{
			// Skips the base implementation and reads straight from the wrapped text reader.
			return Reader.ReadInnerXml();
		}
	}
}
