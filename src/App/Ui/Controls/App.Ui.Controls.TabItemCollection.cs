/*
 * Exposes the inherited List through TabItem-typed add, insert, remove, lookup and index methods.
 */
namespace App.Ui.Controls
{
    using System;

    /// <summary>
    ///     Collection class for tab items.
    /// </summary>
    internal class TabItemCollection : 
            App.Ui.Rendering.ItemCollectionBase
    {
        public TabItem Add(TabItem value)
        {
            List.Add(value);
            // Returning the argument lets callers add and keep the item in one expression.
            return value;
        }

        public void AddRange(TabItem[] items)
        {
            // Items go through Add one by one, and a null array throws before any is added.
            foreach (TabItem tabItem in items)
                Add(tabItem);
        }

        public void Remove(TabItem value)
        {
            List.Remove(value);
        }

        public void Insert(int index, TabItem value)
        {
            List.Insert(index, value);
        }

        public bool Contains(TabItem value)
        {
            return List.Contains(value);
        }

        public TabItem this[int index]
        {
            get
            {
                // The as cast gives null rather than throwing when the entry is not a TabItem.
                return List[index] as TabItem;
            }
        }

        public TabItem this[string title]
        {
            get
            {
                // The scan runs in list order, so with duplicate titles the first match wins and
                // no match gives null.
                foreach (TabItem tabItem in List)
                {
                    if (tabItem.Title == title)
                        return tabItem;
                }

                return null;
            }
        }

        public int IndexOf(TabItem value)
        {
            return List.IndexOf(value);
        }
    }
}
