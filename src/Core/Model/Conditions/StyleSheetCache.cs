using System;
using System.Collections;
using System.IO;
using System.Text;
using Reader.Collections;
using App.Core;

namespace Core.Model.Conditions
{
	/// <summary>
	/// Caches parsed style sheets by path and holds the per-property handler table and rule
	/// keywords.
	/// </summary>
	internal class StyleSheetCache : CssComponent {
		public StyleSheetCache()
		{
			sheets = new Hashtable();
			sheetParser = new StyleSheetParser(this);
			rules = new Reader.Collections.KeywordTable();
			handlers = new Hashtable();

			// Rules are filled before Load registers the handlers, and defaultValues is assigned
			// last.
			MessageIds.n1DB1(rules);

			Load();

			defaultValues = MessageIds.n1DDA;
		}

		public override void Dispose()
		{
		}

		public override CssComponent.NodeKind Type
		{
			get
			{
				return CssComponent.NodeKind.Sheet;
			}
		}

		public override CssComponent GetChild(CssComponent.NodeKind kind)
		{
			return n16BA[kind] as CssComponent;
		}

		public RuleList ParseSheet(CssString text, AttributeParser parser) {
			return sheetParser.Parse(text, parser, StyleSheetCache.ParseScope.All);
		}

		/// <summary>
		/// Caches by exact path string, so different spellings of one file are parsed separately. A
		/// null parse result is not cached, so that file is read again on the next call.
		/// </summary>
		public RuleList LoadSheet(string path, AttributeParser parser, ParseScope scope)
		{
			RuleList result = sheets[path] as RuleList;
			if (null == result) {
				XmlSource source = XmlSource.Create(path);
				StreamReader reader = new StreamReader(source.n1028(new Recorder()), Encoding.UTF8);
				result = sheetParser.Parse ((CssString)reader.ReadToEnd (), parser, scope);
				// A null result is returned without being cached.
				if(! object.ReferenceEquals(result,null))
				{
					sheets.Add(path, result);
					return result;
				}
				return null;
			}

			return result;
		}

		public Hashtable DefaultValues
		{
			get
			{
				return defaultValues;
			}
		}

		public Hashtable Handlers
		{
			get
			{
				return handlers;
			}
		}

		public Reader.Collections.KeywordTable Rules
		{
			get
			{
				return rules;
			}
		}

		public void Load() {
			RegisterHandler(677, 0, CssParser.LengthHandler);
			RegisterHandler(291, 0, CssParser.LengthHandler);
			RegisterHandler(338, 0, CssParser.LengthHandler);
			RegisterHandler(621, 0, CssParser.LengthHandler);
			RegisterHandler(515, 0, LengthUnitHandler.Handler);
			RegisterHandler(337, 0, CssParser.RawHandler);
			RegisterHandler(702, 0, CssParser.RawHandler);
			RegisterHandler(247, 0, CssFontParser.FamilyListParser);
			RegisterHandler(515, 0, LengthUnitHandler.Handler);
		} // Load

		/// <summary>
		/// Handlers are keyed by property plus offset. Registering the same key again replaces the
		/// earlier handler.
		/// </summary>
		private void RegisterHandler(Int32 property, Int32 offset, ParserBase.ParseHandler handler) {
			handlers[property + offset] = handler;
		}

		private System.Collections.Hashtable sheets;
		private StyleSheetParser sheetParser;
		private Hashtable defaultValues;
		private Hashtable handlers;
		private Reader.Collections.KeywordTable rules;
   
		/// <summary>
		/// Flag values, so scopes can be combined with bitwise OR.
		/// </summary>
		[FlagsAttribute]
		public enum ParseScope : int
		{
			All       = 1 << 0,
			Embedded  = 1 << 1,
			External  = 1 << 2,
			Inline    = 1 << 3,
			Computed  = 1 << 4,
			Cascaded  = 1 << 5,
			Specified = 1 << 6,
			Screen    = 1 << 7,
			Parsed    = 1 << 8,
			Printed   = 1 << 9,
			Hovered   = 1 << 10,
		}
	}
}
