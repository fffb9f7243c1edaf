using System;
using System.Collections;
using App.Core;
using Xml.Layout.Formatting;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// Footnotes in a region: the content is laid out once from a copy of its position to find
	/// the footnotes that come onto the page; the room of their bodies is then taken from the
	/// region's foot before the content is laid out for good, and the bodies are painted there,
	/// one under another.
	/// </summary>
	internal class FootnoteLayout
	{
		public static FormatResult Format(FlowNode node, ContentContext context, BlockObject position)
		{
			if(position != null)
			{
				ContentContext trial = new ContentContext(context.State);
				trial.Width = context.Width;
				trial.Available = context.Available;
				trial.HasContent = context.HasContent;
				node.Format(trial, position.Clone(null));
				double height = 0;
				foreach(FlowObject body in Bodies(node, new ArrayList()))
					height += body.Box.BlockProgressionDimension;
				context.Available -= Math.Min(height, context.Available);
			}
			return node.Format(context, position);
		}

		/// <summary>
		/// Paints the bodies of the footnotes placed in the node above the foot of the region,
		/// whose top-left corner is origin and height is height.
		/// </summary>
		public static void Paint(FlowNode node, ILayoutVisitor visitor, DoublePoint origin, double height)
		{
			ArrayList bodies = Bodies(node, new ArrayList());
			double y = height;
			foreach(FlowObject body in bodies)
				y -= body.Box.BlockProgressionDimension;
			foreach(FlowObject body in bodies)
			{
				body.Process(visitor, origin + node.Direction.BlockAxis * y);
				y += body.Box.BlockProgressionDimension;
			}
		}

		private static ArrayList Bodies(FlowNode node, ArrayList bodies)
		{
			FootnoteArea footnote = node as FootnoteArea;
			if(footnote != null && footnote.Body != null)
				bodies.Add(footnote.Body);
			if(node.Children != null)
				foreach(FlowNode child in node.Children)
					Bodies(child, bodies);
			return bodies;
		}
	}
}
