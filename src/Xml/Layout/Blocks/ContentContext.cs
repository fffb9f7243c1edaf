using System;
using App.Xml.Formatting.PageLayout;
using Reader.Unicode;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// The room content is formatted in: the inline-progression-dimension it may take (Width),
	/// the block-progression-dimension left in the region (Available), and whether the region
	/// already holds content on this page (then content that does not fit waits for the next
	/// page; without it, content is placed even when it overflows, so formatting always moves
	/// on).
	/// </summary>
	internal class ContentContext
	{
		private FormattingState state;
		private double width;
		private double available;
		private bool hasContent;
		private int requiredPage;
		private CharacterBuffer characters;
		private BreakList breaks;
		private BreakInfo nextBreak;
		private LineState current;
		private LineState lineStart;
		private LineState lineEnd;
		private LineState pendingSpace;
		private bool hyphenate;
		private bool measuring;
		private bool hasLineContent;

		public ContentContext(FormattingState state)
		{
			this.state = state;
		}

		public FormattingState State
		{
			get { return state; }
		}

		public double Width
		{
			get { return width; }
			set { width = value; }
		}

		public double Available
		{
			get { return available; }
			set { available = value; }
		}

		public bool HasContent
		{
			get { return hasContent; }
			set { hasContent = value; }
		}

		/// <summary>
		/// The characters of the block being laid out, with the text nodes' ranges in it.
		/// </summary>
		public CharacterBuffer Characters
		{
			get { return characters; }
			set { characters = value; }
		}

		/// <summary>
		/// The break points of the line being filled.
		/// </summary>
		public BreakList Breaks
		{
			get { return breaks; }
			set { breaks = value; }
		}

		/// <summary>
		/// The break before the next node of the line.
		/// </summary>
		public BreakInfo Break
		{
			get { return nextBreak; }
			set { nextBreak = value; }
		}

		/// <summary>
		/// The line as far as it is filled: where the next node starts.
		/// </summary>
		public LineState Current
		{
			get { return current; }
			set { current = value; }
		}

		public LineState LineStart
		{
			get { return lineStart; }
			set { lineStart = value; }
		}

		public LineState LineEnd
		{
			get { return lineEnd; }
			set { lineEnd = value; }
		}

		/// <summary>
		/// The space waiting before the next node.
		/// </summary>
		public LineState PendingSpace
		{
			get { return pendingSpace; }
			set { pendingSpace = value; }
		}

		public bool Hyphenate
		{
			get { return hyphenate; }
			set { hyphenate = value; }
		}

		/// <summary>
		/// True while content is measured rather than laid out.
		/// </summary>
		public bool IsMeasuring
		{
			get { return measuring; }
			set { measuring = value; }
		}

		/// <summary>
		/// True once the line holds content.
		/// </summary>
		public bool HasLineContent
		{
			get { return hasLineContent; }
			set { hasLineContent = value; }
		}

		/// <summary>
		/// After a forced page break, the page the content goes on on: 3 an even page, 4 an odd
		/// page (the break-before and break-after codes), anything else the next page.
		/// </summary>
		public int RequiredPage
		{
			get { return requiredPage; }
			set { requiredPage = value; }
		}
	}
}
