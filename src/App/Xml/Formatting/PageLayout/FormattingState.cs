using System;
using System.Collections;
using System.Xml;
using App.Core;
using App.Drawing.Document;
using App.Drawing.Document.Layout;
using App.Drawing.Document.Loaders;
using Core.Xml;
using Reader.Unicode;
using Reader.Xml.Parsing;
using Xml.Layout.Blocks;
using Xml.Layout.Formatting;
using Xml.Layout.Spans;

namespace App.Xml.Formatting.PageLayout
{
	/// <summary>
	/// An XSL-FO document formatted into pages: made from the source, it parses it and lays each
	/// page-sequence out page by page. The page master of each page comes from the sequence's
	/// master; the flow goes into the region its flow-name names and goes on on the next page
	/// until it is laid out, and each static-content is laid out anew in its region on every page.
	/// Messages go to the document's recorder.
	/// </summary>
	internal class FormattingState : IDocumentItem
	{
		private XmlSource source;
		private DocumentModel document;
		private Recorder log;
		private FoSettings settings;
		private string name = "";
		private ArrayList pages = new ArrayList();
		private Hashtable properties = new Hashtable();
		private Hashtable cache = new Hashtable();
		private ArrayList history = new ArrayList();
		private OutlineTree layout = new OutlineTree();
		private Hashtable warned = new Hashtable();
		private int pageNumber = 1;
		private Hashtable ids = new Hashtable();
		private global::Xml.Formatting.Index.IndexRangeTable indexRanges = new global::Xml.Formatting.Index.IndexRangeTable();
		private FoParser factory;

		public FormattingState(XmlSource source, DocumentModel document, PageBase page)
		{
			this.source = source;
			this.document = document;
			log = document.Recorder;
			settings = document.Config == null ? null : document.Config.GetChild("fo") as FoSettings;
			if(settings == null)
				settings = new FoSettings(new PageSettings(), new App.Drawing.Charting.FontConfiguration());
			XmlReader reader = source.CreateReader(log);
			ElementContext root = null;
			if(reader != null)
			{
				try
				{
					factory = new FoParser(reader, null);
					root = factory.Parse(log) as ElementContext;
				}
				finally
				{
					reader.Close();
				}
			}
			if(root != null)
			{
				root.Resources = document.Resources;
				root.DefaultFontSize = settings.Font.Size;
				Format(root, page);
			}
		}

		public Recorder Log
		{
			get { return log; }
		}

		/// <summary>
		/// The resources of the document, where fonts and images are found.
		/// </summary>
		public Reader.Drawing.XpsDrawingContext Resources
		{
			get { return document.Resources; }
		}

		public FoSettings Settings
		{
			get { return settings; }
		}

		/// <summary>
		/// Counts one more piece of content laid out to its end in the progress of the run.
		/// </summary>
		public void Complete()
		{
			log.StepProgress(1);
		}

		/// <summary>
		/// The page each flowed element with an id is on, by id.
		/// </summary>
		public Hashtable Ids
		{
			get { return ids; }
		}

		/// <summary>
		/// The index ranges noted so far, by index key.
		/// </summary>
		public global::Xml.Formatting.Index.IndexRangeTable IndexRanges
		{
			get { return indexRanges; }
		}

		/// <summary>
		/// The parser the document was read with, which knows its elements by id.
		/// </summary>
		public FoParser Factory
		{
			get { return factory; }
		}

		/// <summary>
		/// The number of the page being laid out.
		/// </summary>
		public int PageNumber
		{
			get { return pageNumber; }
		}

		/// <summary>
		/// Lets the characters of the element's lines be hyphenated by the patterns of its
		/// language and country (the settings' where it gives none) from the settings' path,
		/// with its hyphenate-character and its push and remain character counts. Without
		/// patterns for the language, a warning; words then break only at soft hyphens.
		/// </summary>
		public void SetHyphenation(FoElement element, CharacterBuffer characters)
		{
			IXmlAttribute language = element[FoNames.Language];
			IXmlAttribute country = element[FoNames.Country];
			string languageName = language.Type == 1 ? settings.DefaultLanguage : ((StringProperty)language).Value;
			string countryName = country.Type == 1 ? settings.DefaultCountry : ((StringProperty)country).Value;
			Hyphenator hyphenator = Hyphenator.Load(settings.ResourcesPath, languageName, countryName);
			if(hyphenator == null)
				Warn("No hyphenation patterns for " + languageName + "_" + countryName + " are found in " + settings.ResourcesPath + "; words are not hyphenated.", element);
			StringProperty character = element[FoNames.HyphenateCharacter] as StringProperty;
			int remain = (int)element[FoNames.HyphenationRemainCharacterCount].Apply(null, 0).Measure();
			int push = (int)element[FoNames.HyphenationPushCharacterCount].Apply(null, 0).Measure();
			characters.SetHyphenation(hyphenator, remain, push, settings.HyphenWordsWithDelimiters, character == null || character.Value.Length == 0 ? '-' : character.Value[0]);
		}

		/// <summary>
		/// Records a warning about what the formatter cannot do, once for each message.
		/// </summary>
		public void Warn(string message, FoElement element)
		{
			if(warned.ContainsKey(message))
				return;
			warned[message] = true;
			log.Warnings.Add(new Warning(message, "FO", ElementInfo.Create(element)));
		}

		private void Format(ElementContext root, PageBase page)
		{
			PageSequence masters = null;
			foreach(FoElement child in root.Contents)
			{
				if(child is PageSequence)
					masters = (PageSequence)child;
			}
			foreach(FoElement child in root.Contents)
			{
				if(child.Name != FoNames.PageSequence)
					continue;
				if(masters == null)
				{
					log.Errors.Add(new Error("No layout-master-set for the page-sequence.", "FO", ElementInfo.Create(child)));
					return;
				}
				FormatSequence(child, masters, page);
			}
			foreach(FoElement child in root.Contents)
				if(child.Name == FoNames.BookmarkTree)
					BookmarkBuilder.Build(child, layout.Items, this);
			CitationTable.For(this).Resolve(this, page);
		}

		private void FormatSequence(FoElement sequence, PageSequence masters, PageBase page)
		{
			// The first page-sequence's title names the document.
			if(pages.Count == 0)
			{
				foreach(FoElement child in sequence.Contents)
				{
					if(child.Name == FoNames.Title)
						name = string.Join(" ", TextOf(child).Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
				}
			}
			MasterReference reference = sequence[FoNames.MasterReference] as MasterReference;
			IPageMasterCursor cursor = masters.FindPageSequenceChild(reference.Key).CreateEnumerator();
			NumericAttribute initial = sequence[FoNames.InitialPageNumber] as NumericAttribute;
			if(initial != null && !double.IsNaN(initial.Measure()))
				pageNumber = (int)initial.Measure();
			FoElement flow = null;
			ArrayList statics = new ArrayList();
			foreach(FoElement child in sequence.Contents)
			{
				if(child.Name == FoNames.Flow)
					flow = child;
				else if(child.Name == FoNames.StaticContent)
					statics.Add(child);
			}
			ContentContext context = new ContentContext(this);
			BlockObject position = flow == null ? null : flow.CreatePosition(context, null);
			bool first = true;
			int requiredPage = 0;
			while(true)
			{
				// A break to an odd or even page that lands on the other kind leaves a blank
				// page between.
				bool blank = requiredPage == 3 && pageNumber % 2 == 1 || requiredPage == 4 && pageNumber % 2 == 0;
				if(!cursor.MoveNext(first, false, blank, pageNumber % 2 == 1))
				{
					Warn("The page-sequence-master has no page master for page " + pageNumber + ".", sequence);
					return;
				}
				PageLayout2 pageLayout = cursor.Current(pageNumber, null, settings, sequence);
				FormattingContext outer = pageLayout.OuterArea;
				object state = page.BeginPage(new BoundingBox(0, 0, outer.Width, outer.Height));
				pages.Add(page.Page);
				// The page's layout origin is its top-left corner.
				DoublePoint origin = new DoublePoint(0, outer.Height);
				bool done = true;
				if(blank)
					done = false;
				else if(flow != null)
				{
					ContentContext body = FormatRegion(flow, position, pageLayout, page, origin);
					done = body == null;
					requiredPage = body == null ? 0 : body.RequiredPage;
				}
				foreach(FoElement content in statics)
					FormatRegion(content, content.CreatePosition(context, null), pageLayout, page, origin);
				page.FinishPage(state);
				pageNumber++;
				first = false;
				if(done)
					return;
			}
		}

		/// <summary>
		/// The text of the element and its descendants.
		/// </summary>
		private static string TextOf(FoElement element)
		{
			if(element is TextElement)
				return ((TextElement)element).Text;
			string text = "";
			if(element.Contents != null)
				foreach(FoElement child in element.Contents)
					text += TextOf(child);
			return text;
		}

		/// <summary>
		/// Lays the content out from position in the region its flow-name names and paints it.
		/// Null when it is laid out to its end (or has no region, which is reported); else the
		/// context it stopped in.
		/// </summary>
		private ContentContext FormatRegion(FoElement content, BlockObject position, PageLayout2 pageLayout, PageBase page, DoublePoint origin)
		{
			MasterReference flowName = content[FoNames.FlowName] as MasterReference;
			PageRegion region = pageLayout.GetRegion(flowName.Key);
			IElementParser builder = content.Name.Handler as IElementParser;
			if(region == null || builder == null)
			{
				Warn("No region is named " + flowName + "; its content is left out.", content);
				return null;
			}
			FoElement source = region.SourceElement;
			if(source[FoNames.WritingMode].Type != 1)
				Warn("Writing mode " + source[FoNames.WritingMode] + " is not honoured; regions are laid out lr-tb.", source);
			if(source[FoNames.ReferenceOrientation].Apply(null, 0).Measure() != 0)
				Warn("Reference-orientation is not honoured; regions are laid out upright.", source);
			if(source[FoNames.ColumnCount].Apply(null, 0).Measure() > 1)
				Warn("Column-count is not honoured; the region is laid out in one column.", source);
			FormattingContext area = region.RegionArea;
			ContentContext context = new ContentContext(this);
			context.Width = area.InlineProgressionDimension;
			context.Available = area.BlockProgressionDimension;
			FlowNode node = builder.Assemble(content, null, context);
			FormatResult result = FootnoteLayout.Format(node, context, position);
			node.Process(new Renderer(page, this), origin + new DoublePoint(-area.Left, area.Top));
			FootnoteLayout.Paint(node, new Renderer(page, this), origin + new DoublePoint(-area.Left, area.Top), area.BlockProgressionDimension, this);
			return result.Status == FormatStatus.Complete ? null : context;
		}

		public DocumentModel Document
		{
			get { return document; }
		}

		public XmlSource Owner
		{
			get { return source; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// The pages laid out.
		/// </summary>
		public IList Children
		{
			get { return pages; }
		}

		public IDictionary Properties
		{
			get { return properties; }
		}

		public Hashtable Cache
		{
			get { return cache; }
		}

		public ArrayList History
		{
			get { return history; }
		}

		public OutlineTree Layout
		{
			get { return layout; }
		}
	}
}
