/*
 * A tree node over a text range, with settable Start and End offsets, parent, children, depth,
 * formatting and decoration, plus clone, split and insert-after operations.
 */
using System.Collections;

using Reader.Unicode;

namespace Reader.Text2
{
	internal interface ITextNode
	{
		void InsertAfter( ITextNode node );

		ITextNode Clone();

		bool ContainsOffset( int offset );

		ITextNode Split();

		int Start { get; set; }

		int End { get; set; }

		n1683 Formatting { get; set; }

		IList Children { get; set; }

		n6896 Decoration { get; set; }

		int Depth { get; set; }

		ITextNode Parent { get; set; }
	}
}
