using System;
using App.Xml.Formatting.PageLayout;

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
