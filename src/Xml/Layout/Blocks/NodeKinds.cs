using System;
using Core.Xml;
using Reader.Xml.Parsing;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// The names of layout nodes that stand for no element of their own.
	/// </summary>
	internal class NodeKinds
	{
		/// <summary>
		/// A run of text.
		/// </summary>
		public static readonly QualifiedName Text = FoNames.Text;

		/// <summary>
		/// A marker of no size that only notes where it stands (index-range-begin and -end).
		/// </summary>
		public static readonly QualifiedName Anchor = FoNames.Elements["#anchor"];
	}
}
