/*
 * Turns selector text into an array of steps, each step a list of simple conditions plus the
 * combinator to its left. The constructor scores specificity once, so the cascade can sort rules
 * without reading the text again. Parse, ParseStep, ParseAttribute and ReadName walk the text with
 * one index passed by reference, and each advances it past what it consumed. Matching starts at
 * the last step, tested against the element itself, and recurses leftwards. At each step it moves
 * to a parent or an earlier sibling, as that step's combinator requires, and succeeds only when
 * step zero matches.
 */
using System;
using System.Collections;
using System.Text;

namespace Core.Model.Conditions
{
	/// <summary>
	/// A selector: compound selectors (element, *, #id, .class, [attribute], :pseudo-class)
	/// joined by descendant, child (&gt;), adjacent (+) and sibling (~) combinators. It matches
	/// from the right, and its specificity counts ids, then classes, attributes and
	/// pseudo-classes, then element names.
	/// </summary>
	internal class KeySelector
	{
		private string text;
		private Step[] steps;
		/// <summary>
		/// Summed in the constructor: 10000 per id, 100 per class, attribute or pseudo-class, and 1
		/// per element name or pseudo-element. So "ul li.item" scores 1 + 1 + 100 = 102 and "#nav
		/// a" scores 10001, while a lone '*' adds nothing because it holds no condition.
		/// </summary>
		private int specificity;

		/// <summary>
		/// Where the rule with this selector comes from.
		/// </summary>
		public StyleSheetCache.ParseScope Scope;

		private KeySelector(string text, Step[] steps)
		{
			this.text = text;
			this.steps = steps;
			foreach (Step step in steps)
			{
				foreach (Condition condition in step.Conditions)
				{
					switch (condition.Kind)
					{
						case ConditionKind.Id:
							specificity += 10000;
							break;
						case ConditionKind.Class:
						case ConditionKind.Attribute:
						case ConditionKind.PseudoClass:
							specificity += 100;
							break;
						case ConditionKind.Element:
						case ConditionKind.PseudoElement:
							specificity += 1;
							break;
					}
				}
			}
		}

		public string String
		{
			get { return text; }
		}

		public int Specificity
		{
			get { return specificity; }
		}

		/// <summary>
		/// Text nodes never match, and the search begins with the last step tested against the
		/// element itself.
		/// </summary>
		public bool Matches(ModelElement element)
		{
			return !element.IsText && Matches(steps.Length - 1, element);
		}

		/// <summary>
		/// Tests the step at index against element, then hands step index - 1 the element its
		/// combinator points to. Descendant and sibling combinators try each ancestor or earlier
		/// sibling in turn, so a p inside two divs satisfies "div p" at the nearer div, or else at
		/// the outer one. The first step's combinator is never read, because index 0 returns before
		/// the switch.
		/// </summary>
		private bool Matches(int index, ModelElement element)
		{
			Step step = steps[index];
			if (!step.Matches(element))
			{
				return false;
			}
			if (index == 0)
			{
				return true;
			}
			ModelElement other;
			switch (step.Combinator)
			{
				case Combinator.Child:
					other = element.ParentElement;
					return other != null && Matches(index - 1, other);
				case Combinator.Adjacent:
					other = element.PreviousElement;
					return other != null && Matches(index - 1, other);
				case Combinator.Sibling:
					for (other = element.PreviousElement; other != null; other = other.PreviousElement)
					{
						if (Matches(index - 1, other))
						{
							return true;
						}
					}
					return false;
				// Descendant is also the combinator the first step carries, which this switch
				// never reaches.
				default:
					for (other = element.ParentElement; other != null; other = other.ParentElement)
					{
						if (Matches(index - 1, other))
						{
							return true;
						}
					}
					return false;
			}
		}

		/// <summary>
		/// Reads one selector; null when it is not valid.
		/// </summary>
		public static KeySelector Parse(string text)
		{
			// The trimmed text is what String later returns.
			text = text.Trim();
			ArrayList steps = new ArrayList();
			int k = 0;
			// Each step records the combinator before it; the first gets Descendant, which
			// matching ignores.
			Combinator combinator = Combinator.Descendant;
			while (k < text.Length)
			{
				Step step = ParseStep(text, ref k);
				if (step == null)
				{
					return null;
				}
				step.Combinator = combinator;
				steps.Add(step);

				// ParseStep stops at whitespace, a combinator character or the end, so k now sits
				// on one of those.
				bool space = false;
				while (k < text.Length && char.IsWhiteSpace(text[k]))
				{
					k++;
					space = true;
				}
				if (k == text.Length)
				{
					break;
				}
				// For "ul > li", ul is read, the blank is skipped, '>' sets Child, the next blank
				// is skipped, and li is stored with Child.
				combinator = Combinator.Descendant;
				switch (text[k])
				{
					case '>':
						combinator = Combinator.Child;
						break;
					case '+':
						combinator = Combinator.Adjacent;
						break;
					case '~':
						combinator = Combinator.Sibling;
						break;
					// With no combinator character after whitespace, the blanks alone form a
					// descendant combinator, and the next step starts at k without consuming it.
					default:
						if (!space)
						{
							return null;
						}
						continue;
				}
				k++;
				while (k < text.Length && char.IsWhiteSpace(text[k]))
				{
					k++;
				}
				// A combinator with nothing after it, as in "ul >", makes the whole selector
				// invalid.
				if (k == text.Length)
				{
					return null;
				}
			}
			if (steps.Count == 0)
			{
				return null;
			}
			return new KeySelector(text, (Step[])steps.ToArray(typeof(Step)));
		}

		private static bool IsNameChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '-' || c == '_' || c > 127;
		}

		/// <summary>
		/// Returns an empty string, not null, when k is not on a name character; callers that need
		/// a name treat that as invalid.
		/// </summary>
		private static string ReadName(string text, ref int k)
		{
			int start = k;
			while (k < text.Length && IsNameChar(text[k]))
			{
				k++;
			}
			return text.Substring(start, k - start);
		}

		/// <summary>
		/// A type selector is recognised only when the step opens with a letter or '*'. Text such
		/// as "&gt; a", where k starts on the combinator, yields no target and no condition, and so
		/// returns null.
		/// </summary>
		private static Step ParseStep(string text, ref int k)
		{
			Step step = new Step();
			if (text[k] == '*')
			{
				step.Target = SelectorTarget.Universal;
				k++;
			}
			else if (char.IsLetter(text[k]))
			{
				step.Target = SelectorTarget.Tag;
				// The name is kept as written; matching compares it without regard to case.
				step.Conditions.Add(new Condition(ConditionKind.Element, ReadName(text, ref k)));
			}
			while (k < text.Length && !char.IsWhiteSpace(text[k]) && text[k] != '>' && text[k] != '+' && text[k] != '~')
			{
				char c = text[k++];
				string name;
				switch (c)
				{
					case '#':
					case '.':
						name = ReadName(text, ref k);
						if (name.Length == 0)
						{
							return null;
						}
						step.Conditions.Add(new Condition(c == '#' ? ConditionKind.Id : ConditionKind.Class, name));
						break;
					case '[':
						Condition attribute = ParseAttribute(text, ref k);
						if (attribute == null)
						{
							return null;
						}
						step.Conditions.Add(attribute);
						break;
					case ':':
						// '::' marks a pseudo-element, and the four older names are also taken as
						// pseudo-elements after one colon, so ":before" and "::before" read alike.
						bool element = k < text.Length && text[k] == ':';
						if (element)
						{
							k++;
						}
						name = ReadName(text, ref k).ToLowerInvariant();
						if (name.Length == 0)
						{
							return null;
						}
						if (element || name == "first-line" || name == "first-letter" || name == "before" || name == "after")
						{
							step.Conditions.Add(new Condition(ConditionKind.PseudoElement, name));
							break;
						}
						// A name is accepted only if it equals the hyphenated form of a
						// PseudoClass member, such as "first-child" for FirstChild; an unknown
						// name invalidates the selector.
						PseudoClass pseudo = PseudoClass.None;
						foreach (PseudoClass value in Enum.GetValues(typeof(PseudoClass)))
						{
							if (CssName(value.ToString()) == name)
							{
								pseudo = value;
							}
						}
						if (pseudo == PseudoClass.None)
						{
							return null;
						}
						Condition condition = new Condition(ConditionKind.PseudoClass, name);
						condition.PseudoClass = pseudo;
						// An argument runs to the first ')' and is trimmed, so ":lang( en )"
						// stores "en".
						if (k < text.Length && text[k] == '(')
						{
							int end = text.IndexOf(')', k);
							if (end < 0)
							{
								return null;
							}
							condition.Value = text.Substring(k + 1, end - k - 1).Trim();
							k = end + 1;
						}
						step.Conditions.Add(condition);
						break;
					default:
						return null;
				}
			}
			if (step.Target == SelectorTarget.None && step.Conditions.Count == 0)
			{
				return null;
			}
			return step;
		}

		/// <summary>
		/// FirstChild gives first-child.
		/// </summary>
		private static string CssName(string name)
		{
			// Lowercases each character and puts a hyphen before every capital except the first,
			// so "OnlyChild" becomes "only-child".
			StringBuilder sb = new StringBuilder();
			foreach (char c in name)
			{
				if (char.IsUpper(c) && sb.Length != 0)
				{
					sb.Append('-');
				}
				sb.Append(char.ToLowerInvariant(c));
			}
			return sb.ToString();
		}

		private static Condition ParseAttribute(string text, ref int k)
		{
			// k points just past '[', and the inner text ends at the first ']'. For [type =
			// "text"] the name is type and the rest "= \"text\"" gives Equals with the value text.
			// With no rest, the condition only asks that the attribute exist.
			int end = text.IndexOf(']', k);
			if (end < 0)
			{
				return null;
			}
			string inner = text.Substring(k, end - k);
			k = end + 1;
			int i = 0;
			while (i < inner.Length && char.IsWhiteSpace(inner[i]))
			{
				i++;
			}
			string name = ReadName(inner, ref i);
			if (name.Length == 0)
			{
				return null;
			}
			Condition condition = new Condition(ConditionKind.Attribute, name);
			string rest = inner.Substring(i).Trim();
			if (rest.Length == 0)
			{
				return condition;
			}
			string[] operators = { "=", "~=", "^=", "$=", "*=", "|=" };
			AttributeOperator[] kinds = { AttributeOperator.Equals, AttributeOperator.Includes, AttributeOperator.StartsWith, AttributeOperator.EndsWith, AttributeOperator.Contains, AttributeOperator.StartsWith };
			// Each two-character operator begins with a character other than '=', so at most one
			// entry can match rest.
			for (int n = operators.Length - 1; n >= 0; n--)
			{
				if (rest.StartsWith(operators[n]))
				{
					condition.Operator = kinds[n];
					string value = rest.Substring(operators[n].Length).Trim();
					// Quotes are removed only when both ends carry the same quote character.
					if (value.Length >= 2 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
					{
						value = value.Substring(1, value.Length - 2);
					}
					condition.Value = value;
					return condition;
				}
			}
			// Anything else after the name, such as "[a!=b]", makes the selector invalid.
			return null;
		}

		/// <summary>
		/// A compound selector and the combinator that joins it to the one on its left.
		/// </summary>
		private class Step
		{
			/// <summary>
			/// Tag or Universal when the step opens with a name or '*'; otherwise it stays None,
			/// and the step then needs at least one condition.
			/// </summary>
			public SelectorTarget Target;
			public Combinator Combinator;
			public ArrayList Conditions = new ArrayList();

			/// <summary>
			/// Every condition must hold, so a step of only '*' has none and matches any element.
			/// </summary>
			public bool Matches(ModelElement element)
			{
				foreach (Condition condition in Conditions)
				{
					if (!condition.Matches(element))
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// One simple selector.
		/// </summary>
		private class Condition : ICondition
		{
			private ConditionKind kind;
			private string name;
			public string Value;
			public AttributeOperator Operator;
			public PseudoClass PseudoClass;

			public Condition(ConditionKind kind, string name)
			{
				this.kind = kind;
				this.name = name;
			}

			public ConditionKind Kind
			{
				get { return kind; }
			}

			public bool Matches(ModelElement element)
			{
				switch (kind)
				{
					case ConditionKind.Element:
						// Element names compare without regard to case, while ids compare exactly.
						return string.Equals(element.LocalName, name, StringComparison.OrdinalIgnoreCase);
					case ConditionKind.Id:
						return element.GetAttribute("id") == name;
					case ConditionKind.Class:
						return element.HasClass(name);
					case ConditionKind.Attribute:
						return MatchesAttribute(element.GetAttribute(name));
					case ConditionKind.PseudoClass:
						return MatchesPseudoClass(element);
				}
				// Pseudo-elements are parts of an element, which no element is.
				return false;
			}

			private bool MatchesAttribute(string value)
			{
				// A missing attribute fails whatever the operator.
				if (value == null)
				{
					return false;
				}
				switch (Operator)
				{
					case AttributeOperator.Equals:
						return value == Value;
					case AttributeOperator.Includes:
						// The value is split on single spaces only.
						return Array.IndexOf(value.Split(' '), Value) >= 0;
					case AttributeOperator.StartsWith:
						return value.StartsWith(Value, StringComparison.Ordinal);
					case AttributeOperator.EndsWith:
						return value.EndsWith(Value, StringComparison.Ordinal);
					case AttributeOperator.Contains:
						return value.IndexOf(Value, StringComparison.Ordinal) >= 0;
				}
				// Any operator value not listed matches as soon as the attribute exists.
				return true;
			}

			private bool MatchesPseudoClass(ModelElement element)
			{
				// The parent is read only for :root.
				ModelElement parent = element.ParentElement;
				switch (PseudoClass)
				{
					case PseudoClass.FirstChild:
						return element.PreviousElement == null;
					case PseudoClass.LastChild:
						return element.NextElement == null;
					case PseudoClass.OnlyChild:
						return element.PreviousElement == null && element.NextElement == null;
					case PseudoClass.FirstOfType:
						// first-of-type scans earlier siblings for an equal Name, and last-of-type
						// scans later ones.
						for (ModelElement other = element.PreviousElement; other != null; other = other.PreviousElement)
						{
							if (other.Name.Equals(element.Name))
							{
								return false;
							}
						}
						return true;
					case PseudoClass.LastOfType:
						for (ModelElement other = element.NextElement; other != null; other = other.NextElement)
						{
							if (other.Name.Equals(element.Name))
							{
								return false;
							}
						}
						return true;
					case PseudoClass.Root:
						return parent == null;
					case PseudoClass.Empty:
						return element.Children.Count == 0;
					case PseudoClass.Link:
						// Only an element whose local name is exactly "a" and that has an href
						// counts.
						return element.LocalName == "a" && element.GetAttribute("href") != null;
					case PseudoClass.Lang:
						// Uses the nearest lang attribute on the element or an ancestor, even when
						// it does not match. lang="en-US" satisfies :lang(en) through the "en-"
						// prefix, but an inner lang="fr" under lang="en" does not.
						for (ModelElement other = element; other != null; other = other.ParentElement)
						{
							string lang = other.GetAttribute("lang");
							if (lang != null)
							{
								return lang == Value || lang.StartsWith(Value + "-", StringComparison.OrdinalIgnoreCase);
							}
						}
						return false;
					case PseudoClass.Disabled:
						return element.GetAttribute("disabled") != null;
					// Holds for any element without a disabled attribute, not only form controls.
					case PseudoClass.Enabled:
						return element.GetAttribute("disabled") == null;
					case PseudoClass.Checked:
						return element.GetAttribute("checked") != null;
				}
				// A printed page is never hovered, focused, active or visited.
				return false;
			}
		}
	}
}
