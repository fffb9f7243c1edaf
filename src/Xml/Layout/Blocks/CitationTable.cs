using System;
using System.Collections;
using App.Core;
using App.Drawing.Charting;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using App.Xml.Formatting.PageLayout;
using Core.Xml;
using Reader.Drawing.Colors;
using Reader.Xml.Parsing;
using Xml.Layout.Blocks.Inlines;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// The page-number-citations of a document whose pages were not known when their lines were
	/// laid out, waiting for the pages of their ids (FormattingState.Ids): each number is drawn
	/// once the whole document is laid out, so a citation of a later page finds its number too;
	/// a citation of or a link to an id no area has gives a warning.
	/// </summary>
	internal class CitationTable
	{
		private ArrayList citations = new ArrayList();
		private Hashtable links = new Hashtable();
		private Hashtable pending = new Hashtable();

		private class Citation
		{
			public FoElement Element;
			public QualifiedName Id;
			public object Page;
			public DoublePoint Origin;
			public double Width;
		}

		/// <summary>
		/// The table of the document being formatted.
		/// </summary>
		public static CitationTable For(FormattingState state)
		{
			CitationTable table = state.Cache[typeof(CitationTable)] as CitationTable;
			if(table == null)
				state.Cache[typeof(CitationTable)] = table = new CitationTable();
			return table;
		}

		/// <summary>
		/// An element with an id is a link target where its area stands, and its id is noted
		/// with its page (FlowHelper); a run of text stands for the inline elements around it
		/// too.
		/// </summary>
		public static void NoteIds(PageBase page, FlowNode node, DoublePoint origin, FormattingState state)
		{
			FoElement element = node.SourceElement;
			while(element != null)
			{
				MasterReference id = element.Attributes == null ? null : element.Attributes[FoNames.Id] as MasterReference;
				if(id != null)
				{
					page.RegisterPosition(id.Key.Name, node.Box.GetBounds(origin));
					if(!state.Ids.ContainsKey(id.Key))
						state.Ids[id.Key] = state.PageNumber;
				}
				FoElement parent = element.Parent as FoElement;
				IElementParser builder = parent == null ? null : parent.Name.Handler as IElementParser;
				if(!(node is Text) || builder == null || !builder.IsInline(parent))
					break;
				element = parent;
			}
		}

		/// <summary>
		/// A link to the id, which should be there once the document is laid out.
		/// </summary>
		public void Link(QualifiedName id, FoElement element)
		{
			if(!links.ContainsKey(id))
				links[id] = element;
		}

		/// <summary>
		/// Whether the citation's last line was laid out without its number.
		/// </summary>
		public void SetPending(FoElement element, bool pending)
		{
			this.pending[element] = pending;
		}

		/// <summary>
		/// A citation painted on the page, its run of the width from the baseline at origin;
		/// one whose run shows its number already is left alone.
		/// </summary>
		public void Cite(FoElement element, QualifiedName id, object page, DoublePoint origin, double width)
		{
			if(!(pending[element] is bool) || !(bool)pending[element])
				return;
			Citation citation = new Citation();
			citation.Element = element;
			citation.Id = id;
			citation.Page = page;
			citation.Origin = origin;
			citation.Width = width;
			citations.Add(citation);
		}

		/// <summary>
		/// Draws each waiting citation's page number at the end of its run, on its page taken up
		/// again, in the element's font and colour.
		/// </summary>
		public void Resolve(FormattingState state, PageBase output)
		{
			foreach(DictionaryEntry entry in pending)
			{
				FoElement element = (FoElement)entry.Key;
				MasterReference id = element[FoNames.RefId] as MasterReference;
				if(id == null || !state.Ids.ContainsKey(id.Key))
					state.Warn("The page-number-citation names the id " + (id == null ? "" : id.Key.Name) + ", which no element has; no number is given.", element);
			}
			pending.Clear();
			foreach(Citation citation in citations)
			{
				if(citation.Id == null || !state.Ids.ContainsKey(citation.Id))
					continue;
				IFontFace font = citation.Element.Style;
				if(font == null)
					continue;
				string text = state.Ids[citation.Id].ToString();
				double size = citation.Element.FontSize;
				double width = 0;
				foreach(char c in text)
					width += size * LineObjects.Width(font, c);
				ColorValue color = citation.Element[FoNames.Color] as ColorValue;
				output.ResumePage(citation.Page);
				output.ContentElement.SaveState().SetFillColor(color == null ? new RgbColor(0, 0, 0) : color.Create(state.Resources));
				output.ContentElement.SetFont(font, size).MoveTo(citation.Origin.X + Math.Max(0, citation.Width - width), citation.Origin.Y).ShowText(text);
				output.ContentElement.RestoreState();
				output.FinishPage(citation.Page);
			}
			citations.Clear();
			foreach(DictionaryEntry link in links)
				if(!state.Ids.ContainsKey(link.Key))
					state.Warn("The basic-link leads to the id " + ((QualifiedName)link.Key).Name + ", which no element has.", (FoElement)link.Value);
			links.Clear();
		}
	}
}
