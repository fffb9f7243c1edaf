using System;
using App.Core;
using App.Drawing.Document;
using App.Xml.Formatting.PageLayout;
using Core.Xml;
using Reader.Drawing;
using Reader.Xml.Parsing;
using Xml.Layout.Formatting;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// An fo:block-container that is positioned, turned or sized: its blocks, laid out as a
	/// block of the container's width and height, either taken out of the flow and placed at
	/// top and left from the region (absolute) or the page (fixed), or in the flow, turned by
	/// its reference-orientation (a multiple of 90 degrees, counterclockwise). A container that
	/// is none of these is a plain block area.
	/// </summary>
	internal class BlockContainer : AreaNode
	{
		private FlowObject content;
		private int orientation;
		private int placement;
		private double left;
		private double top;
		private double width;
		private double height;

		public BlockContainer(FlowNode parent, FoElement element, FormattingState state, int placement, int orientation) : base(parent, element, state, false)
		{
			this.placement = placement;
			this.orientation = orientation;
			content = new FlowObject(this, element, state);
		}

		/// <summary>
		/// The assemble handler of fo:block-container.
		/// </summary>
		public static FlowNode Create(FoElement element, FlowNode parent, ContentContext context)
		{
			int placement = element[FoObjectNames.AbsolutePosition].Type;
			// The container turns by its own value; the one its parent hands on is the parent's turn.
			double angle = FoFunctions.Length(element.Attributes == null ? null : element.Attributes[FoObjectNames.ReferenceOrientation], 12, double.NaN, double.NaN);
			int orientation = double.IsNaN(angle) || angle % 90 != 0 ? 0 : (((int)angle / 90) % 4 + 4) % 4;
			if(!double.IsNaN(angle) && angle % 90 != 0)
				context.State.Warn("The reference-orientation " + angle + " is not a multiple of 90; the container is not turned.", element);
			// width and height are keywords (auto) unless given.
			if(placement <= 1 && orientation == 0 && element[FoObjectNames.Width].Type > 0 && element[FoObjectNames.Height].Type > 0)
				return new FlowObject(parent, element, context.State);
			return new BlockContainer(parent, element, context.State, placement, orientation);
		}

		public override FormatResult Format(ContentContext context, BlockObject position)
		{
			Open(context, true);
			bool outside = placement > 1;
			left = outside ? Length(FoObjectNames.Left, context.Width) : 0;
			top = outside ? Length(FoObjectNames.Top, context.Available) : 0;
			double givenWidth = FoFunctions.Length(element, FoObjectNames.Width, context.Width);
			double givenHeight = FoFunctions.Length(element, FoObjectNames.Height, context.Available);
			ContentContext inner = new ContentContext(state);
			// A turned container lays its lines out across the parent's block direction.
			bool across = orientation % 2 == 1;
			double inlineSize = across ? givenHeight : givenWidth;
			double blockSize = across ? givenWidth : givenHeight;
			inner.Width = !double.IsNaN(inlineSize) ? inlineSize : across ? context.Available : context.Width - left;
			inner.Available = !double.IsNaN(blockSize) ? blockSize : across ? context.Width : outside ? context.Available - top : context.Available;
			// Its space before counts in the flow only.
			inner.HasContent = !outside && orientation == 0 && context.HasContent;
			FormatResult result = content.Format(inner, position);
			if(result.Status != FormatStatus.Complete)
				state.Warn("The content of a positioned, turned or sized block-container that does not fit is cut off.", element);
			width = inner.Width;
			// A container of a given height (its spaces counted in) is drawn that high, its
			// content aligned in it.
			double natural = content.Box.BlockProgressionDimension;
			height = double.IsNaN(blockSize) ? natural : Math.Max(blockSize, natural);
			content.Box.After = height - content.Box.Before;
			content.ContentOffset = Align(element, height - natural);
			Add(content, left, top);
			return Close(context, outside ? 0 : across ? width : height, FormatStatus.Complete, result.HasContent);
		}

		/// <summary>
		/// Where display-align puts content in an area with room to spare: at its top (auto,
		/// before), in its middle (center) or at its foot (after).
		/// </summary>
		public static double Align(FoElement element, double room)
		{
			int align = element[FoObjectNames.DisplayAlign].Type;
			return room <= 0 ? 0 : align == 3 ? room / 2 : align == 4 ? room : 0;
		}

		private double Length(QualifiedName name, double reference)
		{
			double length = FoFunctions.Length(element, name, reference);
			return double.IsNaN(length) ? 0 : length;
		}

		/// <summary>
		/// Paints the content from the region's or the page's corner, or turned about the corner
		/// of the area its top-left corner comes to.
		/// </summary>
		public override void Process(ILayoutVisitor visitor, DoublePoint origin)
		{
			Renderer renderer = visitor as Renderer;
			if(renderer == null)
				return;
			if(placement == 3 && renderer.Area.Bounds != null)
				origin = new DoublePoint(renderer.Area.Bounds.Left, renderer.Area.Bounds.Top);
			else if(placement == 2)
				origin = renderer.RegionOrigin;
			DoublePoint corner = origin + new DoublePoint(left, -top);
			if(orientation == 0)
			{
				content.Process(visitor, corner);
				return;
			}
			// The turned width and height the area takes in its parent.
			double across = orientation % 2 == 1 ? height : width;
			double down = orientation % 2 == 1 ? width : height;
			DoublePoint start = corner + new DoublePoint(orientation == 1 ? 0 : across, orientation == 3 ? 0 : -down);
			double radians = orientation * Math.PI / 2;
			double cos = Math.Round(Math.Cos(radians));
			double sin = Math.Round(Math.Sin(radians));
			DrawingContext canvas = renderer.Area.ContentElement;
			canvas.Save().Concat(new AffineTransform(cos, sin, -sin, cos, start.X - cos * start.X + sin * start.Y, start.Y - sin * start.X - cos * start.Y));
			content.Process(visitor, start);
			canvas.Restore();
		}
	}
}
