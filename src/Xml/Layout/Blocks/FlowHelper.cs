using System;
using Core.Xml;
using Reader.Xml.Parsing;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// What flowing a node into its final place does for every kind of node: the first time,
	/// the element's id is noted with the page it lands on.
	/// </summary>
	internal class FlowHelper
	{
		public static bool Flow(FlowNode node, ContentContext context, bool repeated)
		{
			FoElement element = node.SourceElement;
			if(!repeated && element != null)
			{
				MasterReference id = element.Attributes == null ? null : element.Attributes[FoNames.Id] as MasterReference;
				if(id != null && !context.State.Ids.ContainsKey(id.Key))
					context.State.Ids[id.Key] = context.State.PageNumber;
			}
			return true;
		}
	}
}
