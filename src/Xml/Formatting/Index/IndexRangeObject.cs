using System;
using Reader.Xml.Parsing;
using Xml.Layout.Blocks;

namespace Xml.Formatting.Index
{
	/// <summary>
	/// The position of an index-range-begin or -end: an element position that knows the marker
	/// was laid out from it.
	/// </summary>
	internal class IndexRangeObject : ElementLayout
	{
		private bool hasIndexRange;

		public IndexRangeObject(FoElement element) : base(element)
		{
		}

		/// <summary>
		/// The finish handler of index-range-begin and -end.
		/// </summary>
		public static BlockObject Create(FoElement element, BlockObject block, ContentContext context)
		{
			return new IndexRangeObject(element);
		}

		public bool HasIndexRange
		{
			get { return hasIndexRange; }
			set { hasIndexRange = value; }
		}
	}
}
