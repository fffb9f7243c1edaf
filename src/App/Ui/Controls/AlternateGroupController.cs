using System.Drawing;
using App.Ui.Rendering;

namespace App.Ui.Controls
{
	/// <summary>
	/// Level painter of the grouped look (ViewControllers = Alternate). The groups at the root have
	/// no connectors or +/- boxes; the nodes of a group are indented by the GroupChild* paddings.
	/// </summary>
	internal class AlternateGroupController : TreeNodePainter
	{
		public override Indent GetIndent(GroupedTreeView tree, NodeCollection nodes, Graphics g)
		{
			Indent indent = base.GetIndent(tree, nodes, g);
			if (IsGroupLevel(tree, nodes))
			{
				indent.Left += tree.GroupChildLeftPadding;
				indent.Top += tree.GroupChildTopPadding;
				indent.Bottom += tree.GroupChildBottomPadding;
			}
			return indent;
		}

		public override bool ShowsLeftConnector(GroupedTreeView tree, NodeCollection nodes)
		{
			return !IsRootLevel(tree, nodes) && base.ShowsLeftConnector(tree, nodes);
		}

		public override bool ShowsRightConnector(GroupedTreeView tree, NodeCollection nodes)
		{
			return !IsRootLevel(tree, nodes) && base.ShowsRightConnector(tree, nodes);
		}

		/// <summary>
		/// Whether nodes are the children of a group.
		/// </summary>
		private bool IsGroupLevel(GroupedTreeView tree, NodeCollection nodes)
		{
			return nodes.ParentNode != null && nodes.ParentNode.OwnerCollection == tree.Nodes;
		}
	}
}
