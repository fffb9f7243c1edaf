/*
 * Defines the document item and view contracts, page option flags and a page placement struct. An
 * IDocumentView ties one IDocumentItem to a viewport, origin, scale, margins, visibility rule and
 * page list. Apply takes a refresh flag and returns a bool.
 */
using System;
using System.Collections;

using App.Core;
using App.Drawing.Document.Layout;

namespace App.Drawing.Document
{
	internal interface IDocumentItem
	{
		DocumentModel Document { get; }
		XmlSource Owner { get; }

		string Name { get; set; }


		IList Children { get; }

		IDictionary Properties { get; }

		Hashtable Cache { get; }

		ArrayList History { get; }
		OutlineTree Layout { get; }
	}

	/// <summary>
	/// Composite members are unions of the single bits: Editable is 6, Interactive 7, Frozen 24,
	/// Marked 11, FillAndStroke 3 and EvenOddFillAndStroke 35.
	/// </summary>
	[Flags]
	internal enum PageOptions2
	{
		None = 0,
		Printable = 1,
		Selectable = 2,
		Readonly = 4,
		Editable = Selectable | Readonly,
		Interactive = Printable | Editable,
		Hidden = 8,
		Locked = 16,
		Frozen = Hidden | Locked,
		Archived = 32,

		Marked = Printable | Selectable | Hidden,

		FillAndStroke = Printable | Selectable,
		EvenOddFillAndStroke = Printable | Selectable | Archived,
		/// <summary>
		/// ClipNonZero and ClipEvenOdd reuse the values of Hidden (8) and Locked (16), so a flag
		/// test cannot tell them apart and ToString may report either name.
		/// </summary>
		ClipNonZero = Hidden,
		ClipEvenOdd = Locked,
	}

	/// <summary>
	/// A value type: assigning or passing a PagePosition copies its three fields, so reassigning a
	/// field on the copy does not change the original.
	/// </summary>
	internal struct PagePosition
	{
		public BoundingBox Position;
		public LayeredPage Page;
		public string Name;
	}

	internal interface IDocumentView
	{
		IDocumentItem Content { get; }
		DocumentObject Viewport { get; }
		BoundingBox Origin { get; }
		PageAttributes Scale { get; }
		PageOptions Margins { get; }
		IVisibilityRule Visibility { get; }
		IList Pages { get; }

		int Index { get; }

		bool Apply( bool refresh );
	}
}
