using System.Xml;
using Core.Xml;

namespace Reader.Xml.Parsing
{
	/// <summary>
	/// White space alone between elements. Between blocks it is no content of its own; IsBlock
	/// tells which case it is.
	/// </summary>
	internal class WhitespaceElement : TextElement
	{
		private bool block;

		public WhitespaceElement(IXmlElement parent, ElementContext context, IXmlLineInfo lineInfo, string text, bool block, int lineFeed) : base(parent, context, lineInfo, text, lineFeed)
		{
			this.block = block;
		}

		public bool IsBlock
		{
			get { return block; }
		}
	}
}
