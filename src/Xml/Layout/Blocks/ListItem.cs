using System;
using App.Xml.Formatting.PageLayout;
using Reader.Xml.Parsing;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// An fo:list-item: its label from the start of the item to
	/// provisional-distance-between-starts less provisional-label-separation (label-end()), its
	/// body from provisional-distance-between-starts (body-start()) to the end, side by side from
	/// the item's top. Either may go on on the next page without the other.
	/// </summary>
	internal class ListItem : AreaNode
	{
		public ListItem(FlowNode parent, FoElement element, FormattingState state) : base(parent, element, state)
		{
		}

		/// <summary>
		/// The assemble handler of fo:list-item.
		/// </summary>
		public static FlowNode Create(FoElement element, FlowNode parent, ContentContext context)
		{
			return new ListItem(parent, element, context.State);
		}

		public override FormatResult Format(ContentContext context, BlockObject position)
		{
			GridPosition at = position as GridPosition;
			Open(context, at == null || at.IsFresh);
			double distance = FoFunctions.Length(element, FoObjectNames.ProvisionalDistanceBetweenStarts, contentWidth);
			double separation = FoFunctions.Length(element, FoObjectNames.ProvisionalLabelSeparation, contentWidth);
			double room = ContentRoom(context);
			double height = 0;
			bool placed = false;
			FormatStatus status = FormatStatus.Complete;
			foreach(FoElement part in element.Contents)
			{
				bool label = part.Name.Name == "list-item-label";
				if(!label && part.Name.Name != "list-item-body")
					continue;
				BlockObject partPosition = at == null ? part.CreatePosition(context, null) : at.Get(part, context);
				FlowObject node = new FlowObject(this, part, state);
				ContentContext partContext = new ContentContext(state);
				partContext.Width = label ? distance - separation : contentWidth - distance;
				partContext.Available = room;
				partContext.HasContent = context.HasContent;
				FormatResult result = node.Format(partContext, partPosition);
				if(at != null)
					at.Set(part, partPosition);
				if(result.Status != FormatStatus.Complete)
					status = FormatStatus.Break;
				placed |= result.HasContent;
				height = Math.Max(height, node.Box.BlockProgressionDimension);
				Add(node, label ? 0 : distance, 0);
			}
			return Close(context, height, status, placed);
		}
	}
}
