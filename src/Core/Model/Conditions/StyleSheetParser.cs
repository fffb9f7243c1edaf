using System;
using System.Collections;
using System.IO;
using System.Text;
using App.Core;

namespace Core.Model.Conditions
{
	/// <summary>
	/// Reads style sheet text into rules and declaration blocks into a target's attributes. An
	/// error is warned about and passed over: a bad selector drops its rule, a bad declaration
	/// drops itself, and the rest of the sheet applies.
	/// </summary>
	internal class StyleSheetParser
	{
		private StyleSheetCache cache;

		public StyleSheetParser(StyleSheetCache cache)
		{
			this.cache = cache;
		}

		public RuleList Parse(CssString sheet, AttributeParser parser, StyleSheetCache.ParseScope scope)
		{
			RuleList rules = new RuleList();
			string text = RemoveComments(sheet.ToString());
			int k = 0;
			while (true)
			{
				while (k < text.Length && char.IsWhiteSpace(text[k]))
				{
					k++;
				}
				if (k >= text.Length)
				{
					break;
				}
				// The markup comment marks a <style> may hold are passed over.
				if (string.CompareOrdinal(text, k, "<!--", 0, 4) == 0)
				{
					k += 4;
					continue;
				}
				if (string.CompareOrdinal(text, k, "-->", 0, 3) == 0)
				{
					k += 3;
					continue;
				}
				if (text[k] == '@')
				{
					ParseAtRule(text, ref k, parser, scope, rules);
					continue;
				}
				int open = FindOutside(text, k, '{');
				if (open < 0)
				{
					Warn(parser, "CSS syntax error: a rule has no declaration block:", text.Substring(k).Trim());
					break;
				}
				int close = FindClosing(text, open);
				string prelude = text.Substring(k, open - k).Trim();
				string block = text.Substring(open + 1, close - open - 1);
				k = Math.Min(text.Length, close + 1);

				ArrayList selectors = new ArrayList();
				foreach (string part in prelude.Split(','))
				{
					KeySelector selector = KeySelector.Parse(part);
					if (selector == null)
					{
						selectors = null;
						break;
					}
					selector.Scope = scope;
					selectors.Add(selector);
				}
				if (selectors == null)
				{
					Warn(parser, "CSS syntax error: invalid selector:", prelude);
					continue;
				}
				AttributeCollection2 declarations = new AttributeCollection2();
				SelectorRule first = new SelectorRule((KeySelector)selectors[0], declarations, parser);
				ParseDeclarations((CssString)block, parser, first);
				foreach (KeySelector selector in selectors)
				{
					rules.Add(selector == first.Selector ? first : new SelectorRule(selector, declarations, parser));
				}
			}
			return rules;
		}

		/// <summary>
		/// Parses "name: value; ..." into the target's attributes through each property's handler.
		/// </summary>
		public void ParseDeclarations(CssString block, AttributeParser parser, StyleTarget target)
		{
			DeclarationReader reader = new DeclarationReader(cache.Rules);
			string text = block.ToString();
			int k = 0;
			while (k < text.Length)
			{
				int end = FindOutside(text, k, ';');
				if (end < 0)
				{
					end = text.Length;
				}
				string declaration = text.Substring(k, end - k).Trim();
				k = end + 1;
				if (declaration.Length == 0)
				{
					continue;
				}
				// Importance is not weighed; the declaration counts as a normal one.
				int important = declaration.LastIndexOf("!important", StringComparison.OrdinalIgnoreCase);
				if (important > 0)
				{
					declaration = declaration.Substring(0, important).Trim();
				}
				// The value goes to its handler without the blanks around it.
				int colon = declaration.IndexOf(':');
				if (colon > 0)
				{
					declaration = declaration.Substring(0, colon).Trim() + ":" + declaration.Substring(colon + 1).Trim();
				}
				reader.SetText((CssString)declaration);
				if (!reader.FirstAttribute() || reader.CurrentValue.Trim().Length == 0)
				{
					Warn(parser, "CSS syntax error: invalid declaration:", declaration);
					continue;
				}
				ParseTypes.ParseHandler handler = cache.Handlers[reader.CurrentName.Id] as ParseTypes.ParseHandler;
				if (handler == null)
				{
					Warn(parser, "Unknown CSS property:", reader.CurrentName.ToString());
					continue;
				}
				handler(reader, parser, target);
			}
		}

		private void ParseAtRule(string text, ref int k, AttributeParser parser, StyleSheetCache.ParseScope scope, RuleList rules)
		{
			int start = k;
			int semicolon = FindOutside(text, k, ';');
			int open = FindOutside(text, k, '{');
			if (open >= 0 && (semicolon < 0 || open < semicolon))
			{
				// Block at-rules (@media, @page, @font-face) are not applied.
				k = Math.Min(text.Length, FindClosing(text, open) + 1);
				return;
			}
			k = semicolon < 0 ? text.Length : semicolon + 1;
			string rule = text.Substring(start, k - start).TrimEnd(';').Trim();
			if (!rule.StartsWith("@import", StringComparison.OrdinalIgnoreCase))
			{
				return;
			}
			string location = rule.Substring(7).Trim();
			if (location.StartsWith("url(", StringComparison.OrdinalIgnoreCase))
			{
				int end = location.IndexOf(')');
				location = end < 0 ? location.Substring(4) : location.Substring(4, end - 4);
			}
			else
			{
				int end = location.IndexOfAny(new char[] { ' ', '\t', '\n' });
				if (end > 0)
				{
					location = location.Substring(0, end);
				}
			}
			location = location.Trim().Trim('"', '\'');
			try
			{
				RuleList imported = cache.LoadSheet(ResolvePath(parser, location), parser, scope);
				if (imported != null)
				{
					rules.Items.AddRange(imported.Items);
				}
			}
			catch (Exception e)
			{
				Warn(parser, "Style sheet not read: " + e.Message, location);
			}
		}

		/// <summary>
		/// The location relative to the document's base.
		/// </summary>
		public static string ResolvePath(AttributeParser parser, string location)
		{
			if (parser == null || parser.BaseUri == null || Path.IsPathRooted(location) || location.IndexOf("://") > 0)
			{
				return location;
			}
			return Path.Combine(parser.BaseUri, location);
		}

		private static void Warn(AttributeParser parser, string message, object data)
		{
			if (parser != null)
			{
				parser.Warn(message, data);
			}
		}

		private static string RemoveComments(string text)
		{
			StringBuilder sb = new StringBuilder(text.Length);
			int k = 0;
			while (k < text.Length)
			{
				int start = text.IndexOf("/*", k, StringComparison.Ordinal);
				if (start < 0)
				{
					sb.Append(text, k, text.Length - k);
					break;
				}
				sb.Append(text, k, start - k).Append(' ');
				int end = text.IndexOf("*/", start + 2, StringComparison.Ordinal);
				k = end < 0 ? text.Length : end + 2;
			}
			return sb.ToString();
		}

		/// <summary>
		/// The first c at or after k that is not inside quotes, brackets or parentheses; -1 if none.
		/// </summary>
		private static int FindOutside(string text, int k, char c)
		{
			char quote = '\0';
			int depth = 0;
			for (; k < text.Length; k++)
			{
				char current = text[k];
				if (quote != '\0')
				{
					if (current == quote)
					{
						quote = '\0';
					}
					continue;
				}
				if (current == c && depth == 0)
				{
					return k;
				}
				switch (current)
				{
					case '"':
					case '\'':
						quote = current;
						break;
					case '(':
					case '[':
						depth++;
						break;
					case ')':
					case ']':
						depth--;
						break;
				}
			}
			return -1;
		}

		/// <summary>
		/// The '}' that closes the block opened at open; the end of the text when it is not closed.
		/// </summary>
		private static int FindClosing(string text, int open)
		{
			int depth = 0;
			char quote = '\0';
			for (int k = open; k < text.Length; k++)
			{
				char current = text[k];
				if (quote != '\0')
				{
					if (current == quote)
					{
						quote = '\0';
					}
					continue;
				}
				if (current == '"' || current == '\'')
				{
					quote = current;
				}
				else if (current == '{')
				{
					depth++;
				}
				else if (current == '}' && --depth == 0)
				{
					return k;
				}
			}
			return text.Length;
		}
	}
}
