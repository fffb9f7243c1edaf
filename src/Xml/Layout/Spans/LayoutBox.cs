using System;
using App.Core;
using Xml.Layout.Blocks;

namespace Xml.Layout.Spans
{
	/// <summary>
	/// The box of a layout node, in the node's own writing mode (Box) and as its parent sees it
	/// (StartBox): the same box, read under the parent's writing mode when the node's differs.
	/// Ascent and Descent are the node's measured extents about its baseline.
	/// </summary>
	internal class LayoutBox
	{
		private FormattingContext box;
		private BidiDirection parentDirection;
		private double ascent;
		private double descent;

		private LayoutBox(FormattingContext box, BidiDirection parentDirection)
		{
			this.box = box;
			this.parentDirection = parentDirection;
		}

		/// <summary>
		/// An empty box whose node writes in its parent's direction.
		/// </summary>
		public static LayoutBox CreateEmpty()
		{
			return new LayoutBox(new FormattingContext(), null);
		}

		/// <summary>
		/// A box for a node that writes against its parent's direction: its StartBox is the box
		/// read under the parent's writing mode.
		/// </summary>
		public static LayoutBox Create(FlowNode node, FormattingContext box)
		{
			return new LayoutBox(box == null ? FormattingContext.Create(node.Direction, 0, 0, 0, 0) : box, node.Parent == null ? null : node.Parent.Direction);
		}

		/// <summary>
		/// Takes the node's new box.
		/// </summary>
		public void SetBox(FormattingContext box, FlowNode node)
		{
			this.box = box;
		}

		public FormattingContext Box
		{
			get { return box; }
		}

		public FormattingContext StartBox
		{
			get
			{
				if(parentDirection == null || parentDirection == box.Direction)
					return box;
				return box.Clone(parentDirection);
			}
		}

		public double Start
		{
			get { return box.Start; }
			set { box.Start = value; }
		}

		public double End
		{
			get { return box.End; }
			set { box.End = value; }
		}

		public double Ascent
		{
			get { return ascent; }
			set { ascent = value; }
		}

		public double Descent
		{
			get { return descent; }
			set { descent = value; }
		}
	}
}
