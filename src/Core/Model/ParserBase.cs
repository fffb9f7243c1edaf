using System;
using System.Collections;
using Core.Model.Conditions;
using Reader.Collections;

namespace Core.Model
{
	/// <summary>
	/// Base of the markup loaders: the keyword table of element and attribute names, the element
	/// map and the style sheets their documents use.
	/// </summary>
	internal abstract class ParserBase : ParseTypes
	{
		public enum ParserKind
		{
			Html,
		}

		private ParserKind kind;
		private KeywordTable keywords;
		private Hashtable elements;
		private StyleSheetCache sheets;

		/// <summary>
		/// A null cache gives the loader a cache of its own.
		/// </summary>
		protected ParserBase(ParserKind kind, StyleSheetCache sheets)
		{
			this.kind = kind;
			this.sheets = sheets == null ? new StyleSheetCache() : sheets;
			keywords = new KeywordTable();
			elements = new Hashtable();
		}

		public ParserKind Kind
		{
			get { return kind; }
		}

		public KeywordTable Keywords
		{
			get { return keywords; }
		}

		public Hashtable Elements
		{
			get { return elements; }
		}

		public StyleSheetCache Sheets
		{
			get { return sheets; }
		}
	}
}
