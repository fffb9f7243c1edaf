using System;
using Reader.Xml.Parsing;
using Xml.Layout.Blocks;

namespace Xml.Formatting.Index.Info
{
	/// <summary>
	/// Where an index range begins or ends: the element and the number of the page it is laid
	/// out on.
	/// </summary>
	internal class Index
	{
		private FoElement element;
		private int page;

		public Index(ContentContext context, FoElement element)
		{
			this.element = element;
			page = context.State.PageNumber;
		}

		public FoElement Element
		{
			get { return element; }
		}

		public int Page
		{
			get { return page; }
		}
	}
}
