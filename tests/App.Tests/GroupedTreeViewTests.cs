/*
 * Drives a GroupedTreeView inside a shown 200 by 200 form that holds two collapsed groups: A with
 * a1 and a2, and B with b1. The tests check arrow-key navigation, presses on the expand glyph and
 * on labels, range and toggle selection, focus after a collapse, drag and drop, and the Alternate
 * look. The Tree subclass calls the control's protected handlers directly instead of going through
 * window messages. xUnit builds a new instance for each test, so every test starts from fresh
 * nodes, and Dispose closes that test's form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using App.Ui.Controls;
using Xunit;

namespace App.Tests
{
	public class GroupedTreeViewTests : IDisposable
	{
		/// <summary>
		/// Opens the tree's keyboard, mouse and drag handlers to the tests.
		/// </summary>
		private class Tree : GroupedTreeView
		{
			public void Key(Keys key) { OnKeyDown(new KeyEventArgs(key)); }
			/// <summary>
			/// One left press and release at the same point, together making a single click.
			/// </summary>
			public void Press(Point p) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0)); OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0)); }
			public void Drop(object data, Point p)
			{
				// DragEventArgs takes screen coordinates, so the client point is converted first.
				Point screen = PointToScreen(p);
				DragEventArgs e = new DragEventArgs(new DataObject(data), 0, screen.X, screen.Y, DragDropEffects.All, DragDropEffects.None);
				// DragOver runs before DragDrop, as in a real drag. The drop handler in the drag
				// test reads DropHighlightNode.
				OnDragOver(e);
				OnDragDrop(e);
			}
		}

		private readonly Form form = new Form();
		private readonly Tree tree = new Tree();
		private readonly TreeNodeItem a, a1, a2, b, b1;

		public GroupedTreeViewTests()
		{
			a = tree.Nodes.Add("Group A");
			a1 = a.Nodes.Add("a1");
			a2 = a.Nodes.Add("a2");
			b = tree.Nodes.Add("Group B");
			b1 = b.Nodes.Add("b1");
			tree.Dock = DockStyle.Fill;
			form.ClientSize = new Size(200, 200);
			form.Controls.Add(tree);
			// The form is shown and refreshed so the nodes are laid out before the tests read
			// their bounds.
			form.Show();
			tree.Refresh();
		}

		public void Dispose()
		{
			form.Dispose();
		}

		/// <summary>
		/// The control point at the middle of a node's row.
		/// </summary>
		private Point At(TreeNodeItem node)
		{
			// Expanding or collapsing moves rows, so layout is refreshed before a node's bounds
			// are read.
			tree.Refresh();
			Rectangle bounds = node.Layout.Bounds;
			return tree.ToContentPoint(new Point(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2));
		}

		[Fact]
		public void ArrowKeysMoveSelectionAndExpandAndCollapse()
		{
			tree.SelectedNode = a;
			// A is collapsed, so Down skips a1 and a2 and goes straight to B.
			tree.Key(Keys.Down);
			Assert.Same(b, tree.SelectedNode);
			tree.Key(Keys.Right);
			Assert.True(b.IsExpanded);
			tree.Key(Keys.Down);
			Assert.Same(b1, tree.SelectedNode);
			// Left on a child moves to its parent, and a second Left then collapses that parent.
			tree.Key(Keys.Left);
			Assert.Same(b, tree.SelectedNode);
			tree.Key(Keys.Left);
			Assert.False(b.IsExpanded);
			tree.Key(Keys.Up);
			Assert.Same(a, tree.SelectedNode);
			Assert.Equal(1, tree.SelectedNodeCount);
		}

		[Fact]
		public void PressOnPlusMinusBoxTogglesAndPressOnLabelSelects()
		{
			Rectangle box = ((TreeNodePainter)tree.GroupController).GetGlyphBounds(tree, tree.Nodes, a);
			Point boxCentre = tree.ToContentPoint(new Point(box.Left + box.Width / 2, box.Top + box.Height / 2));
			// Pressing the glyph only expands A and leaves nothing selected.
			tree.Press(boxCentre);
			Assert.True(a.IsExpanded);
			Assert.Equal(0, tree.SelectedNodeCount);

			tree.Press(At(a2));
			Assert.Same(a2, tree.SelectedNode);
			// 150 points right of a2's centre is past its row content, so in the default look no
			// node is hit there.
			Assert.Null(tree.GetNodeAt(new Point(At(a2).X + 150, At(a2).Y)));

			tree.Press(boxCentre);
			Assert.False(a.IsExpanded);
		}

		[Fact]
		public void ShiftSelectsTheRangeInTreeOrderAndControlTogglesOneNode()
		{
			a.Expand();
			b.Expand();
			tree.SelectNode(b1, false, false);
			// Shift extends from b1 to a1 in tree order: a1, a2, B and b1 are selected, while A
			// lies outside the range.
			tree.SelectNode(a1, true, false);
			Assert.Equal(4, tree.SelectedNodeCount);
			Assert.True(!a.IsSelected && b.IsSelected);

			// Control toggles a2 alone, taking the count from 4 to 3.
			tree.SelectNode(a2, false, true);
			Assert.False(a2.IsSelected);
			Assert.Equal(3, tree.SelectedNodeCount);

			tree.SelectionMode = NodeSelectionMode.Single;
			tree.SelectNode(b1, true, true);
			Assert.Equal(1, tree.SelectedNodeCount);
		}

		[Fact]
		public void CollapsingTheFocusedNodesParentMovesFocusToIt()
		{
			a.Expand();
			tree.SelectedNode = a2;
			// Collapsing A hides the focused a2, so focus moves to A and a2 loses its selection.
			a.Collapse();
			Assert.Same(a, tree.FocusedNode);
			Assert.False(a2.IsSelected);
		}

		[Fact]
		public void DroppedNodeMovesUnderTheNodeBelowThePointer()
		{
			b.Expand();
			tree.AllowDrop = true;
			TreeNodeItem target = null;
			tree.NodeDragOver += delegate(object sender, DragEventArgs e) { e.Effect = DragDropEffects.Move; };
			tree.NodeDragDrop += delegate(object sender, DragEventArgs e)
			{
				target = tree.DropHighlightNode;
				TreeNodeItem node = (TreeNodeItem)e.Data.GetData(typeof(TreeNodeItem));
				node.OwnerCollection.Remove(node);
				target.Nodes.Add(node);
			};
			tree.Drop(b1, At(a));
			Assert.Same(a, target);
			Assert.Same(a, b1.Parent);
			Assert.Empty(b.Nodes);
		}

		[Fact]
		public void GroupedLookHitsAGroupAcrossItsRowAndClickTogglesIt()
		{
			// In the Alternate look, a press near the right edge still hits B's row, and it both
			// selects and toggles the group.
			tree.ViewControllers = ViewControllerKind.Alternate;
			Point row = At(b);
			tree.Press(new Point(tree.ClientSize.Width - 10, row.Y));
			Assert.True(b.IsExpanded);
			Assert.Same(b, tree.SelectedNode);
			tree.Press(new Point(tree.ClientSize.Width - 10, At(b).Y));
			Assert.False(b.IsExpanded);
		}
	}
}
