using System;
using Reader.Xml.Parsing;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// The child rules of the areas that have one.
	/// </summary>
	internal class ChildRules
	{
		/// <summary>
		/// A sequence of page citations takes its key references and their separators.
		/// </summary>
		public static readonly ChildRule Sequence = new ChildRule(FoNames.IndexKeyReference, FoNames.Elements["index-page-citation-list-separator"], FoNames.Elements["index-page-citation-range-separator"]);
	}
}
