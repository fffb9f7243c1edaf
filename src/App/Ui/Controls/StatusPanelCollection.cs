/*
 * Typed StatusPanel methods that forward to the List inherited from ItemCollectionBase, which
 * holds the items and their order.
 */
namespace App.Ui.Controls
{
    using App.Ui.Rendering;
    using System;

    internal class StatusPanelCollection : ItemCollectionBase
    {
        public StatusPanel Add(StatusPanel value)
        {
            base.List.Add(value);
            // Returns the same instance it was given, so a caller can add a panel and keep a
            // reference in one expression.
            return value;
        }

        public void AddRange(StatusPanel[] panels)
        {
            // Panels go through Add one at a time, in array order.
            foreach (StatusPanel panel in panels)
            {
                this.Add(panel);
            }
        }

        public bool Contains(StatusPanel value)
        {
            return base.List.Contains(value);
        }

        public int IndexOf(StatusPanel value)
        {
            return base.List.IndexOf(value);
        }

        public void Insert(int index, StatusPanel value)
        {
            base.List.Insert(index, value);
        }

        public void Remove(StatusPanel value)
        {
            base.List.Remove(value);
        }

        public StatusPanel this[int index]
        {
            get
            {
                // The "as" cast gives null instead of throwing when the stored item is not a
                // StatusPanel.
                return (base.List[index] as StatusPanel);
            }
        }
    }
}
