namespace Xml.HtmlReading
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Text;
	using App.Core;
	using Reader.Collections;
	using Conversion.Html;
	using Core.Model;
	using System.Xml;

	/// <summary>
	/// Reads HTML source one character at a time and decodes named entities as it goes.
	/// </summary>
	internal class HtmlSourceParser : XmlTokenReader
	{
		#region Константы и переменные

		#region Vars
		StringBuilder entityName;
		System.Text.StringBuilder textBuffer;
		System.Text.StringBuilder tagBuffer;
		bool inTag;
		ArrayList openElements;
		/// <summary>
		/// Name of tag.
		/// </summary>
		string tagName;
		// 
		HtmlSourceReader reader;
		Hashtable entities;

        char currentChar;
        #endregion

        #region Структура Span
        private struct Span
		{
            public int Start;
			public int End;
			public int Line;
			public int Column;

			public Span(int start, int end, int line, int column)
			{
				this.Start = start;
				this.End = end;
				this.Line = line;
				this.Column = column;
			}
		}
		#endregion

		#region Перечисление TokenKind
		private enum TokenKind
		{
            Char,
			Entity,
            UnknownEntity
		}
		#endregion

		#region Структура SpanInfo
		private struct SpanInfo
		{
			public int Start;
			public int End;
			public int Line;
			public int Column;
			public int EndLine;
            public int EndColumn;
			
			public SpanInfo(int start, int end, int line, int column, int endLine, int endColumn)
			{
				this.Start = start;
				this.End = end;
				this.Line = line;
				this.Column = column;
				this.EndLine = endLine;
				this.EndColumn = endColumn;
			}
		}
		#endregion
		#endregion

		internal HtmlSourceParser(System.IO.Stream stream, KeywordTable keywords, Hashtable elements)
			:
			base(keywords, elements)
		{
			reader = new HtmlSourceReader(stream);
            // Reused for every entity name. Its initial capacity of 4 is only a starting size.
            entityName = new StringBuilder(4);
            textBuffer = new StringBuilder();
			tagBuffer = new StringBuilder();
			openElements = new ArrayList();
			tagName = string.Empty;
			inTag = false;
            currentChar = '\0';
            #region entities = new Hashtable(157);
			// Maps each entity name to exactly one char. Lookups are case-sensitive, so "Alpha"
			// and "alpha" are different keys, and a name missing from this table is reported as
			// unknown.
			entities = new Hashtable(157);
			entities["fnof"] = 'ƒ';
			entities["Alpha"] = 'Α';
			entities["Beta"] = 'Β';
			entities["Gamma"] = 'Γ';
			entities["Delta"] = 'Δ';
			entities["Epsilon"] = 'Ε';
			entities["Zeta"] = 'Ζ';
			entities["Eta"] = 'Η';
			entities["Theta"] = 'Θ';
			entities["Iota"] = 'Ι';
			entities["Kappa"] = 'Κ';
			entities["Lambda"] = 'Λ';
			entities["Mu"] = 'Μ';
			entities["Nu"] = 'Ν';
			entities["Xi"] = 'Ξ';
			entities["Omicron"] = 'Ο';
			entities["Pi"] = 'Π';
			entities["Rho"] = 'Ρ';
			entities["Sigma"] = 'Σ';
			entities["Tau"] = 'Τ';
			entities["Upsilon"] = 'Υ';
			entities["Phi"] = 'Φ';
			entities["Chi"] = 'Χ';
			entities["Psi"] = 'Ψ';
			entities["Omega"] = 'Ω';
			entities["beta"] = 'β';
			entities["gamma"] = 'γ';
			entities["delta"] = 'δ';
			entities["epsilon"] = 'ε';
			entities["zeta"] = 'ζ';
			entities["eta"] = 'η';
			entities["theta"] = 'θ';
			entities["iota"] = 'ι';
			entities["kappa"] = 'κ';
			entities["lambda"] = 'λ';
			entities["mu"] = 'μ';
			entities["nu"] = 'ν';
			entities["xi"] = 'ξ';
			entities["omicron"] = 'ο';
			entities["pi"] = 'π';
			entities["rho"] = 'ρ';
			entities["sigmaf"] = 'ς';
			entities["sigma"] = 'σ';
			entities["tau"] = 'τ';
			entities["upsilon"] = 'υ';
			entities["phi"] = 'φ';
			entities["chi"] = 'χ';
			entities["psi"] = 'ψ';
			entities["omega"] = 'ω';
			entities["thetasym"] = 'ϑ';
			entities["upsih"] = 'ϒ';
			entities["piv"] = 'ϖ';
			entities["bull"] = '•';
			entities["hellip"] = '…';
			entities["prime"] = '′';
			entities["Prime"] = '″';
			entities["oline"] = '‾';
			entities["frasl"] = '⁄';
			entities["weierp"] = '℘';
			entities["image"] = 'ℑ';
			entities["real"] = 'ℜ';
			entities["trade"] = '™';
			entities["alefsym"] = 'ℵ';
			entities["larr"] = '←';
			entities["uarr"] = '↑';
			entities["rarr"] = '→';
			entities["darr"] = '↓';
			entities["harr"] = '↔';
			entities["crarr"] = '↵';
			entities["lArr"] = '⇐';
			entities["uArr"] = '⇑';
			entities["rArr"] = '⇒';
			entities["dArr"] = '⇓';
			entities["hArr"] = '⇔';
			entities["forall"] = '∀';
			entities["part"] = '∂';
			entities["exist"] = '∃';
			entities["empty"] = '∅';
			entities["nabla"] = '∇';
			entities["isin"] = '∈';
			entities["notin"] = '∉';
			entities["ni"] = '∋';
			entities["prod"] = '∏';
			entities["sum"] = '∑';
			entities["minus"] = '−';
			entities["lowast"] = '∗';
			entities["radic"] = '√';
			entities["prop"] = '∝';
			entities["infin"] = '∞';
			entities["ang"] = '∠';
			entities["and"] = '∧';
			entities["or"] = '∨';
			entities["cap"] = '∩';
			entities["cup"] = '∪';
			entities["int"] = '∫';
			entities["there4"] = '∴';
			entities["sim"] = '∼';
			entities["cong"] = '≅';
			entities["asymp"] = '≈';
			entities["ne"] = '≠';
			entities["equiv"] = '≡';
			entities["le"] = '≤';
			entities["ge"] = '≥';
			entities["sub"] = '⊂';
			entities["sup"] = '⊃';
			entities["nsub"] = '⊄';
			entities["sube"] = '⊆';
			entities["supe"] = '⊇';
			entities["oplus"] = '⊕';
			entities["otimes"] = '⊗';
			entities["perp"] = '⊥';
			entities["sdot"] = '⋅';
			entities["lceil"] = '⌈';
			entities["rceil"] = '⌉';
			entities["lfloor"] = '⌊';
			entities["rfloor"] = '⌋';
			entities["lang"] = '〈';
			entities["rang"] = '〉';
			entities["loz"] = '◊';
			entities["spades"] = '♠';
			entities["clubs"] = '♣';
			entities["hearts"] = '♥';
			entities["diams"] = '♦';
			entities["quot"] = '\"';
			entities["amp"] = '&';
			entities["lt"] = '<';
			entities["gt"] = '>';
			entities["OElig"] = 'Œ';
			entities["oelig"] = 'œ';
			entities["Scaron"] = 'Š';
			entities["scaron"] = 'š';
			entities["Yuml"] = 'Ÿ';
			entities["circ"] = 'ˆ';
			entities["tilde"] = '˜';
			entities["ensp"] = '\u2002';
			entities["emsp"] = '\u2003';
			entities["thinsp"] = '\u2009';
			entities["zwnj"] = '\u200C';
			entities["zwj"] = '\u200D';
			entities["lrm"] = '\u200E';
			entities["rlm"] = '\u200F';
			entities["ndash"] = '–';
			entities["mdash"] = '—';
			entities["lsquo"] = '‘';
			entities["rsquo"] = '’';
			entities["sbquo"] = '‚';
			entities["ldquo"] = '“';
			entities["rdquo"] = '”';
			entities["bdquo"] = '„';
			entities["dagger"] = '†';
			entities["Dagger"] = '‡';
			entities["permil"] = '‰';
			entities["lsaquo"] = '‹';
			entities["rsaquo"] = '›';
			entities["euro"] = '€';
			#endregion
		}

		#region OVERRIDES

		/// <summary>
		/// Consumes exactly one character or entity per call and always reports false.
		/// </summary>
		public override bool Read()
		{
			ReadToken();
			return false;
		}

		#region N LOW LEVEL

		private bool TryGetSpan(ref Span span)
		{
			return false;
		}

		private void UpdatePosition()
		{
		}

		private void DisposeReader(bool disposing)
		{
		}
		#endregion

		public override void Skip()
		{
		}
		#region PROPERTIES

		public override XmlNodeType NodeType
		{
			get
			{
				return XmlNodeType.None;
			}
		}

		public override bool IsEmptyElement
		{
			get
			{
				return false;
			}
		}

		public override bool MoveToFirstAttribute()
		{
			return false;
		}

		public override bool MoveToNextAttribute()
		{
			return false;
		}

		public override string ReadInnerXml()
		{
            return "";
		}
		#endregion
		#endregion

		/// <summary>
		/// Load one character from stream.
		/// </summary>
		/// <returns>Kind of the character read from the stream.</returns>
		private TokenKind ReadToken()
		{
			// Load character from the stream.
			var ch = reader.ReadChar();
			// In plain-text mode '&' is returned as-is, with no entity decoding.
			if (plainText)
			{
				currentChar = ch;
				return TokenKind.Char;
			}

			// Check if that's entity.
			if (ch == '&')
			{
                bool found = ReadEntity(out ch);
                if (!found)
                {
                    // An unknown entity is dropped. Its characters up to ';' are already consumed
                    // and cannot be re-read.
                    currentChar = '\0';
                    return TokenKind.UnknownEntity;
                }

                currentChar = ch;
				return TokenKind.Entity;
			}

			currentChar = ch;
			return TokenKind.Char;
		}

		private bool ReadEntity(out char value)
		{
			// Load character from the stream.
			var ch = reader.ReadChar();
            // Clears the name left over from the previous entity.
            entityName.Remove(0, entityName.Length);

			// Stops at ';' or at '\0', which ReadChar returns at end of stream. Nothing limits the
			// name length, so an '&' without ';' reads the rest of the input.
			while (ch != ';' && ch != 0)
			{
				entityName.Append(ch);
				ch = reader.ReadChar();
			}

			// A name ended by end of stream is never looked up, even if it matches a table entry.
			if (ch == ';') // it's not an element, convert it;
			{
				var tmp = entities[entityName.ToString()];
				if (tmp!=null)
				{
					value = (char) tmp;
					return true;
				}
			}

			//unknown char, return empty string. Stream readed to ';' already.
			value = '\0';
			return false;
		}
	}
}
