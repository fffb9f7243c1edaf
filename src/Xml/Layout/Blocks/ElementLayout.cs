using System;
using System.Collections;
using Reader.Xml.Parsing;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// A position in an element's content: the child formatting has reached (by index in the
	/// element's contents). Next steps to the following child; past the last child the position
	/// is complete and no longer valid.
	/// </summary>
	internal class ElementLayout : BlockObject
	{
		private FoElement element;
		private int index;
		private BlockObject content;

		public ElementLayout(FoElement element)
		{
			this.element = element;
		}

		private int Count
		{
			get
			{
				IList contents = element == null ? null : element.Contents;
				return contents == null ? 0 : contents.Count;
			}
		}

		public bool IsValid()
		{
			return index < Count;
		}

		public void Reset()
		{
			index = 0;
			content = null;
		}

		/// <summary>
		/// The index of the child in the element's contents.
		/// </summary>
		public int Index
		{
			get { return index; }
			set { index = value; }
		}

		/// <summary>
		/// The position inside the current child where formatting goes on, or null to start the
		/// child from its beginning.
		/// </summary>
		public BlockObject Content
		{
			get { return content; }
			set { content = value; }
		}

		public void SetContent(BlockObject position, FoElement child)
		{
			content = position;
		}

		/// <summary>
		/// This position moved on to the next child, or null when there is none.
		/// </summary>
		public BlockObject Next(ContentContext context)
		{
			index++;
			content = null;
			return IsValid() ? this : null;
		}

		/// <summary>
		/// An element position makes no text of its own.
		/// </summary>
		public virtual FlowNode CreateText(FlowNode parent, ContentContext context)
		{
			return null;
		}

		public virtual BlockObject Clone(BlockObject parent)
		{
			ElementLayout copy = (ElementLayout)MemberwiseClone();
			if(content != null)
				copy.content = content.Clone(copy);
			return copy;
		}

		public bool HasPrevious()
		{
			return index > 0;
		}

		public void SkipToEnd()
		{
			index = Count;
			content = null;
		}

		public bool IsComplete
		{
			get { return index >= Count; }
		}

		public FoElement Element
		{
			get { return element; }
		}

		public void SetElement(FoElement element)
		{
			this.element = element;
			index = 0;
			content = null;
		}
	}
}
