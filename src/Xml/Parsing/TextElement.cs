/*
 * Element node standing for a text, CDATA or whitespace node, created by Factory.ParseTextNode
 * with the reader's Value as its text.
 */
using System.Xml;
using Core.Xml;

namespace Xml.Parsing {
	/// <summary>
	/// Pseudo element with text string
	/// </summary>
	internal class TextElement : Element {
	
		//*****************
		//  Field
		//*****************

		protected string text;

		//*****************
		//  Construct
		//*****************

		public TextElement( QualifiedName @class, IXmlElement parent, IXmlDocument sheet, IXmlLineInfo lineInfo, string text ) : base( @class, parent, sheet, lineInfo ) { 
			// The text is kept as given, without trimming, so whitespace-only nodes keep their
			// whitespace.
			this.text = text;
		}

		//*********************

		public string Text {
			get { 
				return text;
			}
		}
	}
}
