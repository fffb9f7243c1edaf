/*
 * Keeps ITextElement items in an ordered list through typed wrappers over CollectionBase's untyped
 * list.
 */
using System;
using System.Collections;

namespace Reader.Unicode
{
    internal class UnicodeRangeCollection : CollectionBase
    {
        public ITextElement this[int index]
        {
            get
            {
                // Casts the stored object back to ITextElement; an index outside zero to Count
                // minus one throws ArgumentOutOfRangeException.
                return (ITextElement)List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        public int Add(ITextElement value)
        {
            // Returns the zero-based position of the new item, which equals the count before the
            // add.
            return List.Add(value);
        }

        public int IndexOf(ITextElement value)
        {
            return List.IndexOf(value);
        }

        public void Insert(int index, ITextElement value)
        {
            List.Insert(index, value);
        }

        public void Remove(ITextElement value)
        {
            // CollectionBase throws ArgumentException when the item is not in the list.
            List.Remove(value);
        }

        public bool Contains(ITextElement value)
        {
            return List.Contains(value);
        }
    }
}
