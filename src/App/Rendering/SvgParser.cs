using System.Collections;
using System.IO;
using System.Xml;
using App.Core;

namespace App.Rendering
{
	/// <summary>
	/// Builds the SVG tree of a document with System.Xml. Elements of other namespaces are left
	/// out quietly, title, desc and metadata too; any other element the tree has no node for is
	/// left out with a warning.
	/// </summary>
	internal class SvgParser
	{
		public const string Namespace = "http://www.w3.org/2000/svg";

		private SvgRootElement root;
		private Recorder recorder;

		public SvgParser(SvgRootElement root, Recorder recorder)
		{
			this.root = root;
			this.recorder = recorder;
		}

		public SvgRootElement Root
		{
			get { return root; }
		}

		/// <summary>
		/// Reads the document into the root. The internal DTD subset is read, external ones are
		/// not fetched. A root element other than svg leaves the drawing empty, with a warning.
		/// </summary>
		public void Parse(string text)
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Parse;
			settings.XmlResolver = null;
			XmlDocument document = new XmlDocument();
			document.XmlResolver = null;
			using (XmlReader reader = XmlReader.Create(new StringReader(text), settings))
				document.Load(reader);
			XmlElement element = document.DocumentElement;
			if (element == null || element.LocalName != "svg" || !IsSvg(element))
			{
				Warn("The document is no SVG drawing.", null);
				return;
			}
			root.Load(this, element, null);
		}

		private static bool IsSvg(XmlElement element)
		{
			return element.NamespaceURI == Namespace || element.NamespaceURI.Length == 0;
		}

		/// <summary>
		/// Adds the nodes of the child elements to list.
		/// </summary>
		public void LoadChildren(SvgNode parent, XmlElement element, IList list)
		{
			foreach (XmlNode child in element.ChildNodes)
			{
				XmlElement childElement = child as XmlElement;
				if (childElement == null)
					continue;
				SvgNode node = CreateNode(childElement, parent);
				if (node != null)
					list.Add(node);
			}
		}

		/// <summary>
		/// The node of an element, loaded with its children; null for an element left out.
		/// </summary>
		public SvgNode CreateNode(XmlElement element, SvgNode parent)
		{
			if (!IsSvg(element))
				return null;
			SvgNode node;
			switch (element.LocalName)
			{
				case "svg": node = new SvgRootElement(); break;
				case "g": node = new SvgGroupElement(); break;
				case "defs": node = new SvgDefinitionsElement(); break;
				case "switch": node = new SvgTransformGroup(); break;
				case "symbol": node = new SvgSymbolElement(); break;
				case "use": node = new SvgUseElement(); break;
				case "a": node = new SvgAnchorElement(); break;
				case "image": node = new SvgImageElement(); break;
				case "import": node = new SvgImportElement(); break;
				case "marker": node = new SvgMarkerElement(); break;
				case "mask": node = new SvgMaskElement(); break;
				case "clipPath": node = new SvgClipPathElement(); break;
				case "pattern": node = new SvgPatternElement(); break;
				case "linearGradient": node = new SvgGradientElement(false); break;
				case "radialGradient": node = new SvgGradientElement(true); break;
				case "stop": node = new SvgStopElement(); break;
				case "rect": node = new SvgRectElement(); break;
				case "circle": node = new SvgCircleElement(); break;
				case "ellipse": node = new SvgEllipseElement(); break;
				case "line": node = new SvgLineElement(); break;
				case "polyline": node = new SvgPolylineElement(); break;
				case "polygon": node = new SvgPolygonElement(); break;
				case "path": node = new SvgPathElement(); break;
				case "text": node = new SvgTextElement(); break;
				case "tspan": node = new SvgTSpanElement(); break;
				case "textPath": node = new SvgTextPathElement(); break;
				case "tref": node = new SvgTextReference(); break;
				case "title":
				case "desc":
				case "metadata":
					return null;
				default:
					Warn(string.Format("The SVG element {0} is not supported and is left out.", element.LocalName), parent);
					return null;
			}
			node.Load(this, element, parent);
			return node;
		}

		/// <summary>
		/// Reports a problem with the document, naming the element by its id where it has one.
		/// </summary>
		public void Warn(string message, SvgNode node)
		{
			if (recorder == null)
				return;
			string id = node == null ? null : node.GetAttribute("id");
			recorder.Warnings.Add(new Warning(id == null ? message : message + " (" + id + ")", "PDFP"));
		}
	}
}
