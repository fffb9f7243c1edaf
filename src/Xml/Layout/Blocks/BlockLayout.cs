using System;
using App.Xml.Formatting.PageLayout;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// The layout context of one node: the node and the formatting state of its document
	/// (Context2).
	/// </summary>
	internal class BlockLayout
	{
		private FlowNode node;
		private FormattingState state;

		public BlockLayout(FlowNode node, FormattingState state)
		{
			this.node = node;
			this.state = state;
		}

		public FlowNode Node
		{
			get { return node; }
		}

		public FormattingState Context2
		{
			get { return state; }
		}
	}
}
