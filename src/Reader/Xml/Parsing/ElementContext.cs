using System.Xml;
using App.Core;
using Core.Xml;

namespace Reader.Xml.Parsing
{
	/// <summary>
	/// The fo:root element, which is also the parsed document: it knows the parser that built the
	/// tree and the recorder its messages go to.
	/// </summary>
	internal class ElementContext : FoElement, IXmlDocument
	{
		private Recorder recorder;
		private FoParser parser;
		private Reader.Drawing.XpsDrawingContext resources;
		private double defaultFontSize = 12;

		public ElementContext(QualifiedName name, IXmlElement parent, IXmlLineInfo lineInfo, Recorder recorder, FoParser parser) : base(name, parent, null, lineInfo)
		{
			Document = this;
			this.recorder = recorder;
			this.parser = parser;
		}

		public global::Xml.Parsing.Elements.FactoryDefault Factory
		{
			get { return parser; }
		}

		/// <summary>
		/// The resources of the document the tree is formatted into, where fonts are found.
		/// </summary>
		public Reader.Drawing.XpsDrawingContext Resources
		{
			get { return resources; }
			set { resources = value; }
		}

		/// <summary>
		/// The size of text that gives no font-size: the settings' default font size, set with the
		/// resources (medium, 12pt, until then).
		/// </summary>
		public double DefaultFontSize
		{
			get { return defaultFontSize; }
			set { defaultFontSize = value; }
		}

		public Recorder Recorder
		{
			get { return recorder; }
		}
	}
}
