/*
 * Keeps TabPage2 entries in the list inherited from the base class and offers TabPage2-typed
 * versions of its add, insert, remove, contains and index calls. A TabItem can also be added by
 * copying its settings into a new page.
 */
namespace App.Ui.Controls
{
    using System;
    using System.Drawing;
	using System.Windows.Forms;

    // A collection that stores 'TabPage2' objects.
    internal class TabPageCollection : App.Ui.Rendering.ItemCollectionBase
    {
        /// <summary>
        /// Copies the title, control, image, icon, selection and extra data of value into a new
        /// TabPage2, stores that page and returns it, so later reassigning value's properties
        /// leaves the stored page unchanged.
        /// </summary>
        public TabPage2 Add(TabItem value)
        {
            TabPage2 V = new TabPage2();
            V.Title = value.Title;
            V.Control = value.Control;
            V.ImageIndex = value.ImageIndex;
            V.ImageList = value.ImageList;
            V.Icon = value.Icon;
            V.Selected = value.Selected;
            V.ExtraData = value.ExtraData;
            
            return Add(V);
        }
        
        public TabPage2 Add(TabPage2 value)
        {
            List.Add( value );
            return value;
        }

        public void AddRange(TabPage2[] pages)
        {
            // Adds the pages one at a time in array order.
            foreach (TabPage2 page in pages)
            {
                Add(page);
            }
        }
        
        public void Remove(TabPage2 value)
        {
            List.Remove( value );
        }

        public void Insert(int index, TabPage2 value)
        { 
            List.Insert( index, value );
        }

        public bool Contains(TabPage2 value)
        {
            return List.Contains( value );
        }
        
        public TabPage2 this[int index]
        {
            get
            {
                // Because of as, an entry that is not a TabPage2 comes back as null instead of
                // throwing.
                return(List[index] as TabPage2);
            }
        }

        public TabPage2 this[String title]
        {
            get
            {
                // Compares titles exactly and case-sensitively; the first match wins when titles
                // repeat.
                foreach(TabPage2 V in List)
                {
                    if(V.Title == title)
                        return(V);
                }
                return(null);
            }
        }

        public int IndexOf(TabPage2 value)
        {
            return( List.IndexOf( value ) );
        }
    }

}
