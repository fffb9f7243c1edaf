using System;
using System.Collections.Generic;
using App.Core;
using App.Drawing.Charting;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using Reader.Drawing;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// The box of a formula element. Its extents are kept as the layout's own box
	/// (Xml.Layout.Spans.LayoutBox): Start and End to the left and right of its origin, Ascent
	/// and Descent above and below its baseline. OffsetX and OffsetY place the origin in the
	/// parent's (y grows downwards); BaselineOffset moves the drawing origin off the baseline, as
	/// a fraction draws about its rule. A child is placed where the box's content ends so far;
	/// a box with a Start moves its own origin right by it.
	/// </summary>
	internal class LayoutBox
	{
		private LayoutBox parent;
		private ElementBase element;
		private List<LayoutBox> children = new List<LayoutBox>();
		private IFontFace font;
		private global::Xml.Layout.Spans.LayoutBox extent = global::Xml.Layout.Spans.LayoutBox.CreateEmpty();
		private double offsetX;
		private double offsetY;
		private double baselineOffset;

		public LayoutBox(LayoutBox parent, ElementBase element)
		{
			this.parent = parent;
			this.element = element;
		}

		/// <summary>
		/// The box that lays out element: the element's own kind of box, a row for the elements
		/// that only group, a symbol for the tokens, an empty box for none.
		/// </summary>
		public static LayoutBox Create(LayoutBox parent, ElementBase element)
		{
			if(element is FractionSpec)
				return new Fraction(parent, (FractionSpec)element);
			if(element is EnclosureSpec)
				return new Enclosure(parent, (EnclosureSpec)element);
			if(element is StackSpec)
				return new StackedLimits(parent, (StackSpec)element);
			if(element is LimitsModel)
				return new LimitsBox(parent, (LimitsModel)element);
			if(element is Table)
				return new TableBox(parent, (Table)element);
			if(element is TableRow)
				return new RowBox(parent, (TableRow)element);
			if(element is MathRow)
				return new CellBox(parent, (MathRow)element);
			if(element is MathTokenElement)
				return new SymbolElement(parent, (MathTokenElement)element);
			return new LayoutBox(parent, element);
		}

		public ElementBase Element
		{
			get { return element; }
		}

		public LayoutBox Parent
		{
			get { return parent; }
		}

		public List<LayoutBox> Children
		{
			get { return children; }
		}

		public IFontFace Font
		{
			get { return font; }
			set { font = value; }
		}

		public double Start
		{
			get { return extent.Start; }
			set { extent.Start = value; }
		}

		public double End
		{
			get { return extent.End; }
			set { extent.End = value; }
		}

		public double Ascent
		{
			get { return extent.Ascent; }
			set { extent.Ascent = value; }
		}

		public double Descent
		{
			get { return extent.Descent; }
			set { extent.Descent = value; }
		}

		public double Width
		{
			get { return Start + End; }
		}

		public double Height
		{
			get { return Ascent + Descent; }
		}

		public double OffsetX
		{
			get { return offsetX; }
			set { offsetX = value; }
		}

		public double OffsetY
		{
			get { return offsetY; }
			set { offsetY = value; }
		}

		public double BaselineOffset
		{
			get { return baselineOffset; }
			set { baselineOffset = value; }
		}

		/// <summary>
		/// The origin in the formula's coordinates.
		/// </summary>
		public double AbsoluteX
		{
			get { return (parent == null ? 0 : parent.AbsoluteX) + offsetX; }
		}

		public double AbsoluteY
		{
			get { return (parent == null ? 0 : parent.AbsoluteY) + offsetY + baselineOffset; }
		}

		/// <summary>
		/// Sets the box's extents and places its children. A box of no kind of its own is empty.
		/// </summary>
		protected virtual void Format(XpsDrawingContext context)
		{
		}

		/// <summary>
		/// Lays out element as a child placed where the content ends so far.
		/// </summary>
		public LayoutBox FormatChild(ElementBase element, XpsDrawingContext context)
		{
			LayoutBox child = Create(this, element);
			child.OffsetX = End;
			children.Add(child);
			child.Format(context);
			return child;
		}

		/// <summary>
		/// Draws the box with its baseline origin at baseY on the page (whose y grows upwards):
		/// the background, then the children.
		/// </summary>
		public virtual void Paint(PageBase page, double baseY)
		{
			// mphantom takes its room and draws nothing.
			if(element != null && element.Name == "mphantom")
				return;
			if(element != null && element.BackgroundColor.IsSet)
				PaintHighlight(page, baseY);
			foreach(LayoutBox child in children)
				child.Paint(page, baseY);
		}

		/// <summary>
		/// Fills the box with the element's background colour.
		/// </summary>
		public virtual void PaintHighlight(PageBase page, double baseY)
		{
			page.ContentElement.SetFillColor(element.BackgroundColor.Resolve(page.Resources));
			page.ContentElement.Rectangle(new BoundingBox(AbsoluteX - Start, baseY - AbsoluteY - Descent, AbsoluteX + End, baseY - AbsoluteY + Ascent));
			page.ContentElement.PaintPath(PageOptions2.Selectable);
		}
	}
}
