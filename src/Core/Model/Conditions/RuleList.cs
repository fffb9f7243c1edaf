/*
 * Keeps an ordered list of SelectorRule objects and sets the parse scope on their selectors.
 */
using System;
using System.Collections;

namespace Core.Model.Conditions
{
	internal class RuleList
	{
		public RuleList()
		{
			items = new ArrayList();
		}

		public void Add(SelectorRule rule)
		{
			items.Add(rule);
		}
		/// <summary>
		/// The clone shares this list's ArrayList instead of copying it. Every rule therefore gets
		/// the new scope, including those seen through the original, and later adds or removals
		/// show in both.
		/// </summary>
		public RuleList Clone(StyleSheetCache.ParseScope scope) {
			RuleList clone = new RuleList();

			clone.items = items;

			foreach(SelectorRule rule in clone.Items)
			{
				rule.Selector.Scope = scope;
			}
			return clone;
		}
		public void ApplyScope(StyleSheetCache.ParseScope scope) {
			foreach(SelectorRule result in items) {
				result.Selector.Scope = scope;
			}
		}
		public void Clear()
		{
			items.Clear();
		}
		/// <summary>
		/// An entry that is not a SelectorRule comes back as null.
		/// </summary>
		internal SelectorRule this[Int32 index]
		{
			get
			{
				return items[index] as SelectorRule;
			}
		}
		
		internal void RemoveRange(Int32 index, Int32 count)
		{
			items.RemoveRange(index, count);
		}
		
		/// <summary>
		/// The live list is returned, not a copy.
		/// </summary>
		internal ArrayList Items
		{
			get
			{
				return items;
			}
		}
		
		/// <summary>
		/// A comparer that is not an IComparer becomes null, and ArrayList.Sort then falls back on
		/// the elements' own IComparable.
		/// </summary>
		public void Sort(object comparer)
		{
			items.Sort(comparer as IComparer);
		}

		private ArrayList items;
	}
}
