using System;

namespace Publishing
{
    /// <summary>
    /// Describes the type (or "tag") of an element. A tag is identified by
    /// its code; a tag with code 0 is identified by its label instead.
    /// </summary>
    internal sealed class Tag
    {
        /// <summary>
        /// Specifies what the type of element is when the value of Code is 0.
        /// </summary>
        internal string Label;
        /// <summary>
        /// Specifies the type of element (or "tag").
        /// </summary>
        internal int Code;

        /// <summary>
        /// Creates a tag with the given code and label.
        /// </summary>
        /// <param name="_code"></param>
        /// <param name="_label"></param>
        internal Tag(int _code, string _label)
        {
            this.Code = _code;
            this.Label = _label;
        }

        /// <summary>
        /// Determines if the specified object is equal to the current object.
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public bool Equals(Tag t)
        {
            if (t == null)
                return false;
            else if (t.Code != this.Code)
                return false;
            else if (this.Code == 0)
                return t.Label == this.Label;
            // With equal non-zero codes the labels are ignored, so Tag(5, "a") equals Tag(5, "b").
            return true;
        }

        /// <summary>
        /// Returns true if the specified object is equal to the current
        /// object. Returns false otherwise.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // A null or non-Tag argument becomes null after the cast and yields false.
            return this.Equals(obj as Tag);
        }

        /// <summary>
        /// Uses the Equals-method to compare two objects.
        /// </summary>
        /// <param name="t1"></param>
        /// <param name="t2"></param>
        /// <returns></returns>
        public static bool operator ==(Tag t1, Tag t2)
        {
            // ReferenceEquals is used because == here would call this operator again and recurse;
            // two nulls compare equal, and a null never equals a non-null tag.
            if (System.Object.ReferenceEquals(t1, null))
                return System.Object.ReferenceEquals(t2, null);
            return t1.Equals(t2);
        }

        /// <summary>
        /// Uses the Equals-method to compare two objects.
        /// </summary>
        /// <param name="t1"></param>
        /// <param name="t2"></param>
        /// <returns></returns>
        public static bool operator !=(Tag t1, Tag t2)
        {
            return !(t1 == t2);
        }
  
        /// <summary>
        /// Gets the hashcode of the object: the code, or the hashcode of
        /// the label when the code is 0.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // A non-zero code is its own hash, which matches Equals ignoring labels: Tag(5, "a")
            // and Tag(5, "b") both hash to 5.
            if (this.Code != 0)
                return this.Code;
            // Code-0 tags compare by label, so they hash by label; Label must not be null here.
            return this.Label.GetHashCode();
        }

        /// <summary>
        /// Provides an override for the ToString method.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Label;
        }

        /// <summary>
        /// A tag is cast explicitly to an integer value.
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static explicit operator int(Tag tag)
        {
            // The tag must not be null.
            return tag.Code;
        }

        /// <summary>
        /// Inspects if the tag has a non-zero code.
        /// </summary>
        public bool HasCode
        {
            get { return this.Code != 0; }
        }

        /// <summary>
        /// Gets the current tag code.
        /// </summary>
        public int Number
        {
            get { return this.Code; }
        }
    }
}
