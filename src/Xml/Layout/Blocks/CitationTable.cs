using System;
using System.Collections;
using App.Core;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using App.Xml.Formatting.PageLayout;
using Core.Xml;
using Reader.Xml.Parsing;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// The page-number-citations of a document waiting for the pages of their ids
	/// (FormattingState.Ids): each is drawn once the whole document is laid
	/// out, so a citation of a later page finds its number too; a citation of or a link to an
	/// id no area has gives a warning.
	/// </summary>
	internal class CitationTable
	{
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
		/// A link to the id, which should be there once the document is laid out.
		/// </summary>
		public void Link(QualifiedName id, FoElement element)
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
				QualifiedName id = citation.Area.ReferenceId;
				if(id == null || !state.Ids.ContainsKey(id))
				{
					state.Warn("The page-number-citation names the id " + (id == null ? "" : id.Name) + ", which no element has; no number is given.", citation.Area.SourceElement);
					continue;
				}
				output.ResumePage(citation.Page);
				citation.Area.Draw(output.ContentElement, citation.Origin, ((int)state.Ids[id]).ToString());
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
