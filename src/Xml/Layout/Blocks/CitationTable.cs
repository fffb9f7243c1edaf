using System;
using System.Collections;
using App.Core;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using App.Xml.Formatting.PageLayout;
using Reader.Xml.Parsing;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// The page numbers of a document's ids, as their areas are painted, and the
	/// page-number-citations waiting for them: each is drawn once the whole document is laid
	/// out, so a citation of a later page finds its number too; a citation of or a link to an
	/// id no area has gives a warning.
	/// </summary>
	internal class CitationTable
	{
		private Hashtable pages = new Hashtable();
		private ArrayList citations = new ArrayList();
		private Hashtable links = new Hashtable();

		private class Citation
		{
			public CitationArea Area;
			public object Page;
			public DoublePoint Origin;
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
		/// The page the id's first area stands on.
		/// </summary>
		public void Register(string id, int page)
		{
			if(!pages.ContainsKey(id))
				pages[id] = page;
		}

		public bool Has(string id)
		{
			return pages.ContainsKey(id);
		}

		/// <summary>
		/// A link to the id, which should be there once the document is laid out.
		/// </summary>
		public void Link(string id, FoElement element)
		{
			if(!links.ContainsKey(id))
				links[id] = element;
		}

		public void Cite(CitationArea area, object page, DoublePoint origin)
		{
			Citation citation = new Citation();
			citation.Area = area;
			citation.Page = page;
			citation.Origin = origin;
			citations.Add(citation);
		}

		/// <summary>
		/// Draws each citation's page number on its page, taken up again.
		/// </summary>
		public void Resolve(FormattingState state, PageBase output)
		{
			foreach(Citation citation in citations)
			{
				string id = citation.Area.ReferenceId;
				if(id == null || !pages.ContainsKey(id))
				{
					state.Warn("The page-number-citation names the id " + id + ", which no element has; no number is given.", citation.Area.SourceElement);
					continue;
				}
				output.ResumePage(citation.Page);
				citation.Area.Draw(output.ContentElement, citation.Origin, ((int)pages[id]).ToString());
				output.FinishPage(citation.Page);
			}
			citations.Clear();
			foreach(DictionaryEntry link in links)
				if(!pages.ContainsKey(link.Key))
					state.Warn("The basic-link leads to the id " + link.Key + ", which no element has.", (FoElement)link.Value);
			links.Clear();
		}
	}
}
