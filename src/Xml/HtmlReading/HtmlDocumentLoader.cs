/*
 * Builds a styled node tree from an HTML stream in one pass over the nodes HtmlSourceParser
 * yields. Each element becomes a TaggedRangeNode under the current parent, with its attributes and
 * inline style set on it. Linked style sheets are loaded when their link tag is met, and each
 * style element's text becomes embedded rules at its end tag. Load sets up HtmlSchema with this
 * parser's keywords.
 */
namespace Xml.HtmlReading
{
	using System;
	using System.Xml;
	using App.Core;
	using Core.Model;
	using Core.Model.Conditions;

	internal class HtmlDocumentLoader : ParserBase
	{
		public HtmlDocumentLoader() : base(ParserBase.ParserKind.Html, null)
		{
		}

		public void Load()
		{
			HtmlSchema.Initialize(this.Keywords);
		}

		/// <summary>
		/// Reads an HTML document into a tree of nodes with their style: style attributes, the
		/// rules of style elements and of linked style sheets (found from baseUri).
		/// </summary>
		public AttributeParser Parse(System.IO.Stream stream, string baseUri, Recorder recorder)
		{
			AttributeParser parser = new AttributeParser(this, recorder);
			parser.BaseUri = baseUri;
			HtmlSourceParser reader = (HtmlSourceParser)XmlTokenReader.Create(stream, Keywords, Elements);
			StyleTarget current = null;
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						TaggedRangeNode node = new TaggedRangeNode(reader.CurrentName, current, parser);
						if (parser.Root == null)
						{
							parser.Root = node;
						}
						for (bool more = reader.MoveToFirstAttribute(); more; more = reader.MoveToNextAttribute())
						{
							node.SetAttribute(reader.LocalName, reader.Value);
						}
						if (!CssString.IsNullOrEmpty(reader.CurrentValue))
						{
							Sheets.ParseStyle(reader.CurrentValue, parser, node);
						}
						// rel is matched in any case and as a substring, so "Alternate StyleSheet"
						// also counts; the "" + turns a missing rel into an empty string.
						if (node.LocalName == "link" && node.GetAttribute("href") != null && ("" + node.GetAttribute("rel")).ToLowerInvariant().Contains("stylesheet"))
						{
							string path = StyleSheetParser.ResolvePath(parser, node.GetAttribute("href"));
							try
							{
								RuleList rules = Sheets.LoadSheet(path, parser, StyleSheetCache.ParseScope.External);
								if (rules != null)
								{
									parser.Rules.Items.AddRange(rules.Items);
								}
							}
							catch (Exception e)
							{
								parser.Warn("Style sheet not read: " + e.Message, path);
							}
						}
						// Void and self-closed elements stay leaves; only elements with content
						// become the parent of what follows.
						if (!reader.IsEmptyElement)
						{
							current = node;
						}
						break;
					case XmlNodeType.EndElement:
						// HtmlSourceParser emits balanced end tags, so current is the element
						// being closed.
						ModelElement element = (ModelElement)current;
						if (element.LocalName == "style")
						{
							// The style text is parsed only now, when InnerText holds all of it.
							RuleList rules = Sheets.ParseSheet((CssString)element.InnerText, parser);
							rules.ApplyScope(StyleSheetCache.ParseScope.Embedded);
							parser.Rules.Items.AddRange(rules.Items);
						}
						current = current.Parent;
						break;
					case XmlNodeType.Text:
						TaggedRangeNode text = new TaggedRangeNode(reader.CurrentName, current, parser);
						text.Text = reader.Value;
						break;
				}
			}
			return parser;
		}
	}
}
