using System;
using App.Core;
using App.Drawing.Document.Loaders;
using App.Xml.Formatting.PageLayout;
using Reader.Xml.Parsing;
using Xml.Layout.Formatting;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// An fo:basic-link: its content laid out as a block, and over its area a link to the
	/// position its internal-destination names (an element's id) or to the URI of its
	/// external-destination.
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

		public override void ProcessAttributes(BackgroundPainter painter, DoublePoint origin)
		{
			PageBase page = painter.Area;
			string id = FoFunctions.Text(element[FoObjectNames.InternalDestination]);
			string uri = FoFunctions.Text(element[FoObjectNames.ExternalDestination]);
			if(id == null && uri == null)
				state.Warn("A basic-link without a destination leads nowhere.", element);
			else if(page != null && page.Output != null)
			{
				if(id != null)
					CitationTable.For(state).Link(((MasterReference)element[FoObjectNames.InternalDestination]).Key, element);
				page.Output.Pages.Add(id != null ? page.CreateIdElement(Box.GetBounds(origin), id) : page.CreateUriElement(Box.GetBounds(origin), uri));
			}
		}
	}
}
