using System;
using System.Drawing;
using System.Windows.Forms;
using App.Ui.Controls;

namespace GroupedTreeViewExample
{
	/// <summary>
	/// Shows a GroupedTreeView with two groups of nodes in the grouped look. Nodes can be expanded, selected, edited
	/// (click a selected node again), and dragged onto another node to move them there.
	/// </summary>
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();

			GroupedTreeView tree = new GroupedTreeView();
			tree.Dock = DockStyle.Fill;
			tree.AllowDrop = true;
			tree.UseNodeSpecificTooltips = true;
			// Root nodes become groups: shaded bands with an arrow that open and close on a click.
			tree.ViewControllers = ViewControllerKind.Alternate;
			tree.ShowGroupArrows = true;

			TreeNodeItem documents = tree.Nodes.Add("Documents");
			documents.Nodes.Add("Report.fo").TooltipText = "XSL-FO report, 12 pages";
			documents.Nodes.Add("Invoice.xhtml").TooltipText = "XHTML invoice";
			TreeNodeItem drawings = documents.Nodes.Add("Drawings");
			drawings.Nodes.Add("Logo.svg").TooltipText = "SVG logo";
			drawings.Nodes.Add("Chart.svg").TooltipText = "SVG chart";

			TreeNodeItem outputs = tree.Nodes.Add("Outputs");
			outputs.Nodes.Add("Report.pdf").TooltipText = "PDF, 12 pages";
			outputs.Nodes.Add("Report.ps").TooltipText = "PostScript";
			outputs.Nodes.Add("Report.xps").TooltipText = "XPS document";
			documents.Expand();
			outputs.Expand();

			// A node dropped on another node becomes its last child.
			tree.NodeDragOver += delegate(object sender, DragEventArgs e)
			{
				TreeNodeItem dragged = e.Data.GetData(typeof(TreeNodeItem)) as TreeNodeItem;
				e.Effect = CanMove(dragged, tree.DropHighlightNode) ? DragDropEffects.Move : DragDropEffects.None;
			};
			tree.NodeDragDrop += delegate(object sender, DragEventArgs e)
			{
				TreeNodeItem dragged = e.Data.GetData(typeof(TreeNodeItem)) as TreeNodeItem;
				TreeNodeItem target = tree.DropHighlightNode;
				if (CanMove(dragged, target))
				{
					dragged.OwnerCollection.Remove(dragged);
					target.Nodes.Add(dragged);
					target.Expand();
				}
			};

			Form form = new Form();
			form.Text = "GroupedTreeView example";
			form.ClientSize = new Size(320, 360);
			form.Controls.Add(tree);
			Application.Run(form);
		}

		/// <summary>
		/// A node can move onto any node but itself and its own descendants.
		/// </summary>
		private static bool CanMove(TreeNodeItem dragged, TreeNodeItem target)
		{
			if (dragged == null || target == null)
				return false;
			for (TreeNodeItem node = target; node != null; node = node.Parent)
				if (node == dragged)
					return false;
			return true;
		}
	}
}
