using System.Xml;
using Core.Xml;

namespace Reader.Xml.Parsing
{
	/// <summary>
	/// Character data in the FO tree, an element named #text. Line ends are kept as the given
	/// line-feed character.
	/// </summary>
	internal class TextElement : FoElement
	{
		protected string text;

		public TextElement(IXmlElement parent, ElementContext context, IXmlLineInfo lineInfo, string text, int lineFeed) : base(FoNames.Text, parent, context, lineInfo)
		{
			string feed = ((char)lineFeed).ToString();
			this.text = text.Replace("\r\n", feed).Replace("\r", feed).Replace("\n", feed);
		}

		public string Text
		{
			get { return text; }
		}
	}
}
