using System;
using App.Core;
using App.Drawing.Document.Loaders;
using App.Xml.Formatting.PageLayout;
using Reader.Xml.Parsing;
using Xml.Layout.Blocks.Inlines;
using Xml.Layout.Formatting;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// An fo:basic-link that holds an inline object: its content laid out as a block. Each run
	/// of text and each graphic inside a basic-link (this one or one in the lines of text)
	/// links its area to the position its internal-destination names (an
	/// element's id) or to the URI of its external-destination.
	/// </summary>
	internal class LinkArea : AreaNode
	{
		private FlowObject content;

		public LinkArea(FlowNode parent, FoElement element, FormattingState state) : base(parent, element, state, false)
		{
			content = new FlowObject(this, element, state);
		}

		/// <summary>
		/// The assemble handler of fo:basic-link.
		/// </summary>
		public static FlowNode Create(FoElement element, FlowNode parent, ContentContext context)
		{
			return new LinkArea(parent, element, context.State);
		}

		public override FormatResult Format(ContentContext context, BlockObject position)
		{
			Open(context, true);
			FormatResult result = content.Format(context, position);
			Add(content, 0, 0);
			return Close(context, content.Box.BlockProgressionDimension, result.Status, result.HasContent);
		}

		/// <summary>
		/// Links the area of the node at origin when it is text or an inline object inside a
		/// basic-link; text is as high as its font's ascent and descent around its baseline.
		/// </summary>
		public static void Annotate(PageBase page, FlowNode node, DoublePoint origin, FormattingState state)
		{
			if(!(node is Text || node is GraphicArea) || page == null || page.Output == null)
				return;
			FoElement link = node.SourceElement;
			while(link != null && link.Name != FoNames.BasicLink)
				link = link.Parent as FoElement;
			if(link == null)
				return;
			string id = FoFunctions.Text(link[FoObjectNames.InternalDestination]);
			string uri = FoFunctions.Text(link[FoObjectNames.ExternalDestination]);
			if(id == null && uri == null)
			{
				state.Warn("A basic-link without a destination leads nowhere.", link);
				return;
			}
			BoundingBox bounds = node.Box.GetBounds(origin);
			if(node is Text)
				bounds = new BoundingBox(bounds.X1, origin.Y - node.FontSize * 0.25, bounds.X2, origin.Y + node.FontSize * 0.9);
			if(id != null)
				CitationTable.For(state).Link(((MasterReference)link[FoObjectNames.InternalDestination]).Key, link);
			page.Output.Pages.Add(id != null ? page.CreateIdElement(bounds, id) : page.CreateUriElement(bounds, uri));
		}
	}
}
