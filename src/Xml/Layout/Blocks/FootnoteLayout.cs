using System;
using System.Collections;
using App.Core;
using App.Xml.Formatting.PageLayout;
using Reader.Xml.Parsing;
using Xml.Layout.Blocks.Inlines;
using Xml.Layout.Formatting;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// Footnotes in a region. A footnote's inline stands in its line (its footnote-body puts
	/// nothing there, LineObjects); the footnotes whose text comes onto the page are found by
	/// laying the content that holds footnotes out once from a copy of its position, the room of their bodies is
	/// taken from the region's foot before the content is laid out for good, and the bodies,
	/// laid out as blocks of the region's width, are painted there one under another.
	/// </summary>
	internal class FootnoteLayout
	{
		public static FormatResult Format(FlowNode node, ContentContext context, BlockObject position)
		{
			if(position != null && Holds(node.SourceElement, "footnote"))
			{
				ContentContext trial = new ContentContext(context.State);
				trial.Width = context.Width;
				trial.Available = context.Available;
				trial.HasContent = context.HasContent;
				node.Format(trial, position.Clone(null));
				double height = 0;
				foreach(FlowObject body in Bodies(node, context.State, context.Width))
					height += body.Box.BlockProgressionDimension;
				context.Available -= Math.Min(height, context.Available);
			}
			return node.Format(context, position);
		}

		/// <summary>
		/// Paints the bodies of the footnotes placed in the node above the foot of the region,
		/// whose top-left corner is origin and height is height.
		/// </summary>
		public static void Paint(FlowNode node, ILayoutVisitor visitor, DoublePoint origin, double height, FormattingState state)
		{
			ArrayList bodies = Bodies(node, state, node.Box.InlineProgressionDimension);
			double y = height;
			foreach(FlowObject body in bodies)
				y -= body.Box.BlockProgressionDimension;
			foreach(FlowObject body in bodies)
			{
				body.Process(visitor, origin + node.Direction.BlockAxis * y);
				y += body.Box.BlockProgressionDimension;
			}
		}

		/// <summary>
		/// The footnote-bodies of the footnotes whose text is placed in the node, laid out.
		/// </summary>
		private static ArrayList Bodies(FlowNode node, FormattingState state, double width)
		{
			ArrayList footnotes = new ArrayList();
			Find(node, footnotes);
			ArrayList bodies = new ArrayList();
			foreach(FoElement footnote in footnotes)
			{
				foreach(FoElement child in footnote.Contents)
				{
					if(child.Name.Name != "footnote-body")
						continue;
					FlowObject body = new FlowObject(node, child, state);
					ContentContext context = new ContentContext(state);
					context.Width = width;
					context.Available = double.PositiveInfinity;
					body.Format(context, child.CreatePosition(context, null));
					bodies.Add(body);
				}
			}
			return bodies;
		}

		/// <summary>
		/// True when an element of the name stands in the element's content.
		/// </summary>
		private static bool Holds(FoElement element, string name)
		{
			if(element.Contents != null)
				foreach(FoElement child in element.Contents)
					if(child.Name.Name == name || Holds(child, name))
						return true;
			return false;
		}

		private static void Find(FlowNode node, ArrayList footnotes)
		{
			if(node is Text)
			{
				FoElement element = node.SourceElement;
				while(element != null && element.Name.Name != "footnote")
					element = element.Parent as FoElement;
				if(element != null && !footnotes.Contains(element))
					footnotes.Add(element);
				return;
			}
			if(node.Children != null)
				foreach(FlowNode child in node.Children)
					Find(child, footnotes);
		}
	}
}
