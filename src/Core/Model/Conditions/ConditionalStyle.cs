using System;
using System.Collections;
using System.Linq;

namespace Core.Model.Conditions
{
	/// <summary>
	/// The declarations that reach one element: those of the rules whose selectors match it, the
	/// more specific over the less and the later over the earlier, then its own style attribute.
	/// </summary>
	internal class ConditionalStyle
	{
		private Hashtable values = new Hashtable();
		private ArrayList rules = new ArrayList();

		public ConditionalStyle(StyleTarget target, RuleList sheetRules)
		{
			ModelElement element = target as ModelElement;
			if (element != null && sheetRules != null)
			{
				foreach (SelectorRule rule in sheetRules.Items)
				{
					if (rule.Selector.Matches(element))
					{
						rules.Add(rule);
					}
				}
			}
			// OrderBy keeps the document order among rules of equal specificity.
			foreach (SelectorRule rule in rules.Cast<SelectorRule>().OrderBy(r => r.Selector.Specificity))
			{
				Merge(rule.Attributes);
			}
			Merge(target.Attributes);
		}

		private void Merge(AttributeCollection2 declarations)
		{
			foreach (DictionaryEntry entry in declarations)
			{
				values[entry.Key] = entry.Value;
			}
		}

		/// <summary>
		/// The rules that match the element, in document order.
		/// </summary>
		public IList Rules
		{
			get { return rules; }
		}

		/// <summary>
		/// The cascaded value of the property, or null when nothing sets it.
		/// </summary>
		public CssValue GetValue(ElementDefinition key)
		{
			return values[key] as CssValue;
		}
	}
}
