/*
 * Tokenizes HTML from an HtmlSourceReader one character at a time and hands out well-formed nodes
 * through Read. ReadNode switches between text and tag reading using inTag, or reads script and
 * style content raw while rawTextElement is set. Start and end tags go through StartElement and
 * EndElement, which keep openElements as a stack of open names and add implied end tags. Finished
 * nodes wait in the pending queue, so one input tag can yield several nodes, and Read empties the
 * queue before reading more input. ReadEntity decodes entities in text and attribute values from
 * the entities table, falling back to WebUtility.HtmlDecode.
 */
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

	internal class HtmlSourceParser : XmlTokenReader
	{
		#region Константы и переменные

		#region Vars
		/// <summary>
		/// Holds the name between '&amp;' and ';'; each ReadEntity call clears it.
		/// </summary>
		StringBuilder entityName;
		System.Text.StringBuilder textBuffer;
		System.Text.StringBuilder tagBuffer;
		/// <summary>
		/// Set when ReadText stops on a literal '&lt;', so the next ReadNode reads markup.
		/// </summary>
		bool inTag;
		/// <summary>
		/// Names of open elements, innermost last; only StartElement pushes and only CloseTo pops,
		/// queueing an end tag for each.
		/// </summary>
		ArrayList openElements;
		/// <summary>
		/// Name of tag.
		/// </summary>
		string tagName;
		// 
		HtmlSourceReader reader;
		Hashtable entities;

        /// <summary>
        /// Last char from ReadToken. '\0' is both the end of input and the value of an unknown
        /// entity; the TokenKind tells them apart.
        /// </summary>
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
		/// <summary>
		/// Only UnknownEntity adds nothing to the text or attribute value being built.
		/// </summary>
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
			// The HtmlSourceReader constructor reads four bytes to detect the encoding and throws
			// ArgumentException when the stream has fewer.
			reader = new HtmlSourceReader(stream);
            entityName = new StringBuilder(4);
            textBuffer = new StringBuilder();
			tagBuffer = new StringBuilder();
			openElements = new ArrayList();
			tagName = string.Empty;
			inTag = false;
            currentChar = '\0';
            #region entities = new Hashtable(157);
			// Maps each entity name to exactly one char. Lookups are case-sensitive, so "Alpha"
			// and "alpha" are different keys, and a name missing from this table is decoded as HTML
			// defines it, or else reported as unknown.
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
		/// Moves to the next node: a start tag, an end tag or a run of text. Markup that is not
		/// well-formed comes out well-formed, by the rules in StartElement and EndElement.
		/// </summary>
		public override bool Read()
		{
			attributeIndex = -1;
			// Loops because a ReadNode call may queue nothing, for example for a comment, a
			// dropped end tag or white space before any element.
			while (pending.Count == 0)
			{
				if (endOfInput)
				{
					if (openElements.Count == 0)
					{
						current = null;
						return false;
					}
					// The end of the input closes every element still open.
					CloseTo(0);
					// Leaves the loop with the end tags CloseTo queued; openElements is now empty,
					// so the next Read returns false.
					break;
				}
				ReadNode();
			}
			current = (Node)pending.Dequeue();
			// Looked up by the bare node name with no namespace; text nodes use "#PCDATA".
			elementName = GetElementDefinition(current.Name, null, null);
			string style = current.GetAttribute("style");
			// The style attribute becomes attributeText, so CurrentValue on the element returns it
			// and FirstAttribute walks its declarations.
			attributeText = style == null ? null : (CssString)style;
			return true;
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

		/// <summary>
		/// Moves to the end tag of the current element.
		/// </summary>
		public override void Skip()
		{
			if (current == null || current.Type != XmlNodeType.Element || current.Empty)
			{
				return;
			}
			// depth counts open levels. For example, from <div> over <p>x</p></div>, <p> makes 2,
			// </p> makes 1 and </div> makes 0, so Skip stops on the div's end tag.
			int depth = 1;
			while (depth > 0 && Read())
			{
				if (current.Type == XmlNodeType.Element && !current.Empty)
				{
					depth++;
				}
				else if (current.Type == XmlNodeType.EndElement)
				{
					depth--;
				}
			}
		}
		#region PROPERTIES

		public override XmlNodeType NodeType
		{
			get
			{
				// None before the first Read and after Read returns false.
				return current == null ? XmlNodeType.None : current.Type;
			}
		}

		public override bool IsEmptyElement
		{
			get
			{
				return current != null && current.Empty;
			}
		}

		public override bool MoveToFirstAttribute()
		{
			if (current == null || current.AttributeNames.Count == 0)
			{
				return false;
			}
			// Attributes are indexed in source order; -1 means the node itself, and Read resets to
			// it.
			attributeIndex = 0;
			return true;
		}

		public override bool MoveToNextAttribute()
		{
			// On failure the index stays on the last attribute.
			if (current == null || attributeIndex + 1 >= current.AttributeNames.Count)
			{
				return false;
			}
			attributeIndex++;
			return true;
		}

		/// <summary>
		/// The element or attribute name, or #PCDATA on text.
		/// </summary>
		public string LocalName
		{
			get
			{
				return attributeIndex >= 0 ? (string)current.AttributeNames[attributeIndex] : current.Name;
			}
		}

		/// <summary>
		/// The attribute value or the text.
		/// </summary>
		public string Value
		{
			get
			{
				return attributeIndex >= 0 ? (string)current.AttributeValues[attributeIndex] : current.Text;
			}
		}

		public string GetAttribute(string name)
		{
			// ReadStartTag lowercases names, so only lowercase names match.
			return current == null ? null : current.GetAttribute(name);
		}

		/// <summary>
		/// The markup of the current element's content, read up to its end tag.
		/// </summary>
		public override string ReadInnerXml()
		{
			// Consumes nodes through the element's own end tag, which is not written; nested tags
			// are rebuilt.
			if (current == null || current.Type != XmlNodeType.Element || current.Empty)
			{
				return "";
			}
			StringBuilder sb = new StringBuilder();
			int depth = 1;
			while (Read())
			{
				switch (current.Type)
				{
					case XmlNodeType.Element:
						sb.Append('<').Append(current.Name);
						for (int i = 0; i < current.AttributeNames.Count; i++)
						{
							// Values are XML-escaped and double-quoted, whatever quoting the
							// source used.
							sb.Append(' ').Append(current.AttributeNames[i]).Append("=\"").Append(System.Security.SecurityElement.Escape((string)current.AttributeValues[i])).Append('"');
						}
						if (current.Empty)
						{
							sb.Append("/>");
						}
						else
						{
							sb.Append('>');
							depth++;
						}
						break;
					case XmlNodeType.EndElement:
						// For example, on <ul> over <li>a</li></ul>, this returns "<li>a</li>".
						if (--depth == 0)
						{
							return sb.ToString();
						}
						sb.Append("</").Append(current.Name).Append('>');
						break;
					default:
						sb.Append(System.Security.SecurityElement.Escape(current.Text));
						break;
				}
			}
			return sb.ToString();
		}
		#endregion
		#endregion

		#region Reading the markup

		/// <summary>
		/// One node as Read gives it.
		/// </summary>
		private class Node
		{
			public XmlNodeType Type;
			public string Name;
			public string Text;
			public bool Empty;
			/// <summary>
			/// Parallel lists: the value at index i belongs to the name at index i.
			/// </summary>
			public ArrayList AttributeNames = new ArrayList();
			public ArrayList AttributeValues = new ArrayList();

			public Node(XmlNodeType type, string name)
			{
				Type = type;
				Name = name;
			}

			public string GetAttribute(string name)
			{
				int index = AttributeNames.IndexOf(name);
				return index < 0 ? null : (string)AttributeValues[index];
			}
		}

		/// <summary>
		/// Nodes ready for Read, in document order; one tag can add several, such as implied end
		/// tags before a start tag.
		/// </summary>
		private Queue pending = new Queue();
		private Node current;
		private int attributeIndex = -1;
		/// <summary>
		/// Set once any reading step gets '\0', which HtmlSourceReader returns at end of stream;
		/// Read then closes whatever is still open.
		/// </summary>
		private bool endOfInput;
		/// <summary>
		/// Name of the open script or style element whose content is read raw; null otherwise.
		/// </summary>
		private string rawTextElement;

		/// <summary>Elements that never have content or an end tag.</summary>
		private static readonly ArrayList VoidElements = new ArrayList(new string[] { "area", "base", "basefont", "br", "col", "embed", "frame", "hr", "img", "input", "isindex", "link", "meta", "param", "source", "wbr" });

		/// <summary>Elements whose start tag ends an open paragraph.</summary>
		private static readonly ArrayList ParagraphClosers = new ArrayList(new string[] { "address", "article", "aside", "blockquote", "center", "dd", "details", "dir", "div", "dl", "dt", "fieldset", "figcaption", "figure", "footer", "form", "h1", "h2", "h3", "h4", "h5", "h6", "header", "hr", "li", "main", "menu", "nav", "ol", "p", "pre", "section", "table", "ul" });

		/// <summary>Elements an implied or stray end tag does not reach past.</summary>
		private static readonly ArrayList ScopeElements = new ArrayList(new string[] { "applet", "button", "caption", "html", "marquee", "object", "table", "td", "th" });

		/// <summary>
		/// End tags of these names search past scope elements such as td, up to the nearest table
		/// or html; see EndElement.
		/// </summary>
		private static readonly ArrayList TableParts = new ArrayList(new string[] { "caption", "table", "tbody", "td", "tfoot", "th", "thead", "tr" });

		private void ReadNode()
		{
			if (rawTextElement != null)
			{
				ReadRawText();
				return;
			}
			if (!inTag)
			{
				ReadText();
				return;
			}
			// ReadText has already consumed the '<'; the next char decides the kind of markup.
			inTag = false;
			char c = reader.ReadChar();
			if (c == '/')
			{
				ReadEndTag();
			}
			else if (c == '!')
			{
				SkipDeclaration();
			}
			else if (c == '?')
			{
				// Processing instructions are skipped up to the first '>'.
				SkipTo('>');
			}
			else if (char.IsLetter(c))
			{
				ReadStartTag(c);
			}
			else
			{
				// A '<' that opens no tag is text.
				textBuffer.Append('<');
				// A '<' at the end of input is flushed now, since no later ReadText will run.
				if (c == '\0')
				{
					endOfInput = true;
					QueueText();
				}
				else
				{
					// For example, in "a < b" the "< " joins the buffer and inTag is cleared, so
					// the next ReadText extends the same text run.
					textBuffer.Append(c);
				}
			}
		}

		private void ReadText()
		{
			while (true)
			{
				TokenKind kind = ReadToken();
				if (kind == TokenKind.Char)
				{
					if (currentChar == '\0')
					{
						endOfInput = true;
						break;
					}
					// &lt; comes back as TokenKind.Entity and stays text; only a literal '<'
					// starts markup.
					if (currentChar == '<')
					{
						inTag = true;
						break;
					}
				}
				// An unknown reference is dropped whole, so "a &foo; b" gives "a  b".
				if (kind != TokenKind.UnknownEntity)
				{
					textBuffer.Append(currentChar);
				}
			}
			QueueText();
		}

		/// <summary>
		/// The content of script and style, taken as it is up to the element's end tag.
		/// </summary>
		private void ReadRawText()
		{
			// For example, end is "</style"; the buffer's tail is compared in any case, so
			// "</STYLE>" closes it too.
			string end = "</" + rawTextElement;
			while (true)
			{
				char c = reader.ReadChar();
				if (c == '\0')
				{
					endOfInput = true;
					break;
				}
				textBuffer.Append(c);
				if (textBuffer.Length >= end.Length && string.Compare(textBuffer.ToString(textBuffer.Length - end.Length, end.Length), end, StringComparison.OrdinalIgnoreCase) == 0)
				{
					// Removes the matched "</style" from the text and skips the rest of the end
					// tag up to '>'.
					textBuffer.Length -= end.Length;
					SkipTo('>');
					break;
				}
			}
			QueueText();
			string name = rawTextElement;
			rawTextElement = null;
			plainText = false;
			// The raw element is closed here by name, since its end tag was consumed above.
			EndElement(name);
		}

		private void QueueText()
		{
			if (textBuffer.Length == 0)
			{
				return;
			}
			string text = textBuffer.ToString();
			textBuffer.Length = 0;
			// Text before any element: white space alone is dropped, and other text first opens an
			// implied html, so "hi<p>" gives html, "hi", p.
			if (openElements.Count == 0)
			{
				if (text.Trim().Length == 0)
				{
					return;
				}
				StartElement(new Node(XmlNodeType.Element, "html"));
			}
			Node node = new Node(XmlNodeType.Text, "#PCDATA");
			node.Text = text;
			pending.Enqueue(node);
		}

		private static bool IsNameChar(char c)
		{
			// Tag names end at the first other char; for example, in "<a,b>" the name is "a" and
			// ",b" is read as an attribute.
			return char.IsLetterOrDigit(c) || c == '-' || c == '_' || c == ':' || c == '.';
		}

		private void ReadStartTag(char first)
		{
			tagBuffer.Length = 0;
			char c = first;
			while (IsNameChar(c))
			{
				// Names are lowercased, so <DIV> and <div> are the same element.
				tagBuffer.Append(char.ToLowerInvariant(c));
				c = reader.ReadChar();
			}
			tagName = tagBuffer.ToString();
			Node node = new Node(XmlNodeType.Element, tagName);
			while (true)
			{
				while (char.IsWhiteSpace(c))
				{
					c = reader.ReadChar();
				}
				// Input that ends inside a tag still starts the element, with the attributes read
				// so far.
				if (c == '\0')
				{
					endOfInput = true;
					break;
				}
				if (c == '>')
				{
					break;
				}
				// A '/' that is not followed by '>' is dropped, so "<a / href=x>" still gets href.
				if (c == '/')
				{
					c = reader.ReadChar();
					if (c == '>')
					{
						node.Empty = true;
						break;
					}
					continue;
				}
				tagBuffer.Length = 0;
				while (c != '\0' && c != '=' && c != '>' && c != '/' && !char.IsWhiteSpace(c))
				{
					tagBuffer.Append(char.ToLowerInvariant(c));
					c = reader.ReadChar();
				}
				string name = tagBuffer.ToString();
				while (char.IsWhiteSpace(c))
				{
					c = reader.ReadChar();
				}
				// An attribute with no value (checked) has its name as value.
				string value = name;
				if (c == '=')
				{
					c = reader.ReadChar();
					while (char.IsWhiteSpace(c))
					{
						c = reader.ReadChar();
					}
					tagBuffer.Length = 0;
					// Quoted values decode entities and may contain '>' and white space; the
					// closing quote is consumed.
					if (c == '"' || c == '\'')
					{
						char quote = c;
						while (true)
						{
							TokenKind kind = ReadToken();
							if (kind == TokenKind.Char && (currentChar == quote || currentChar == '\0'))
							{
								break;
							}
							if (kind != TokenKind.UnknownEntity)
							{
								tagBuffer.Append(currentChar);
							}
						}
						// At end of input c stays '\0', so the outer loop sets endOfInput.
						c = currentChar == '\0' ? '\0' : reader.ReadChar();
					}
					else
					{
						// Unquoted values end at white space or '>'. A '/' is kept, so "<a
						// href=x/>" gets the value "x/" and is not self-closed.
						while (c != '\0' && c != '>' && !char.IsWhiteSpace(c))
						{
							char decoded;
							if (c != '&')
							{
								tagBuffer.Append(c);
							}
							else if (ReadEntity(out decoded))
							{
								tagBuffer.Append(decoded);
							}
							c = reader.ReadChar();
						}
					}
					value = tagBuffer.ToString();
				}
				// Repeated attributes keep the first value; nameless ones, for example from a
				// stray '=', are dropped.
				if (name.Length != 0 && node.GetAttribute(name) == null)
				{
					node.AttributeNames.Add(name);
					node.AttributeValues.Add(value);
				}
			}
			// Void elements are empty even without "/>", so they never enter openElements and need
			// no end tag.
			if (VoidElements.Contains(tagName))
			{
				node.Empty = true;
			}
			StartElement(node);
			// Only script and style elements with content switch ReadNode to raw reading.
			if (!node.Empty && (tagName == "script" || tagName == "style"))
			{
				rawTextElement = tagName;
				plainText = true;
			}
		}

		private void ReadEndTag()
		{
			tagBuffer.Length = 0;
			char c = reader.ReadChar();
			// White space anywhere in the name is removed, so "</ p >" closes p.
			while (c != '>' && c != '\0')
			{
				if (!char.IsWhiteSpace(c))
				{
					tagBuffer.Append(char.ToLowerInvariant(c));
				}
				c = reader.ReadChar();
			}
			if (c == '\0')
			{
				endOfInput = true;
			}
			EndElement(tagBuffer.ToString());
		}

		/// <summary>
		/// Passes over a comment (&lt;!-- --&gt;) or a declaration such as the doctype.
		/// </summary>
		private void SkipDeclaration()
		{
			char c = reader.ReadChar();
			// After "<!--" the comment ends at the first '>' that follows two or more dashes, so
			// "<!-- a -- b -->" ends only at the final "-->".
			if (c == '-' && (c = reader.ReadChar()) == '-')
			{
				int dashes = 0;
				while ((c = reader.ReadChar()) != '\0')
				{
					if (c == '>' && dashes >= 2)
					{
						return;
					}
					dashes = c == '-' ? dashes + 1 : 0;
				}
				endOfInput = true;
				return;
			}
			// Other declarations, such as a doctype, end at the first '>'; in "<!>" that '>' has
			// just been read.
			if (c != '>')
			{
				SkipTo('>');
			}
		}

		private void SkipTo(char end)
		{
			char c;
			// Consumes through the end char; at end of input it sets endOfInput instead.
			while ((c = reader.ReadChar()) != end)
			{
				if (c == '\0')
				{
					endOfInput = true;
					return;
				}
			}
		}

		/// <summary>
		/// Queues a start tag after the end tags it implies: a block closes an open paragraph, an
		/// item an open item of its list, a row or cell an open row or cell of its table. Content
		/// before any element opens an html element.
		/// </summary>
		private void StartElement(Node node)
		{
			string name = node.Name;
			// The recursive call opens html first, so html stays at the bottom of openElements
			// until the end of input.
			if (openElements.Count == 0 && name != "html")
			{
				StartElement(new Node(XmlNodeType.Element, "html"));
			}
			// For example, "<p>a<div>" closes the p first, giving <p>a</p><div>.
			if (ParagraphClosers.Contains(name))
			{
				CloseOpen("p");
			}
			switch (name)
			{
				case "li":
					// A new li closes the innermost open li unless a list element is nearer, so a
					// nested list keeps its outer item open.
					CloseOpen("li", "ul", "ol", "menu", "dir");
					break;
				case "dt":
				case "dd":
					CloseOpen("dt", "dl");
					CloseOpen("dd", "dl");
					break;
				case "tr":
					// A new row closes an open cell, then an open row within the same section.
					CloseOpen("td", "tr");
					CloseOpen("th", "tr");
					CloseOpen("tr", "thead", "tbody", "tfoot");
					break;
				case "td":
				case "th":
					CloseOpen("td", "tr");
					CloseOpen("th", "tr");
					break;
				case "thead":
				case "tbody":
				case "tfoot":
					CloseOpen("td", "tr");
					CloseOpen("th", "tr");
					CloseOpen("tr");
					CloseOpen("thead");
					CloseOpen("tbody");
					CloseOpen("tfoot");
					break;
				case "option":
					CloseOpen("option", "select");
					break;
			}
			// Queued after the end tags added by the closes above, so Read meets them in document
			// order.
			pending.Enqueue(node);
			if (!node.Empty)
			{
				openElements.Add(name);
			}
		}

		/// <summary>
		/// Closes the innermost open element of the name with all inside it, unless a scope
		/// element or one of the bounds comes first.
		/// </summary>
		private void CloseOpen(string name, params string[] bounds)
		{
			// Searches outward from the innermost element. For example, with [html, body, ul, li,
			// b] open and a new li, b is passed, li is found at 3, and CloseTo(3) queues </b> then
			// </li>.
			for (int i = openElements.Count - 1; i >= 0; i--)
			{
				string open = (string)openElements[i];
				if (open == name)
				{
					CloseTo(i);
					return;
				}
				if (ScopeElements.Contains(open) || Array.IndexOf(bounds, open) >= 0)
				{
					return;
				}
			}
		}

		/// <summary>
		/// An end tag closes its element and the elements left open inside it; one with no open
		/// element to close is dropped. html and body stay open to the end of the input.
		/// </summary>
		private void EndElement(string name)
		{
			// Their end tags are ignored; CloseTo(0) at end of input closes them.
			if (name == "html" || name == "body")
			{
				return;
			}
			// The end of a table part closes the cells left open in it.
			bool tablePart = TableParts.Contains(name);
			for (int i = openElements.Count - 1; i >= 0; i--)
			{
				string open = (string)openElements[i];
				if (open == name)
				{
					CloseTo(i);
					return;
				}
				// For example, with [html, body, b, table, tr, td] open, </tr> passes td and
				// closes both td and tr, while </b> stops at td and is dropped.
				if (tablePart ? open == "table" || open == "html" : ScopeElements.Contains(open))
				{
					return;
				}
			}
		}

		private void CloseTo(int index)
		{
			// Pops from the top down to index, queueing end tags innermost first; index 0 closes
			// everything.
			for (int i = openElements.Count - 1; i >= index; i--)
			{
				pending.Enqueue(new Node(XmlNodeType.EndElement, (string)openElements[i]));
				openElements.RemoveAt(i);
			}
		}
		#endregion

		/// <summary>
		/// Load one character from stream.
		/// </summary>
		/// <returns>Kind of the character read from the stream.</returns>
		private TokenKind ReadToken()
		{
			// Load character from the stream.
			var ch = reader.ReadChar();
			// In plain-text mode '&' is passed through undecoded.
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
            entityName.Remove(0, entityName.Length);

			// Reads everything up to ';' or end of input, so "AT&T rocks;" takes "T rocks" as the
			// name and drops it; with no later ';' the rest of the input is consumed.
			while (ch != ';' && ch != 0)
			{
				entityName.Append(ch);
				ch = reader.ReadChar();
			}

			if (ch == ';') // it's not an element, convert it;
			{
				var tmp = entities[entityName.ToString()];
				if (tmp!=null)
				{
					value = (char) tmp;
					return true;
				}
				// Character references (&#169; &#xA9;) and the Latin-1 names (&nbsp; &eacute;)
				// the table does not hold are decoded as HTML defines them.
				string decoded = System.Net.WebUtility.HtmlDecode("&" + entityName + ";");
				// HtmlDecode returns unknown references unchanged, so only a one-char result
				// counts. References outside one UTF-16 unit, such as &#x1F600;, give two chars
				// and count as unknown.
				if (decoded.Length == 1)
				{
					value = decoded[0];
					return true;
				}
			}

			//unknown char, return empty string. Stream readed to ';' already.
			value = '\0';
			return false;
		}
	}
}
