/*
 * SortKey holds a required KeySelector plus two optional SortLink slots, primary and current, and
 * orders keys by comparing their selectors' String values, so collections of keys can be sorted.
 */
namespace Core.Model.Conditions
{
    using System;

    internal class SortKey : IComparable
    {
        private KeySelector _Descriptor;
        private SortLink _Direction;
        private SortLink _Direction2;

        internal SortKey(KeySelector descriptor, SortLink direction, SortLink direction2)
        {
            // Rejecting a null selector here lets CompareTo dereference _Descriptor without
            // checking, while both links may stay null.
            if (object.ReferenceEquals(descriptor, null))
            {
                throw new ArgumentNullException("selector");
            }
            this._Descriptor = descriptor;
            this._Direction = direction;
            this._Direction2 = direction2;
        }

        /// <summary>
        /// Both link slots start null until SetLink fills them.
        /// </summary>
        internal SortKey(KeySelector descriptor) : this(descriptor, null, null)
        {
        }

        public SortLink PrimaryLink
        {
            get
            {
                return this._Direction;
            }
        }

        public SortLink CurrentLink
        {
            get
            {
                return this._Direction2;
            }
        }

        /// <summary>
        /// The flag picks the slot: true replaces CurrentLink, false replaces PrimaryLink.
        /// </summary>
        public void SetLink(SortLink direction, bool cursor)
        {
            if (cursor)
            {
                this._Direction2 = direction;
            }
            else
            {
                this._Direction = direction;
            }
        }

        public KeySelector Selector
        {
            get
            {
                return this._Descriptor;
            }
        }

        /// <summary>
        /// A null argument or one that is not a SortKey throws ArgumentException, and the links
        /// play no part in the ordering.
        /// </summary>
        public int CompareTo(object obj)
        {
            SortKey descriptor = obj as SortKey;
            if (descriptor == null)
            {
                throw new ArgumentException();
            }
            return this._Descriptor.String.CompareTo(descriptor._Descriptor.String);
        }
    }
}
