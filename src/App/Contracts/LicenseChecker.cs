/*
 * Runs a whole conversion from the constructor. Convert loads the input, passing it through the
 * stylesheet first when one is given, and WriteDocument reads the styles, lists, settings and
 * pictures into hashtables. Blocks then walks the body, sending paragraphs to Paragraph, Inlines
 * and Run, and tables to Table, and EndSection closes each section into a page-sequence. The
 * methods share their state through instance fields: target is the FO element that inline content
 * goes into, paragraphBlock is the current paragraph's block, fields is the stack of open complex
 * fields, and outline collects the entries that WriteOutline turns into a bookmark-tree at the
 * end.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using App.Core;

namespace App.Contracts
{
	/// <summary>
	/// Turns one WordprocessingML 2003 document (Word 2003 XML; the Word 2007 forms are mapped
	/// onto it by Word2007Mapper) into an fo:root tree, during construction: sections become page
	/// masters and page sequences with their headers and footers, paragraphs and runs blocks and
	/// inlines with the style hierarchy and the direct formatting, numbered paragraphs list
	/// blocks, tables FO tables, and fields, links, bookmarks, footnotes, pictures and breaks their
	/// FO forms. Status follows the licence state Security reports: 0 where it reports none, and
	/// then nothing is converted. Errors go to the recorder, as with the XHTML converter.
	/// </summary>
	internal class LicenseChecker
	{
		/// <summary>
		/// Child, Children, Attr and Val match only names in this namespace, so w: elements and
		/// attributes under any other namespace URI are not read.
		/// </summary>
		public const string W = "http://schemas.microsoft.com/office/word/2003/wordml";
		/// <summary>
		/// Bookmark starts (aml:annotation) and aml:content wrappers are read from this namespace;
		/// any other element in it is skipped.
		/// </summary>
		public const string Aml = "http://schemas.microsoft.com/aml/2001/core";
		/// <summary>
		/// Picture turns only elements of this namespace inside a w:pict into graphics.
		/// </summary>
		public const string Vml = "urn:schemas-microsoft-com:vml";
		/// <summary>
		/// FoElement creates every output element in this namespace with the prefix fo.
		/// </summary>
		public const string Fo = "http://www.w3.org/1999/XSL/Format";

		/// <summary>
		/// Set to 1 once the licence check passes and before conversion starts, so it stays 1 even
		/// when the conversion later records an error.
		/// </summary>
		private int status;
		private WordMlOptions options;
		private Recorder recorder;
		private XmlDocument document;
		private XmlDocument fo;
		private XmlElement root;
		/// <summary>
		/// EndSection appends page masters here as sections close, and WriteOutline inserts the
		/// bookmark-tree right after it.
		/// </summary>
		private XmlElement masters;
		/// <summary>
		/// Keyed by w:styleId; a later style with the same id replaces an earlier one.
		/// </summary>
		private Hashtable styles = new Hashtable();
		/// <summary>
		/// listDefs is keyed by listDefId and lists by ilfo: a paragraph's ilfo finds its list,
		/// whose ilst finds the definition holding the level formats.
		/// </summary>
		private Hashtable listDefs = new Hashtable();
		private Hashtable lists = new Hashtable();
		/// <summary>
		/// Per ilfo, an int[9] holding the current number at each level; -1 means that level has
		/// not started yet.
		/// </summary>
		private Hashtable counters = new Hashtable();
		/// <summary>
		/// binData elements by w:name; an imagedata src that matches one is embedded as a data URL.
		/// </summary>
		private Hashtable pictures = new Hashtable();
		/// <summary>
		/// The latest hdr or ftr for each key such as "header-odd" or "footer-first". It is kept
		/// across sections, so later sections reuse it.
		/// </summary>
		private Hashtable headers = new Hashtable();
		/// <summary>
		/// Each entry is object[] { level, id, source }: for a heading the level is 0–8 and the
		/// source is the w:p element; for a bookmark the level is -1 and the source is its name.
		/// </summary>
		private ArrayList outline = new ArrayList();
		private XmlElement defaultParagraphStyle;
		private XmlElement docDefaults;
		private bool evenAndOdd;
		/// <summary>
		/// In points. docPr defaultTabStop replaces it in twips: 720 becomes 36.
		/// </summary>
		private double defaultTab = 36;
		private int sections;
		/// <summary>
		/// Counts notes across the whole document, so note marks keep rising from section to
		/// section.
		/// </summary>
		private int footnotes;
		private int ids;
		/// <summary>
		/// While a field's code is being read, the top entry is a StringBuilder; after the
		/// separator it is object[] { skip, outer target }.
		/// </summary>
		private Stack fields = new Stack();
		private XmlElement paragraphBlock;
		private XmlElement target;
		/// <summary>
		/// The current paragraph's tab stops as string[] { pos, val, leader }, sorted by position;
		/// tabIndex counts the tabs already used in that paragraph.
		/// </summary>
		private ArrayList tabs;
		private int tabIndex;
		/// <summary>
		/// Bookmark names met between paragraphs; Paragraph anchors them at the start of the next
		/// paragraph and then clears the list.
		/// </summary>
		private ArrayList marks = new ArrayList();
		/// <summary>
		/// The list-block created last and its ilfo, so that consecutive items of the same list
		/// share one list-block.
		/// </summary>
		private XmlElement lastList;
		private string lastIlfo;

		public LicenseChecker(Stream input, ref Stream output, WordMlOptions options, Recorder recorder)
		{
			// A stream with no stylesheet: the input is read as WordML directly.
			Convert(null, input, output, options, recorder);
		}

		/// <summary>
		/// The document at the second path run through the XSLT stylesheet at the first; without
		/// a stylesheet the document itself.
		/// </summary>
		public LicenseChecker(string first, string second, ref Stream output, WordMlOptions options, Recorder recorder)
		{
			// A null or empty first path means no stylesheet is used.
			XmlTextReader stylesheet = null;
			if (first != null && first.Length > 0)
			{
				stylesheet = new XmlTextReader(first);
				// With a null resolver, the stylesheet's external references are not fetched while
				// it is read.
				stylesheet.XmlResolver = null;
			}
			Convert(stylesheet, second, output, options, recorder);
		}

		/// <summary>
		/// The document of the second stream run through the XSLT stylesheet of the first.
		/// </summary>
		public LicenseChecker(Stream first, Stream second, ref Stream output, WordMlOptions options, Recorder recorder)
		{
			// The first stream is always read as a stylesheet, unlike the path form, which can
			// skip it.
			XmlTextReader stylesheet = new XmlTextReader(first);
			stylesheet.XmlResolver = null;
			Convert(stylesheet, second, output, options, recorder);
		}

		/// <summary>
		/// 0 when the licence state reports nothing and no conversion was made.
		/// </summary>
		public int Status
		{
			get { return status; }
		}

		/// <summary>
		/// Converts the input (a stream or a path), transformed first where a stylesheet is given.
		/// </summary>
		private void Convert(XmlReader stylesheet, object input, Stream output, WordMlOptions options, Recorder recorder)
		{
			// Called outside the try, so anything it throws leaves the constructor instead of
			// going to the recorder.
			App.Model.LicenseManager.VerifyLicense();
			string state = Security.Invoke("c", new object[] { LicenseKeyParser.Parse(Security.CurrentKey) }) as string;
			// A null or empty state returns at once: status stays 0, and options, recorder and the
			// output are never touched.
			if (state == null || state.Length == 0)
				return;
			status = 1;
			this.options = options;
			this.recorder = recorder;
			try
			{
				if (stylesheet != null)
				{
					// The transform result is buffered in memory and rewound to position 0, so
					// Load reads it from the start; without the rewind, Load would begin at the
					// end of the buffer.
					XslTransform transform = new XslTransform();
					transform.Load(stylesheet, null, new System.Security.Policy.Evidence());
					XPathDocument source = input is string ? new XPathDocument((string)input) : new XPathDocument((Stream)input);
					MemoryStream buffer = new MemoryStream();
					transform.Transform(source, new XsltArgumentList(), buffer, null);
					buffer.Position = 0;
					document = Load(buffer);
				}
				else if (input is string)
				{
					// The file is opened read-only and closed as soon as it is parsed.
					using (Stream file = new FileStream((string)input, FileMode.Open, FileAccess.Read))
						document = Load(file);
				}
				else
					document = Load((Stream)input);
				WriteDocument();
				// The declaration can only be added here, because fo is created inside
				// WriteDocument.
				fo.InsertBefore(fo.CreateXmlDeclaration("1.0", "utf-8", null), fo.DocumentElement);
				// UTF8Encoding(false) writes no byte-order mark. The writer is flushed but not
				// closed, so the caller's output stream stays open.
				XmlTextWriter writer = new XmlTextWriter(output, new UTF8Encoding(false));
				fo.WriteTo(writer);
				writer.Flush();
			}
			catch (XsltCompileException xsltException)
			{
				// The catches run from most specific to most general. For example, a root element
				// outside the WordML namespace throws XmlException in WriteDocument and is
				// recorded as a parse error.
				recorder.Errors.Add(new Error("XSL transformation failed: incorrect XSL or XML file", "WordML", xsltException));
			}
			catch (XmlException xmlException)
			{
				recorder.Errors.Add(new Error("Error while parsing WordML tree", "WordML", xmlException));
			}
			catch (Exception exception)
			{
				recorder.Errors.Add(new Error("Internal error", "WordML", exception));
			}
		}

		private static XmlDocument Load(Stream input)
		{
			XmlDocument result = new XmlDocument();
			result.XmlResolver = null;
			// Without this, whitespace-only text such as a w:t holding one space would be dropped,
			// and the words on either side of it would run together.
			result.PreserveWhitespace = true;
			result.Load(input);
			return result;
		}

		// ---------------------------------------------------------------- document

		private void WriteDocument()
		{
			XmlElement word = document.DocumentElement;
			if (word.NamespaceURI != W)
				throw new XmlException("The document is not a WordprocessingML document.");
			// EndProgress is in the finally block, so progress is closed even when the conversion
			// throws.
			recorder.BeginProgress("Converting WordML", 0);
			try
			{
				// Runs before any output is built, because Paragraph, Run and Table look up
				// styles, lists and pictures in these tables.
				ReadDefinitions(word);

				fo = new XmlDocument();
				root = FoElement("root");
				fo.AppendChild(root);
				string font = "Times New Roman";
				XmlElement defaultFonts = Child(Child(word, "fonts"), "defaultFonts");
				if (defaultFonts != null && Attr(defaultFonts, "ascii") != null)
					font = Attr(defaultFonts, "ascii");
				// FontFamily quotes names that contain spaces: Times New Roman becomes 'Times New
				// Roman'.
				root.SetAttribute("font-family", FontFamily(font));
				root.SetAttribute("font-size", Pt(10));
				if (docDefaults != null)
					RunProperties(Child(Child(docDefaults, "rPrDefault"), "rPr"), root);
				// Appended before any page-sequence, since the layout-master-set has to come first
				// in fo:root.
				masters = FoElement("layout-master-set");
				root.AppendChild(masters);

				XmlElement body = Child(word, "body");
				if (body != null)
				{
					XmlElement flow = FoElement("flow");
					flow.SetAttribute("flow-name", "xsl-region-body");
					// Blocks may replace flow at each section break; what comes back holds the
					// content after the last break.
					Blocks(body, ref flow, true);
					// A trailing flow with content, or a document that made no section at all,
					// gets a page sequence with default page settings; a body ending in its own
					// sectPr leaves an empty flow here and adds nothing.
					if (flow.HasChildNodes || sections == 0)
						EndSection(null, flow);
				}
				XmlElement last = null;
				foreach (XmlNode node in root.ChildNodes)
					if (node.LocalName == "page-sequence")
						last = (XmlElement)node;
				// The marker goes at the end of the last sequence's last child, its flow, so
				// NUMPAGES citations resolve to the document's last page.
				if (last != null)
				{
					XmlElement end = FoElement("block");
					end.SetAttribute("id", "wordml-end");
					last.LastChild.AppendChild(end);
				}
				// Outline entries are gathered in every case, but the bookmark-tree is written
				// only when the options ask for it.
				if (options != null && options.AddBookmarks && outline.Count > 0)
					WriteOutline();
			}
			finally
			{
				recorder.EndProgress();
			}
		}

		/// <summary>
		/// The document's styles, list definitions, settings and pictures.
		/// </summary>
		private void ReadDefinitions(XmlElement word)
		{
			XmlElement styleList = Child(word, "styles");
			if (styleList != null)
			{
				foreach (XmlElement style in Children(styleList, "style"))
				{
					if (Attr(style, "styleId") != null)
						styles[Attr(style, "styleId")] = style;
					string isDefault = Attr(style, "default");
					// A paragraph style marked default by on, 1 or true; if several are marked,
					// the last one wins.
					if ((isDefault == "on" || isDefault == "1" || isDefault == "true") && Attr(style, "type") == "paragraph")
						defaultParagraphStyle = style;
				}
				if (Child(styleList, "docDefaults") != null)
					docDefaults = Child(styleList, "docDefaults");
			}
			XmlElement listList = Child(word, "lists");
			if (listList != null)
			{
				foreach (XmlElement def in Children(listList, "listDef"))
					if (Attr(def, "listDefId") != null)
						listDefs[Attr(def, "listDefId")] = def;
				foreach (XmlElement list in Children(listList, "list"))
					if (Attr(list, "ilfo") != null)
						lists[Attr(list, "ilfo")] = list;
			}
			XmlElement docPr = Child(word, "docPr");
			if (docPr != null)
			{
				// Only an explicit on turns even and odd headers on; a missing or off setting
				// leaves them off.
				if (Toggle(docPr, "evenAndOddHeaders") == true)
					evenAndOdd = true;
				string tab = Val(docPr, "defaultTabStop");
				if (tab != null)
					defaultTab = Number(tab) / 20;
			}
			// Searched across the whole document, so pictures stored anywhere can be found by
			// name.
			foreach (XmlElement data in word.GetElementsByTagName("binData", W))
				if (Attr(data, "name") != null)
					pictures[Attr(data, "name")] = data;
		}

		/// <summary>
		/// The block-level content of a body, a cell, a header or a footnote. In a body a section
		/// ends at a paragraph's sectPr or at the body's own, and flow starts afresh.
		/// </summary>
		private void Blocks(XmlElement parent, ref XmlElement flow, bool body)
		{
			foreach (XmlNode node in parent.ChildNodes)
			{
				// Text and whitespace between elements is ignored at block level.
				XmlElement element = node as XmlElement;
				if (element == null)
					continue;
				if (element.NamespaceURI == W)
				{
					switch (element.LocalName)
					{
						case "p":
							// The paragraph is converted first, because a paragraph holding a
							// sectPr is the last one of its section.
							Paragraph(element, flow);
							XmlElement sectPr = Child(Child(element, "pPr"), "sectPr");
							if (body && sectPr != null)
							{
								EndSection(sectPr, flow);
								// The new flow goes back to the caller through ref, so the
								// caller's later blocks land in the next section.
								flow = FoElement("flow");
								flow.SetAttribute("flow-name", "xsl-region-body");
							}
							break;
						case "tbl":
							flow.AppendChild(Table(element));
							break;
						case "sectPr":
							if (body)
							{
								EndSection(element, flow);
								flow = FoElement("flow");
								flow.SetAttribute("flow-name", "xsl-region-body");
							}
							break;
						// Property elements are not walked as content; binData is read through the
						// pictures table instead.
						case "pPr":
						case "tblPr":
						case "binData":
							break;
						// Any other w: element is walked as a container. Outside w:, only bookmark
						// starts and aml:content are read from Aml, and other namespaces are
						// walked into.
						default:
							Blocks(element, ref flow, body);
							break;
					}
				}
				else if (element.NamespaceURI == Aml && element.LocalName == "annotation" && Attr(element, "type") == "Word.Bookmark.Start")
					marks.Add(Attr(element, "name"));
				else if (element.NamespaceURI != Aml || element.LocalName == "content")
					Blocks(element, ref flow, body);
			}
		}

		// ---------------------------------------------------------------- sections

		private void EndSection(XmlElement sectPr, XmlElement flow)
		{
			// sectPr is null for the trailing flow, so every lookup below falls back to its
			// default.
			sections++;
			string name = "section" + sections;
			double width = 612, height = 792, top = 72, bottom = 72, left = 90, right = 90, header = 36, footer = 36;
			XmlElement size = Child(sectPr, "pgSz");
			if (size != null)
			{
				// Twips are converted to points: w="12240" gives 612.
				width = Twips(Attr(size, "w"), width);
				height = Twips(Attr(size, "h"), height);
				// The swap happens only when the size is still given as portrait, so a size
				// already wider than it is tall is not swapped back.
				if (Attr(size, "orient") == "landscape" && width < height)
				{
					double swap = width;
					width = height;
					height = swap;
				}
			}
			// Rotated pages turn a quarter: portrait ones come out landscape and landscape ones portrait.
			if (options != null && options.Rotate)
			{
				double swap = width;
				width = height;
				height = swap;
			}
			XmlElement margins = Child(sectPr, "pgMar");
			if (margins != null)
			{
				// Negative top and bottom margins are taken as their absolute values; the gutter
				// is added to the left margin.
				top = Math.Abs(Twips(Attr(margins, "top"), top));
				bottom = Math.Abs(Twips(Attr(margins, "bottom"), bottom));
				left = Twips(Attr(margins, "left"), left) + Twips(Attr(margins, "gutter"), 0);
				right = Twips(Attr(margins, "right"), right);
				header = Twips(Attr(margins, "header"), header);
				footer = Twips(Attr(margins, "footer"), footer);
			}
			// Capping keeps top - header and bottom - footer from going negative. With top 72 and
			// header 36, the page margin is 36 and the region-before extent and body margin are
			// each 36.
			header = Math.Min(header, top);
			footer = Math.Min(footer, bottom);

			// A section without a header or footer of a kind keeps the one before it.
			foreach (XmlElement part in Children(sectPr, null))
			{
				if (part.LocalName != "hdr" && part.LocalName != "ftr")
					continue;
				string type = Attr(part, "type");
				// A part with no type counts as odd, which is the kind used on every page when
				// there is no title page and no even/odd split.
				headers[(part.LocalName == "hdr" ? "header-" : "footer-") + (type == null ? "odd" : type)] = part;
			}
			bool first = Toggle(sectPr, "titlePg") == true;
			string[] kinds = first ? (evenAndOdd ? new string[] { "first", "odd", "even" } : new string[] { "first", "odd" })
				: (evenAndOdd ? new string[] { "odd", "even" } : new string[] { "odd" });

			XmlElement columns = Child(sectPr, "cols");
			foreach (string kind in kinds)
			{
				XmlElement master = FoElement("simple-page-master");
				master.SetAttribute("master-name", name + "-" + kind);
				master.SetAttribute("page-width", Pt(width));
				master.SetAttribute("page-height", Pt(height));
				master.SetAttribute("margin-top", Pt(header));
				master.SetAttribute("margin-bottom", Pt(footer));
				master.SetAttribute("margin-left", Pt(left));
				master.SetAttribute("margin-right", Pt(right));
				XmlElement region = FoElement("region-body");
				region.SetAttribute("margin-top", Pt(top - header));
				region.SetAttribute("margin-bottom", Pt(bottom - footer));
				// Columns are set only for more than one column; num is copied as written, and
				// space defaults to 36 points.
				if (columns != null && Attr(columns, "num") != null && Number(Attr(columns, "num")) > 1)
				{
					region.SetAttribute("column-count", Attr(columns, "num"));
					region.SetAttribute("column-gap", Pt(Twips(Attr(columns, "space"), 36)));
				}
				master.AppendChild(region);
				XmlElement before = FoElement("region-before");
				before.SetAttribute("region-name", "header-" + kind);
				before.SetAttribute("extent", Pt(top - header));
				master.AppendChild(before);
				XmlElement after = FoElement("region-after");
				after.SetAttribute("region-name", "footer-" + kind);
				after.SetAttribute("extent", Pt(bottom - footer));
				master.AppendChild(after);
				masters.AppendChild(master);
			}
			// A section with one kind of page refers to its simple master directly; otherwise a
			// page-sequence-master chooses among the kinds.
			string reference = name + "-odd";
			if (kinds.Length > 1)
			{
				XmlElement sequenceMaster = FoElement("page-sequence-master");
				sequenceMaster.SetAttribute("master-name", name);
				XmlElement alternatives = FoElement("repeatable-page-master-alternatives");
				foreach (string kind in kinds)
				{
					XmlElement condition = FoElement("conditional-page-master-reference");
					condition.SetAttribute("master-reference", name + "-" + kind);
					// first comes first among the alternatives, so it takes the first page.
					// Without an even/odd split, odd has no condition and serves every other page.
					if (kind == "first")
						condition.SetAttribute("page-position", "first");
					else if (evenAndOdd)
						condition.SetAttribute("odd-or-even", kind);
					alternatives.AppendChild(condition);
				}
				sequenceMaster.AppendChild(alternatives);
				masters.AppendChild(sequenceMaster);
				reference = name;
			}

			XmlElement sequence = FoElement("page-sequence");
			sequence.SetAttribute("master-reference", reference);
			XmlElement numbering = Child(sectPr, "pgNumType");
			bool physical = options != null && options.UsePhysicalPageNumbers;
			// With physical numbering the section's start number is ignored and pages keep
			// counting.
			if (!physical && numbering != null && Attr(numbering, "start") != null)
				sequence.SetAttribute("initial-page-number", Attr(numbering, "start"));
			string start = Val(sectPr, "type");
			// A section that starts on an odd or even page gets auto-odd or auto-even, unless
			// blank pages are to be avoided or a start number was already set.
			if ((options == null || !options.AvoidBlankPages) && !sequence.HasAttribute("initial-page-number"))
			{
				if (start == "oddPage" || start == "odd-page")
					sequence.SetAttribute("initial-page-number", "auto-odd");
				else if (start == "evenPage" || start == "even-page")
					sequence.SetAttribute("initial-page-number", "auto-even");
			}
			foreach (string kind in kinds)
			{
				foreach (string side in new string[] { "header-", "footer-" })
				{
					XmlElement part = headers[side + kind] as XmlElement;
					if (part == null)
						continue;
					XmlElement content = FoElement("static-content");
					content.SetAttribute("flow-name", side + kind);
					XmlElement holder = content;
					// holder is a local copy, so Blocks cannot swap out the sequence's
					// static-content element; body is false, so no section breaks are taken from
					// headers.
					Blocks(part, ref holder, false);
					sequence.AppendChild(content);
				}
			}
			// The flow goes last, after all static-content, as a page-sequence requires.
			sequence.AppendChild(flow);
			root.AppendChild(sequence);
		}

		// ---------------------------------------------------------------- paragraphs

		private void Paragraph(XmlElement p, XmlElement container)
		{
			XmlElement pPr = Child(p, "pPr");
			// FO property names mapped to values, plus internal keys starting with #, for list and
			// outline data that must not become attributes.
			Hashtable properties = new Hashtable();
			ArrayList stops = new ArrayList();
			// The ?? "" keeps the Hashtable key non-null, since a null key would throw.
			XmlElement style = styles[Val(pPr, "pStyle") ?? ""] as XmlElement;
			if (style == null)
				style = defaultParagraphStyle;
			// The layers go from weakest to strongest: document defaults, then the style chain
			// from base to derived, then direct pPr, each overwriting the one before. For example,
			// a base style centred and a direct jc right give text-align end.
			if (docDefaults != null)
				ParagraphProperties(Child(Child(docDefaults, "pPrDefault"), "pPr"), properties, stops);
			ArrayList chain = StyleChain(style);
			foreach (XmlElement link in chain)
				ParagraphProperties(Child(link, "pPr"), properties, stops);
			ParagraphProperties(pPr, properties, stops);

			XmlElement block = FoElement("block");
			// Paragraph styles' run formatting goes on the block, so runs inherit it.
			foreach (XmlElement link in chain)
				RunProperties(Child(link, "rPr"), block);
			foreach (DictionaryEntry entry in properties)
				if (!((string)entry.Key).StartsWith("#"))
					block.SetAttribute((string)entry.Key, (string)entry.Value);

			int level = -1;
			// If there is no outlineLvl, a style named "heading N" gives level N-1: "heading 2"
			// gives 1. A non-number after the prefix parses as 0, giving -1, so no entry is made.
			if (properties["#outline"] != null)
				level = (int)properties["#outline"];
			else if (style != null && Val(style, "name") != null && Val(style, "name").ToLowerInvariant().StartsWith("heading "))
				level = (int)Number(Val(style, "name").Substring(8)) - 1;
			if (level >= 0 && level < 9)
			{
				// The heading keeps the p element in the outline, so WriteOutline can read its
				// title text later.
				string id = "wordml-h" + (++ids);
				block.SetAttribute("id", id);
				outline.Add(new object[] { level, id, p });
			}

			string ilfo = properties["#ilfo"] as string;
			XmlElement list = ilfo == null ? null : lists[ilfo] as XmlElement;
			// A numbered paragraph's block goes into a list item rather than straight into the
			// container.
			if (list != null)
				ListItem(container, block, list, ilfo, properties["#ilvl"] as string ?? "0", properties);
			else
				container.AppendChild(block);

			// Sorting is numeric, so Leader can move through the stops from left to right in the
			// order the tabs appear.
			stops.Sort(new StopComparer());
			tabs = stops;
			tabIndex = 0;
			paragraphBlock = block;
			// Inline content goes into the block until a link, a field or a page break redirects
			// target.
			target = block;
			// Bookmarks that stand between paragraphs mark the next one.
			foreach (string mark in marks)
				Bookmark(mark);
			// Cleared so each queued bookmark is anchored only once.
			marks.Clear();
			Inlines(p);
			// An empty paragraph keeps its line, as in Word; so does the part after a page break.
			if (block.InnerText.Length == 0 && block.SelectNodes("*[local-name()!='inline' and local-name()!='basic-link']").Count == 0)
				block.AppendChild(fo.CreateTextNode("\u00A0"));
			// A paragraph holding only a bookmark anchor still gets a non-breaking space. After a
			// page break, target is the new block inside the paragraph, and it gets the same space
			// if nothing followed the break.
			if (target != block && target.InnerText.Length == 0 && !target.HasChildNodes)
				target.AppendChild(fo.CreateTextNode("\u00A0"));
		}

		private ArrayList StyleChain(XmlElement style)
		{
			ArrayList chain = new ArrayList();
			// Styles are put in front as basedOn is followed, so the chain runs from base to
			// derived. The Contains check stops a cycle: A based on B based on A gives [B, A]. A
			// null style gives an empty list.
			while (style != null && !chain.Contains(style))
			{
				chain.Insert(0, style);
				style = styles[Val(style, "basedOn") ?? ""] as XmlElement;
			}
			return chain;
		}

		private void ParagraphProperties(XmlElement pPr, Hashtable p, ArrayList stops)
		{
			if (pPr == null)
				return;
			foreach (XmlElement property in Children(pPr, null))
			{
				string val = Attr(property, "val");
				switch (property.LocalName)
				{
					case "jc":
						// Any other value, including left, maps to start.
						p["text-align"] = val == "center" ? "center" : val == "right" || val == "end" ? "end" : val == "both" || val == "distribute" ? "justify" : "start";
						break;
					case "ind":
						string leftIndent = Attr(property, "left");
						if (leftIndent != null)
							p["start-indent"] = Pt(Number(leftIndent) / 20);
						string rightIndent = Attr(property, "right");
						if (rightIndent != null)
							p["end-indent"] = Pt(Number(rightIndent) / 20);
						if (Attr(property, "first-line") != null)
							p["text-indent"] = Pt(Number(Attr(property, "first-line")) / 20);
						// Read after first-line, so hanging wins when both are given: hanging 360
						// gives text-indent -18pt.
						if (Attr(property, "hanging") != null)
							p["text-indent"] = Pt(-Number(Attr(property, "hanging")) / 20);
						break;
					case "spacing":
						if (Attr(property, "before") != null)
							p["space-before"] = Pt(Number(Attr(property, "before")) / 20);
						if (Attr(property, "after") != null)
							p["space-after"] = Pt(Number(Attr(property, "after")) / 20);
						if (Attr(property, "line") != null)
						{
							string rule = Attr(property, "line-rule");
							double line = Number(Attr(property, "line"));
							// An auto rule counts in 240ths of a line, scaled by 1.2 as a factor:
							// 360 gives 1.8. Other rules are twips as points: 280 gives 14pt.
							p["line-height"] = rule == null || rule == "auto" ? (line / 240 * 1.2).ToString("0.###", CultureInfo.InvariantCulture) : Pt(line / 20);
						}
						break;
					case "keepNext":
						// Toggle reads the first keepNext child of pPr, so the value depends on
						// the property's own val, such as off.
						p["keep-with-next"] = Toggle(pPr, "keepNext") == true ? "always" : "auto";
						break;
					case "keepLines":
						p["keep-together"] = Toggle(pPr, "keepLines") == true ? "always" : "auto";
						break;
					case "pageBreakBefore":
						p["break-before"] = Toggle(pPr, "pageBreakBefore") == true ? "page" : "auto";
						break;
					case "pBdr":
						foreach (XmlElement side in Children(property, null))
						{
							string edge = side.LocalName == "left" ? "start" : side.LocalName == "right" ? "end" : side.LocalName == "top" ? "before" : side.LocalName == "bottom" ? "after" : null;
							if (edge == null)
								continue;
							Border(side, p, edge);
							// The space attribute is used as points as it stands, without dividing
							// by 20.
							if (Attr(side, "space") != null)
								p["padding-" + edge] = Pt(Number(Attr(side, "space")));
						}
						break;
					case "shd":
						string fill = Attr(property, "fill");
						if (fill != null && fill != "auto")
							p["background-color"] = "#" + fill;
						break;
					case "listPr":
						if (Val(property, "ilvl") != null)
							p["#ilvl"] = Val(property, "ilvl");
						if (Val(property, "ilfo") != null)
							p["#ilfo"] = Val(property, "ilfo") == "0" ? null : Val(property, "ilfo");
						break;
					case "outlineLvl":
						p["#outline"] = (int)Number(val);
						break;
					case "tabs":
						foreach (XmlElement tab in Children(property, "tab"))
						{
							string position = Attr(tab, "pos");
							// A stop at the same position, possibly inherited from a style, is
							// removed first. A clear stop therefore only removes, and any other
							// kind replaces.
							for (int i = stops.Count - 1; i >= 0; i--)
								if (((string[])stops[i])[0] == position)
									stops.RemoveAt(i);
							if (Attr(tab, "val") != "clear")
								stops.Add(new string[] { position, Attr(tab, "val"), Attr(tab, "leader") });
						}
						break;
				}
			}
		}

		private class StopComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				// Positions are compared as numbers, so 720 sorts before 1440, which a string
				// comparison would reverse.
				return Number(((string[])x)[0]).CompareTo(Number(((string[])y)[0]));
			}
		}

		/// <summary>
		/// A border of a paragraph or a cell, given as its side ("before", "start", ...).
		/// </summary>
		private void Border(XmlElement border, Hashtable p, string edge)
		{
			string val = Attr(border, "val");
			if (val == null || val == "nil" || val == "none")
			{
				p["border-" + edge + "-style"] = "none";
				return;
			}
			// Any value not matched here, such as single or thick, becomes solid.
			p["border-" + edge + "-style"] = val == "double" ? "double" : val == "dotted" ? "dotted" : val.StartsWith("dash") ? "dashed" : "solid";
			// sz is in eighths of a point and defaults to 4: 4 gives 0.5pt, and the width never
			// goes below 0.25pt.
			p["border-" + edge + "-width"] = Pt(Math.Max(Number(Attr(border, "sz") ?? "4") / 8, 0.25));
			string color = Attr(border, "color");
			p["border-" + edge + "-color"] = color == null || color == "auto" ? "black" : "#" + color;
		}

		/// <summary>
		/// Character formatting on an FO element: fonts, size, weight, style, decoration, colour,
		/// highlight, shading, vertical alignment, capitals, spacing.
		/// </summary>
		private void RunProperties(XmlElement rPr, XmlElement target)
		{
			if (rPr == null)
				return;
			foreach (XmlElement property in Children(rPr, null))
			{
				string val = Attr(property, "val");
				switch (property.LocalName)
				{
					case "rFonts":
						// The ascii font is used, falling back to h-ansi.
						string font = Attr(property, "ascii") ?? Attr(property, "h-ansi");
						if (font != null)
							target.SetAttribute("font-family", FontFamily(font));
						break;
					case "b":
						target.SetAttribute("font-weight", Toggle(rPr, "b") == true ? "bold" : "normal");
						break;
					case "i":
						target.SetAttribute("font-style", Toggle(rPr, "i") == true ? "italic" : "normal");
						break;
					case "u":
						// Any value other than none underlines. strike and dstrike write the same
						// attribute, so whichever comes later in rPr wins.
						target.SetAttribute("text-decoration", val == "none" ? "no-underline" : "underline");
						break;
					case "strike":
					case "dstrike":
						target.SetAttribute("text-decoration", Toggle(rPr, property.LocalName) == true ? "line-through" : "no-line-through");
						break;
					case "color":
						if (val != null && val != "auto")
							target.SetAttribute("color", "#" + val);
						break;
					case "sz":
						// sz is in half-points: 24 gives 12pt.
						target.SetAttribute("font-size", Pt(Number(val) / 2));
						break;
					case "highlight":
						if (val != null && val != "none")
							target.SetAttribute("background-color", Highlight(val));
						break;
					case "shd":
						string fill = Attr(property, "fill");
						if (fill != null && fill != "auto")
							target.SetAttribute("background-color", "#" + fill);
						break;
					case "vertAlign":
						if (val == "superscript" || val == "subscript")
						{
							target.SetAttribute("baseline-shift", val == "superscript" ? "super" : "sub");
							target.SetAttribute("font-size", "67%");
						}
						break;
					case "caps":
						if (Toggle(rPr, "caps") == true)
							target.SetAttribute("text-transform", "uppercase");
						break;
					case "smallCaps":
						if (Toggle(rPr, "smallCaps") == true)
							target.SetAttribute("font-variant", "small-caps");
						break;
					case "spacing":
						// Twentieths of a point: 20 gives 1pt letter spacing.
						target.SetAttribute("letter-spacing", Pt(Number(val) / 20));
						break;
				}
			}
			// A superscript keeps its size relative to the run's own size.
			string size = Val(rPr, "sz");
			// Only when this rPr has both sz and vertAlign, and a shift was set. sz 24 with
			// superscript gives 24 / 2 × 0.67 = 8.04pt in place of 67%.
			if (size != null && Val(rPr, "vertAlign") != null && target.GetAttribute("baseline-shift").Length > 0)
				target.SetAttribute("font-size", Pt(Number(size) / 2 * 0.67));
		}

		private static string Highlight(string name)
		{
			switch (name)
			{
				case "darkBlue": return "#000080";
				case "darkCyan": return "#008080";
				case "darkGreen": return "#008000";
				case "darkMagenta": return "#800080";
				case "darkRed": return "#800000";
				case "darkYellow": return "#808000";
				case "darkGray": return "#808080";
				case "lightGray": return "#C0C0C0";
				// CSS green is darker than this, so the bright form is written in hex.
				case "green": return "#00FF00";
				case "magenta": return "#FF00FF";
				case "cyan": return "#00FFFF";
			}
			return name;
		}

		// ---------------------------------------------------------------- lists

		/// <summary>
		/// Places a numbered paragraph's block as the body of a list item, in the list block that
		/// holds the paragraphs numbered just before it, with its label from the level's text.
		/// </summary>
		private XmlElement ListItem(XmlElement container, XmlElement block, XmlElement list, string ilfo, string ilvl, Hashtable properties)
		{
			// A missing definition or level leaves levels[] empty at that index, and the defaults
			// below are used.
			XmlElement def = listDefs[Val(list, "ilst") ?? ""] as XmlElement;
			int level = (int)Number(ilvl);
			XmlElement[] levels = new XmlElement[9];
			// Levels outside 0–8 are treated as level 0.
			if (level < 0 || level > 8)
				level = 0;
			if (def != null)
				foreach (XmlElement lvl in Children(def, "lvl"))
				{
					int index = (int)Number(Attr(lvl, "ilvl"));
					if (index >= 0 && index < 9)
						levels[index] = lvl;
				}
			// An override that holds its own lvl replaces that whole level.
			foreach (XmlElement over in Children(list, "lvlOverride"))
			{
				int index = (int)Number(Attr(over, "ilvl"));
				if (index >= 0 && index < 9 && Child(over, "lvl") != null)
					levels[index] = Child(over, "lvl");
			}

			int[] count = counters[ilfo] as int[];
			if (count == null)
			{
				count = new int[9];
				for (int i = 0; i < 9; i++)
					count[i] = -1;
				counters[ilfo] = count;
			}
			// The first item at a level takes the level's start value, then any startOverride,
			// else 1; later items add 1.
			if (count[level] < 0)
			{
				count[level] = levels[level] == null || Val(levels[level], "start") == null ? 1 : (int)Number(Val(levels[level], "start"));
				foreach (XmlElement over in Children(list, "lvlOverride"))
					if ((int)Number(Attr(over, "ilvl")) == level && Val(over, "startOverride") != null)
						count[level] = (int)Number(Val(over, "startOverride"));
			}
			else
				count[level]++;
			// Deeper levels reset, so they restart. Items at levels 0, 1, 1, 0, 1 are numbered 1,
			// 1, 2, 2, 1.
			for (int i = level + 1; i < 9; i++)
				count[i] = -1;

			XmlElement lvlElement = levels[level];
			// With no level definition the text is "%<level+1>.". "%1.%2." with counts [2, 3]
			// gives "2.3.". Math.Max shows 1 for a level not yet started.
			string text = lvlElement == null ? "%" + (level + 1) + "." : Val(lvlElement, "lvlText") ?? "";
			StringBuilder label = new StringBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == '%' && i + 1 < text.Length && char.IsDigit(text[i + 1]))
				{
					int of = text[i + 1] - '1';
					if (of >= 0 && of < 9)
						label.Append(FormatNumber(Math.Max(count[of], 1), levels[of] == null ? "0" : Val(levels[of], "nfc") ?? "0"));
					i++;
				}
				else if (text[i] >= '\uF000' && text[i] <= '\uF0FF')
					label.Append(text[i] == '\uF0A7' ? '\u25AA' : '\u2022');
				else
					label.Append(text[i]);
			}

			// The level's indents in twips are overridden by the paragraph's own start-indent, or
			// by a negative text-indent read back through Length. Left 720 with hanging 360 gives
			// a label at 18pt and a body at 36pt.
			double left = 0, hanging = 0;
			XmlElement ind = Child(Child(lvlElement, "pPr"), "ind");
			if (ind != null)
			{
				left = Number(Attr(ind, "left") ?? "0") / 20;
				hanging = Number(Attr(ind, "hanging") ?? "0") / 20;
			}
			if (properties["start-indent"] != null)
				left = Length((string)properties["start-indent"]);
			if (properties["text-indent"] != null && Length((string)properties["text-indent"]) < 0)
				hanging = -Length((string)properties["text-indent"]);
			// Removed from the block because list-item-body and list-item-label now carry the
			// indents.
			block.RemoveAttribute("start-indent");
			block.RemoveAttribute("text-indent");

			XmlElement listBlock = container.LastChild as XmlElement;
			// The list-block is reused only if it is still the container's last child and belongs
			// to the same ilfo; any block in between starts a new list-block.
			if (listBlock == null || listBlock != lastList || lastIlfo != ilfo)
			{
				listBlock = FoElement("list-block");
				listBlock.SetAttribute("provisional-distance-between-starts", Pt(hanging));
				listBlock.SetAttribute("provisional-label-separation", "0pt");
				container.AppendChild(listBlock);
				lastList = listBlock;
				lastIlfo = ilfo;
			}
			XmlElement item = FoElement("list-item");
			XmlElement labelElement = FoElement("list-item-label");
			labelElement.SetAttribute("start-indent", Pt(left - hanging));
			labelElement.SetAttribute("end-indent", "label-end()");
			// The label is set in the paragraph's font unless its level names one of its own.
			XmlElement labelBlock = FoElement("block");
			foreach (XmlAttribute attribute in block.Attributes)
				if (attribute.Name.StartsWith("font-") || attribute.Name == "color")
					labelBlock.SetAttribute(attribute.Name, attribute.Value);
			if (lvlElement != null)
			{
				RunProperties(Child(lvlElement, "rPr"), labelBlock);
				string font = labelBlock.GetAttribute("font-family");
				// A label still set in a symbol font falls back to the paragraph's font, because
				// its characters were turned into Unicode bullets above.
				if (font.IndexOf("Symbol") >= 0 || font.IndexOf("Wingdings") >= 0)
				{
					labelBlock.RemoveAttribute("font-family");
					if (block.HasAttribute("font-family"))
						labelBlock.SetAttribute("font-family", block.GetAttribute("font-family"));
				}
			}
			labelBlock.AppendChild(fo.CreateTextNode(label.ToString()));
			labelElement.AppendChild(labelBlock);
			XmlElement body = FoElement("list-item-body");
			body.SetAttribute("start-indent", Pt(left));
			body.AppendChild(block);
			item.AppendChild(labelElement);
			item.AppendChild(body);
			listBlock.AppendChild(item);
			return item;
		}

		private static string FormatNumber(int value, string nfc)
		{
			// 1 and 2 give upper and lower Roman, 3 and 4 upper and lower letters, 22 a two-digit
			// decimal, 23 a bullet and 255 nothing; any other value gives plain decimal.
			switch (nfc)
			{
				case "1": return Roman(value).ToUpperInvariant();
				case "2": return Roman(value);
				case "3": return Letters(value).ToUpperInvariant();
				case "4": return Letters(value);
				case "22": return value.ToString("00", CultureInfo.InvariantCulture);
				case "23": return "\u2022";
				case "255": return "";
			}
			return value.ToString(CultureInfo.InvariantCulture);
		}

		private static string Roman(int value)
		{
			// Greedy subtraction, largest value first: 14 takes x and then iv, giving "xiv"; 0
			// gives an empty string.
			string[] symbols = { "m", "cm", "d", "cd", "c", "xc", "l", "xl", "x", "ix", "v", "iv", "i" };
			int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
			StringBuilder result = new StringBuilder();
			for (int i = 0; i < values.Length; i++)
				while (value >= values[i])
				{
					result.Append(symbols[i]);
					value -= values[i];
				}
			return result.ToString();
		}

		private static string Letters(int value)
		{
			// The letter repeats rather than carrying over: 1 gives a, 26 z, 27 aa and 28 bb.
			int letter = (value - 1) % 26;
			return new string((char)('a' + letter), (value - 1) / 26 + 1);
		}

		// ---------------------------------------------------------------- runs

		private void Inlines(XmlElement parent)
		{
			foreach (XmlNode node in parent.ChildNodes)
			{
				XmlElement element = node as XmlElement;
				if (element == null)
					continue;
				// Bookmark starts become anchors; annotations and content are walked into, and
				// every other Aml element is skipped with its content.
				if (element.NamespaceURI == Aml)
				{
					if (element.LocalName == "annotation" && Attr(element, "type") == "Word.Bookmark.Start")
						Bookmark(Attr(element, "name"));
					else if (element.LocalName == "annotation" || element.LocalName == "content")
						Inlines(element);
					continue;
				}
				// Wrappers in other namespaces are walked into so their runs are kept.
				if (element.NamespaceURI != W)
				{
					Inlines(element);
					continue;
				}
				switch (element.LocalName)
				{
					case "r":
						Run(element);
						break;
					case "hlink":
						// With links turned off, the link's content stays as plain inlines.
						if (options != null && !options.LinksEnabled)
						{
							Inlines(element);
							break;
						}
						XmlElement link = FoElement("basic-link");
						if (Attr(element, "dest") != null)
							link.SetAttribute("external-destination", "url('" + Attr(element, "dest") + "')");
						else if (Attr(element, "bookmark") != null)
							link.SetAttribute("internal-destination", Id(Attr(element, "bookmark")));
						target.AppendChild(link);
						// target is swapped for the link's content and then restored, so runs
						// after the link go back to the paragraph.
						XmlElement outer = target;
						target = link;
						Inlines(element);
						target = outer;
						break;
					case "fldSimple":
						// Saved because Field may move target into a HYPERLINK link. When Field
						// made the result itself, the stored result is not walked.
						XmlElement fieldTarget = target;
						if (!Field((Attr(element, "instr") ?? "").Trim()))
							Inlines(element);
						target = fieldTarget;
						break;
					case "pPr":
					case "proofErr":
						break;
					default:
						Inlines(element);
						break;
				}
			}
		}

		/// <summary>
		/// A field's result: page numbers become fo:page-number and page-number citations, a
		/// HYPERLINK a link around its result; true when the field's own result is to be left out.
		/// </summary>
		private bool Field(string instr)
		{
			// The code is the first word, in upper case, so "page" and "PAGE" are treated alike.
			string[] words = instr.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			string code = words.Length > 0 ? words[0].ToUpperInvariant() : "";
			switch (code)
			{
				case "PAGE":
					target.AppendChild(FoElement("page-number"));
					return true;
				// Both refer to the wordml-end block, so each gives the document's last page
				// number.
				case "NUMPAGES":
				case "SECTIONPAGES":
					XmlElement last = FoElement("page-number-citation");
					last.SetAttribute("ref-id", "wordml-end");
					target.AppendChild(last);
					return true;
				// Only the first argument is read, through Id, so it matches the anchor ids that
				// bookmarks receive.
				case "PAGEREF":
					XmlElement citation = FoElement("page-number-citation");
					citation.SetAttribute("ref-id", Id(words.Length > 1 ? words[1] : ""));
					target.AppendChild(citation);
					return true;
				case "HYPERLINK":
					// Without links the field's result stays as plain text.
					if (options != null && !options.LinksEnabled)
						return false;
					XmlElement link = FoElement("basic-link");
					// The last word is taken, with quotes trimmed. "HYPERLINK \l \"Intro\"" links
					// inside the document to Intro; any other form is external.
					string destination = words.Length > 1 ? words[words.Length - 1].Trim('"') : "";
					if (words.Length > 2 && words[1] == "\\l")
						link.SetAttribute("internal-destination", Id(destination));
					else
						link.SetAttribute("external-destination", "url('" + destination + "')");
					target.AppendChild(link);
					// Returning false lets the field's result be written into the link; the
					// callers restore target when the field ends.
					target = link;
					return false;
			}
			return false;
		}

		private void Bookmark(string name)
		{
			if (name == null)
				return;
			XmlElement anchor = FoElement("inline");
			anchor.SetAttribute("id", Id(name));
			target.AppendChild(anchor);
			// Hidden bookmarks (_Toc, _Ref, ...) and those at the start of a heading, which the
			// outline holds already, stay out of the outline.
			bool heading = paragraphBlock.GetAttribute("id").StartsWith("wordml-h") && paragraphBlock.InnerText.Length == 0;
			if (!name.StartsWith("_") && !heading)
				outline.Add(new object[] { -1, Id(name), name });
		}

		/// <summary>
		/// A template inline carrying the current run's formatting, or null when the run has none;
		/// runInline is its copy under the current target.
		/// </summary>
		private XmlElement runStyle;
		private XmlElement runInline;

		private XmlElement Holder()
		{
			// An unformatted run writes straight into target. Otherwise a shallow copy, which
			// carries attributes only, is made once per target, and made again when target
			// changes, for example after a page break.
			if (runStyle == null)
				return target;
			if (runInline == null || runInline.ParentNode != target)
			{
				runInline = (XmlElement)runStyle.CloneNode(false);
				target.AppendChild(runInline);
			}
			return runInline;
		}

		private void Run(XmlElement r)
		{
			XmlElement rPr = Child(r, "rPr");
			// Hidden runs are dropped, including any field characters they contain.
			if (Toggle(rPr, "vanish") == true)
				return;
			XmlElement style = FoElement("inline");
			foreach (XmlElement link in StyleChain(styles[Val(rPr, "rStyle") ?? ""] as XmlElement))
				RunProperties(Child(link, "rPr"), style);
			RunProperties(rPr, style);
			// Formatting comes from the rStyle chain first, then from the run's direct rPr.
			runStyle = style.Attributes.Count > 0 ? style : null;
			runInline = null;

			foreach (XmlNode node in r.ChildNodes)
			{
				XmlElement element = node as XmlElement;
				// Elements outside w: are skipped unless they are named pict.
				if (element == null || element.NamespaceURI != W && element.LocalName != "pict")
					continue;
				// Taken before the element is handled, so a fldChar's own effect applies from the
				// next element on.
				bool skipped = Skipping();
				switch (element.LocalName)
				{
					case "fldChar":
						// A field with no separate has its code and end handled in the same step:
						// both if blocks run for its end.
						string type = Attr(element, "fldCharType");
						if (type == "begin")
							fields.Push(new StringBuilder());
						else if (type == "separate" || type == "end")
						{
							// The field's code is complete: what it makes goes in now, and its result
							// follows until the end, left out where the field made it already.
							if (fields.Count > 0 && fields.Peek() is StringBuilder)
							{
								string instr = fields.Pop().ToString().Trim();
								XmlElement outer = target;
								// The result is skipped when an enclosing field is already
								// skipping or when Field wrote the result itself; outer is kept so
								// the end can restore target.
								bool skip = Skipping() || Field(instr);
								fields.Push(new object[] { skip, outer });
								runInline = null;
							}
							// End pops the field's entry and returns target to where it was before
							// the field, such as out of a HYPERLINK link.
							if (type == "end" && fields.Count > 0 && fields.Peek() is object[])
							{
								target = (XmlElement)((object[])fields.Pop())[1];
								runInline = null;
							}
						}
						break;
					case "instrText":
						// Code text is collected only while the innermost field is still reading
						// its code.
						if (fields.Count > 0 && fields.Peek() is StringBuilder)
							((StringBuilder)fields.Peek()).Append(element.InnerText);
						break;
					case "t":
						if (!skipped)
							Holder().AppendChild(fo.CreateTextNode(element.InnerText));
						break;
					case "tab":
						if (!skipped)
							Leader();
						break;
					case "br":
					case "cr":
						if (skipped)
							break;
						string kind = Attr(element, "type");
						// A page or column break starts a new block inside the paragraph's block,
						// and the rest of the paragraph goes there. Other breaks add an empty
						// block to force a new line.
						if (kind == "page" || kind == "column")
						{
							XmlElement next = FoElement("block");
							next.SetAttribute("break-before", kind);
							paragraphBlock.AppendChild(next);
							target = next;
						}
						else
							Holder().AppendChild(FoElement("block"));
						break;
					case "pgNum":
						if (!skipped)
							Holder().AppendChild(FoElement("page-number"));
						break;
					case "sym":
						if (!skipped)
						{
							XmlElement symbol = FoElement("inline");
							string symbolFont = Attr(element, "font");
							if (symbolFont != null && symbolFont.IndexOf("Symbol") < 0 && symbolFont.IndexOf("Wingdings") < 0)
								symbol.SetAttribute("font-family", FontFamily(symbolFont));
							// The char is parsed as hex and defaults to 2022. Text that is not hex
							// throws a FormatException, which Convert records as an internal
							// error.
							int code = (int)long.Parse(Attr(element, "char") ?? "2022", NumberStyles.HexNumber);
							if (code >= 0xF000 && code <= 0xF0FF)
								code = 0x2022;
							symbol.AppendChild(fo.CreateTextNode(((char)code).ToString()));
							Holder().AppendChild(symbol);
						}
						break;
					case "noBreakHyphen":
						if (!skipped)
							Holder().AppendChild(fo.CreateTextNode("\u2011"));
						break;
					case "softHyphen":
						if (!skipped)
							Holder().AppendChild(fo.CreateTextNode("\u00AD"));
						break;
					case "footnote":
					case "endnote":
						if (!skipped)
							Footnote(element);
						break;
					case "footnoteRef":
					case "endnoteRef":
						// Inside a note, Footnote has already counted the note, so the number
						// matches its mark. This case is written even while skipping.
						Holder().AppendChild(fo.CreateTextNode(footnotes.ToString(CultureInfo.InvariantCulture)));
						break;
					case "pict":
						if (!skipped)
							Picture(element);
						break;
				}
			}
			runStyle = null;
			runInline = null;
		}

		/// <summary>
		/// True inside the code of a field, or inside the result of one whose result is made here.
		/// </summary>
		private bool Skipping()
		{
			// Enumerates the whole stack, so any enclosing field counts, not only the innermost
			// one.
			foreach (object field in fields)
				if (field is StringBuilder || (bool)((object[])field)[0])
					return true;
			return false;
		}

		/// <summary>
		/// A tab: a leader up to the paragraph's next tab stop, filled as the stop asks; a right
		/// stop takes up the rest of the line.
		/// </summary>
		private void Leader()
		{
			XmlElement leader = FoElement("leader");
			// from is the previous stop's position. With stops at 1440 and 2880, the first tab is
			// 72pt and the second 144 - 72 = 72pt; tabs past the last stop use defaultTab.
			double from = tabIndex > 0 && tabIndex <= tabs.Count ? Number(((string[])tabs[tabIndex - 1])[0]) / 20 : 0;
			string[] stop = tabIndex < tabs.Count ? (string[])tabs[tabIndex] : null;
			tabIndex++;
			string pattern = stop == null ? null : stop[2];
			leader.SetAttribute("leader-pattern", pattern == "dot" ? "dots" : pattern == "hyphen" || pattern == "underscore" || pattern == "heavy" ? "rule" : "space");
			// A right stop lets the leader stretch, and justifying the last line pushes the text
			// after it to the end of the line.
			if (stop != null && stop[1] == "right")
			{
				paragraphBlock.SetAttribute("text-align-last", "justify");
				leader.SetAttribute("leader-length.minimum", "0pt");
				leader.SetAttribute("leader-length.maximum", "100%");
			}
			else
				leader.SetAttribute("leader-length", Pt(stop == null ? defaultTab : Math.Max(Number(stop[0]) / 20 - from, 0)));
			Holder().AppendChild(leader);
		}

		private void Footnote(XmlElement note)
		{
			// Counted before the mark is written, so marks run 1, 2, 3 across the document.
			footnotes++;
			XmlElement footnote = FoElement("footnote");
			XmlElement mark = FoElement("inline");
			mark.SetAttribute("baseline-shift", "super");
			mark.SetAttribute("font-size", "67%");
			mark.AppendChild(fo.CreateTextNode(footnotes.ToString(CultureInfo.InvariantCulture)));
			footnote.AppendChild(mark);
			XmlElement body = FoElement("footnote-body");
			footnote.AppendChild(body);
			// The mark is raised here, so the note leaves the run's own superscript.
			target.AppendChild(footnote);

			// Blocks on the note overwrites the paragraph, target, tab and run state through
			// Paragraph and Run, so all of it is saved here and restored afterwards.
			XmlElement paragraph = paragraphBlock, outer = target;
			ArrayList outerTabs = tabs;
			int outerIndex = tabIndex;
			XmlElement style = runStyle;
			runStyle = null;
			Blocks(note, ref body, false);
			runStyle = style;
			runInline = null;
			paragraphBlock = paragraph;
			target = outer;
			tabs = outerTabs;
			tabIndex = outerIndex;
		}

		// ---------------------------------------------------------------- pictures

		/// <summary>
		/// The shapes of a w:pict: a shape filled with an image (binData or a linked file) gives an
		/// external graphic through the image loaders; any other shape goes as VML in an instream
		/// object to the VML loader.
		/// </summary>
		private void Picture(XmlElement pict)
		{
			foreach (XmlNode node in pict.ChildNodes)
			{
				XmlElement shape = node as XmlElement;
				// Shapetype elements are definitions only, so they are skipped.
				if (shape == null || shape.NamespaceURI != Vml || shape.LocalName == "shapetype")
					continue;
				Hashtable style = ShapeStyle(shape.GetAttribute("style"));
				XmlElement imagedata = shape.GetElementsByTagName("imagedata", Vml).Count > 0 ? (XmlElement)shape.GetElementsByTagName("imagedata", Vml)[0] : null;
				// A group goes to the instream branch even when it contains an image.
				if (imagedata != null && shape.LocalName != "group")
				{
					string src = imagedata.GetAttribute("src");
					XmlElement data = pictures[src] as XmlElement;
					XmlElement graphic = FoElement("external-graphic");
					// An image matched to binData is embedded as a data URL with line breaks
					// removed; otherwise src is used as a link.
					if (data != null)
						graphic.SetAttribute("src", "url('data:" + ContentType(src) + ";base64," + data.InnerText.Trim().Replace("\r", "").Replace("\n", "") + "')");
					else
						graphic.SetAttribute("src", "url('" + src + "')");
					if (style["width"] != null)
						graphic.SetAttribute("content-width", Scaled((string)style["width"]));
					if (style["height"] != null)
						graphic.SetAttribute("content-height", Scaled((string)style["height"]));
					Holder().AppendChild(graphic);
				}
				else
				{
					XmlElement instream = FoElement("instream-foreign-object");
					if (style["width"] != null)
						instream.SetAttribute("content-width", Scaled((string)style["width"]));
					if (style["height"] != null)
						instream.SetAttribute("content-height", Scaled((string)style["height"]));
					// The VML shape is copied in deep, with all its descendants, as foreign
					// content.
					instream.AppendChild(fo.ImportNode(shape, true));
					Holder().AppendChild(instream);
				}
			}
		}

		private static Hashtable ShapeStyle(string style)
		{
			Hashtable result = new Hashtable();
			// "width:100pt;height:50pt" gives width 100pt and height 50pt; a declaration with no
			// colon, or with the colon first, is ignored.
			foreach (string declaration in style.Split(';'))
			{
				int colon = declaration.IndexOf(':');
				if (colon > 0)
					result[declaration.Substring(0, colon).Trim()] = declaration.Substring(colon + 1).Trim();
			}
			return result;
		}

		private static string ContentType(string name)
		{
			// Any unlisted extension is given as image/png.
			string extension = Path.GetExtension(name).ToLowerInvariant();
			switch (extension)
			{
				case ".jpg":
				case ".jpeg": return "image/jpeg";
				case ".gif": return "image/gif";
				case ".bmp": return "image/bmp";
				case ".tif":
				case ".tiff": return "image/tiff";
				case ".wmf": return "image/x-wmf";
				case ".emf": return "image/x-emf";
			}
			return "image/png";
		}

		// ---------------------------------------------------------------- tables

		private XmlElement Table(XmlElement tbl)
		{
			XmlElement tblPr = Child(tbl, "tblPr");
			Hashtable borders = new Hashtable();
			// Borders layer like paragraph properties: the style chain from base to derived, then
			// the table's own tblBorders, each side replacing the one before.
			XmlElement tableStyle = styles[Val(tblPr, "tblStyle") ?? ""] as XmlElement;
			foreach (XmlElement link in StyleChain(tableStyle))
				TableBorders(Child(Child(link, "tblPr"), "tblBorders"), borders);
			TableBorders(Child(tblPr, "tblBorders"), borders);

			XmlElement table = FoElement("table");
			table.SetAttribute("table-layout", "fixed");
			table.SetAttribute("border-collapse", "collapse");
			// The style chain's run formatting goes on the table, so text in the cells inherits
			// it.
			foreach (XmlElement link in StyleChain(tableStyle))
				RunProperties(Child(link, "rPr"), table);
			ArrayList widths = new ArrayList();
			// Widths come from tblGrid in twips; a fixed layout uses these column widths as they
			// are.
			foreach (XmlElement column in Children(Child(tbl, "tblGrid"), "gridCol"))
				widths.Add(Number(Attr(column, "w")) / 20);
			double total = 0;
			foreach (double width in widths)
				total += width;
			if (total > 0)
				table.SetAttribute("width", Pt(total));
			foreach (double width in widths)
			{
				XmlElement column = FoElement("table-column");
				column.SetAttribute("column-width", Pt(width));
				table.AppendChild(column);
			}
			XmlElement header = FoElement("table-header");
			XmlElement body = FoElement("table-body");

			ArrayList rows = Children(tbl, "tr");
			// Each row's cells by the grid column they start at.
			ArrayList grid = new ArrayList();
			foreach (XmlElement tr in rows)
			{
				Hashtable cells = new Hashtable();
				// gridBefore shifts the first cell, and gridSpan moves the next one on. gridBefore
				// 1 with spans 2 and 1 gives cells keyed 1 and 3.
				int column = (int)Number(Val(Child(tr, "trPr"), "gridBefore") ?? "0");
				foreach (XmlElement tc in Children(tr, "tc"))
				{
					cells[column] = tc;
					column += Math.Max((int)Number(Val(Child(tc, "tcPr"), "gridSpan") ?? "1"), 1);
				}
				grid.Add(cells);
			}
			double margin = 5.4;
			XmlElement cellMargins = Child(tblPr, "tblCellMar");
			// The left cell margin, in twips, is used for both the start and end padding; without
			// one, 5.4 is used.
			if (cellMargins != null && Child(cellMargins, "left") != null)
				margin = Number(Attr(Child(cellMargins, "left"), "w")) / 20;

			for (int r = 0; r < rows.Count; r++)
			{
				XmlElement row = FoElement("table-row");
				XmlElement trPr = Child((XmlElement)rows[r], "trPr");
				XmlElement rowHeight = Child(trPr, "trHeight");
				// An exact rule fixes the height; any other rule sets only a minimum.
				if (rowHeight != null && Attr(rowHeight, "val") != null)
					row.SetAttribute(Attr(rowHeight, "h-rule") == "exact" ? "height" : "block-progression-dimension.minimum", Pt(Number(Attr(rowHeight, "val")) / 20));
				Hashtable cells = (Hashtable)grid[r];
				ArrayList starts = new ArrayList(cells.Keys);
				starts.Sort();
				foreach (int column in starts)
				{
					XmlElement tc = (XmlElement)cells[column];
					XmlElement tcPr = Child(tc, "tcPr");
					XmlElement merge = Child(tcPr, "vmerge");
					// A cell that continues a vertical merge is covered by the cell above it and
					// writes nothing.
					if (merge != null && Attr(merge, "val") != "restart")
						continue;
					XmlElement cell = FoElement("table-cell");
					int span = Math.Max((int)Number(Val(tcPr, "gridSpan") ?? "1"), 1);
					if (span > 1)
						cell.SetAttribute("number-columns-spanned", span.ToString(CultureInfo.InvariantCulture));
					// Counts the rows below whose cell at the same start column continues the
					// merge. A restart with two continuations gives down 3.
					int down = 1;
					if (merge != null)
						while (r + down < rows.Count && ((Hashtable)grid[r + down])[column] is XmlElement
							&& Child(Child((XmlElement)((Hashtable)grid[r + down])[column], "tcPr"), "vmerge") != null
							&& Attr(Child(Child((XmlElement)((Hashtable)grid[r + down])[column], "tcPr"), "vmerge"), "val") != "restart")
							down++;
					if (down > 1)
						cell.SetAttribute("number-rows-spanned", down.ToString(CultureInfo.InvariantCulture));
					cell.SetAttribute("padding-start", Pt(margin));
					cell.SetAttribute("padding-end", Pt(margin));

					Hashtable p = new Hashtable();
					// The outer edges take the table's top, bottom, left and right borders, and
					// inner edges insideH or insideV. A cell's own tcBorders then override these.
					bool top = r == 0, bottom = r + down >= rows.Count, left = column == 0, right = column + span >= widths.Count;
					SetBorder(borders, top ? "top" : "insideH", p, "before");
					SetBorder(borders, bottom ? "bottom" : "insideH", p, "after");
					SetBorder(borders, left ? "left" : "insideV", p, "start");
					SetBorder(borders, right ? "right" : "insideV", p, "end");
					XmlElement cellBorders = Child(tcPr, "tcBorders");
					if (cellBorders != null)
						foreach (XmlElement side in Children(cellBorders, null))
						{
							string edge = side.LocalName == "top" ? "before" : side.LocalName == "bottom" ? "after" : side.LocalName == "left" ? "start" : side.LocalName == "right" ? "end" : null;
							if (edge != null)
								Border(side, p, edge);
						}
					XmlElement shading = Child(tcPr, "shd");
					if (shading != null && Attr(shading, "fill") != null && Attr(shading, "fill") != "auto")
						p["background-color"] = "#" + Attr(shading, "fill");
					string align = Val(tcPr, "vAlign");
					if (align == "center" || align == "bottom")
						p["display-align"] = align == "center" ? "center" : "after";
					foreach (DictionaryEntry entry in p)
						cell.SetAttribute((string)entry.Key, (string)entry.Value);

					// Paragraph state is saved and restored around the cell's blocks, so the table
					// does not disturb the paragraph it interrupts.
					XmlElement content = cell;
					XmlElement paragraph = paragraphBlock, outer = target;
					Blocks(tc, ref content, false);
					paragraphBlock = paragraph;
					target = outer;
					// A cell with no content still gets an empty block, since an FO table-cell
					// needs block content.
					if (!cell.HasChildNodes)
						cell.AppendChild(FoElement("block"));
					row.AppendChild(cell);
				}
				// The rows that repeat as the table's heading on each page lead it.
				if (Toggle(trPr, "tblHeader") == true && !body.HasChildNodes)
					header.AppendChild(row);
				else
					body.AppendChild(row);
			}
			// The table-header goes in before the body, and only when at least one row was taken.
			if (header.HasChildNodes)
				table.AppendChild(header);
			table.AppendChild(body);
			return table;
		}

		private static void TableBorders(XmlElement tblBorders, Hashtable borders)
		{
			if (tblBorders == null)
				return;
			foreach (XmlElement side in Children(tblBorders, null))
				borders[side.LocalName] = side;
		}

		private void SetBorder(Hashtable borders, string side, Hashtable p, string edge)
		{
			XmlElement border = borders[side] as XmlElement;
			if (border != null)
				Border(border, p, edge);
		}

		// ---------------------------------------------------------------- outline

		/// <summary>
		/// The PDF outline: headings nested by their level, and the document's own bookmarks under
		/// the heading they follow.
		/// </summary>
		private void WriteOutline()
		{
			XmlElement tree = FoElement("bookmark-tree");
			// open[n] holds the last heading bookmark at level n, and a new entry nests under the
			// nearest open level above its own.
			XmlElement[] open = new XmlElement[10];
			int current = -1;
			foreach (object[] entry in outline)
			{
				int level = (int)entry[0];
				string title = entry[2] as string;
				if (entry[2] is XmlElement)
				{
					title = "";
					foreach (XmlElement t in ((XmlElement)entry[2]).GetElementsByTagName("t", W))
						title += t.InnerText;
				}
				// A bookmark sits one level below the last heading. After H1 and H2, it goes under
				// H2, and it never becomes an open parent itself.
				if (level < 0)
					level = current + 1;
				XmlElement bookmark = FoElement("bookmark");
				bookmark.SetAttribute("internal-destination", (string)entry[1]);
				XmlElement caption = FoElement("bookmark-title");
				caption.AppendChild(fo.CreateTextNode(title));
				bookmark.AppendChild(caption);
				XmlElement parent = tree;
				// Level 0 skips the loop and hangs from the tree itself.
				for (int i = Math.Min(level, 9) - 1; i >= 0; i--)
					if (open[i] != null)
					{
						parent = open[i];
						break;
					}
				parent.AppendChild(bookmark);
				if ((int)entry[0] >= 0)
				{
					// A heading clears every deeper level, so a new H1 ends all the open H2s.
					open[Math.Min(level, 9)] = bookmark;
					for (int i = Math.Min(level, 9) + 1; i < 10; i++)
						open[i] = null;
					current = level;
				}
			}
			// Placed after the layout-master-set and before the page sequences.
			root.InsertAfter(tree, masters);
		}

		// ---------------------------------------------------------------- helpers

		private XmlElement FoElement(string name)
		{
			return fo.CreateElement("fo", name, Fo);
		}

		private static XmlElement Child(XmlElement parent, string name)
		{
			// A null parent gives null, so lookups can be chained through missing elements, as in
			// Child(Child(x, "pPr"), "sectPr").
			if (parent == null)
				return null;
			foreach (XmlNode node in parent.ChildNodes)
				if (node is XmlElement && node.LocalName == name && node.NamespaceURI == W)
					return (XmlElement)node;
			return null;
		}

		private static ArrayList Children(XmlElement parent, string name)
		{
			ArrayList result = new ArrayList();
			if (parent != null)
				foreach (XmlNode node in parent.ChildNodes)
					if (node is XmlElement && (name == null || node.LocalName == name && node.NamespaceURI == W))
						result.Add(node);
			return result;
		}

		private static string Attr(XmlElement element, string name)
		{
			if (element == null)
				return null;
			XmlAttribute attribute = element.GetAttributeNode(name, W);
			return attribute == null ? null : attribute.Value;
		}

		/// <summary>
		/// The w:val of a child property, or null where the property is missing.
		/// </summary>
		private static string Val(XmlElement parent, string name)
		{
			return Attr(Child(parent, name), "val");
		}

		/// <summary>
		/// An on/off property: on when present without a value or with on, true or 1; null when
		/// missing.
		/// </summary>
		private static bool? Toggle(XmlElement parent, string name)
		{
			XmlElement property = Child(parent, name);
			if (property == null)
				return null;
			string val = Attr(property, "val");
			// <w:b/> and <w:b w:val="on"/> give true, w:val="off" gives false, and a missing
			// element gives null; callers test == true.
			return val == null || val == "on" || val == "true" || val == "1";
		}

		private static double Number(string value)
		{
			double result;
			// Uses the invariant culture; null or text that is not a number gives 0.
			if (value != null && double.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
				return result;
			return 0;
		}

		private static double Twips(string value, double fallback)
		{
			return value == null ? fallback : Number(value) / 20;
		}

		/// <summary>
		/// The length in points at the options' scale; Length reads one back unscaled.
		/// </summary>
		private string Pt(double value)
		{
			// 12 at a scale of 1.5 gives "18pt"; the 0.### format drops trailing zeros.
			return (value * Scale).ToString("0.###", CultureInfo.InvariantCulture) + "pt";
		}

		private double Length(string pt)
		{
			// Strips the unit and undoes the scale: "18pt" at 1.5 gives 12.
			return Number(pt.Substring(0, pt.Length - 2)) / Scale;
		}

		private double Scale
		{
			get { return options == null ? 1 : options.Scale; }
		}

		/// <summary>
		/// A picture's size from its style (a number and its unit) at the options' scale.
		/// </summary>
		private string Scaled(string length)
		{
			int end = 0;
			// Only leading digits and dots are scaled: "100pt" at 1.5 gives "150pt", and a value
			// starting with any other character, such as "-5pt", is returned unchanged.
			while (end < length.Length && (char.IsDigit(length[end]) || length[end] == '.'))
				end++;
			return end == 0 ? length : (Number(length.Substring(0, end)) * Scale).ToString("0.###", CultureInfo.InvariantCulture) + length.Substring(end);
		}

		private static string FontFamily(string font)
		{
			return font.IndexOf(' ') >= 0 ? "'" + font + "'" : font;
		}

		/// <summary>
		/// A bookmark name as an FO id (an XML name).
		/// </summary>
		private static string Id(string name)
		{
			StringBuilder result = new StringBuilder();
			// Any character that is not a letter, digit, _, - or . becomes _. "My Mark!" gives
			// "My_Mark_"; "1st" gets a leading _ to become "_1st".
			foreach (char c in name)
				result.Append(char.IsLetterOrDigit(c) || c == '_' || c == '-' || c == '.' ? c : '_');
			if (result.Length == 0 || !char.IsLetter(result[0]) && result[0] != '_')
				result.Insert(0, '_');
			return result.ToString();
		}
	}
}
