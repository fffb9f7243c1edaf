using System;
using Core.Xml;
using Reader.Xml.Parsing;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// The kinds of block areas that stand for more than their element.
	/// </summary>
	internal class FlowKinds
	{
		/// <summary>
		/// A sequence: areas of an element's children one after another (an index's page
		/// citations).
		/// </summary>
		public static readonly QualifiedName Sequence = FoNames.Elements["#sequence"];
	}
}
