/*
 * Child nodes of either the tree's root or one node, depending on which constructor is used.
 * TreeView is always resolved through the parent node when there is one, so a child collection
 * follows its node into whatever tree holds it. Inserting or removing a node sets or clears that
 * node's OwnerCollection and marks the tree's layout invalid. The visible-index helpers skip
 * hidden nodes, and IndexAt searches by vertical position using the laid-out ClipBounds.
 */
using System.Collections;

namespace App.Ui.Controls
{
	/// <summary>
	/// The child nodes of a tree or of a node. Adding or removing a node lays the tree out again.
	/// </summary>
	internal class NodeCollection : App.Ui.Rendering.ItemCollectionBase
	{
		private GroupedTreeView treeView;
		private TreeNodeItem parentNode;
		private NodeLayout layout = new NodeLayout();

		public NodeCollection(GroupedTreeView owner)
		{
			treeView = owner;
		}

		public NodeCollection(TreeNodeItem parent)
		{
			parentNode = parent;
		}

		public GroupedTreeView TreeView
		{
			get { return parentNode != null ? parentNode.TreeView : treeView; }
		}

		public TreeNodeItem ParentNode
		{
			get { return parentNode; }
		}

		public ITabPainter Controller
		{
			// Null while the collection belongs to no tree.
			get { return TreeView != null ? TreeView.GroupController : null; }
		}

		public NodeLayout Layout
		{
			get { return layout; }
		}

		public TreeNodeItem this[int index]
		{
			get { return (TreeNodeItem)List[index]; }
		}

		public TreeNodeItem Add(TreeNodeItem node)
		{
			List.Add(node);
			return node;
		}

		public TreeNodeItem Add(string text)
		{
			return Add(new TreeNodeItem(text));
		}

		public void Insert(int index, TreeNodeItem node)
		{
			List.Insert(index, node);
		}

		public void Remove(TreeNodeItem node)
		{
			List.Remove(node);
		}

		public bool Contains(TreeNodeItem node)
		{
			return List.Contains(node);
		}

		public int IndexOf(TreeNodeItem node)
		{
			return List.IndexOf(node);
		}

		public int NodeCount
		{
			get { return Count; }
		}

		public int VisibleCount
		{
			get
			{
				int count = 0;
				// This counts on every call; nothing is cached.
				foreach (TreeNodeItem node in List)
					if (node.Visible)
						count++;
				return count;
			}
		}

		/// <summary>
		/// Index of the first visible node, -1 when none is visible.
		/// </summary>
		public int FirstVisibleIndex
		{
			get
			{
				for (int i = 0; i < Count; i++)
					if (this[i].Visible)
						return i;
				return -1;
			}
		}

		public int LastVisibleIndex
		{
			get
			{
				for (int i = Count - 1; i >= 0; i--)
					if (this[i].Visible)
						return i;
				return -1;
			}
		}

		public TreeNodeItem GetFirstNode()
		{
			int index = FirstVisibleIndex;
			return index < 0 ? null : this[index];
		}

		public TreeNodeItem GetLastNode()
		{
			int index = LastVisibleIndex;
			return index < 0 ? null : this[index];
		}

		/// <summary>
		/// Index of the first node whose subtree reaches down to y (absolute), Count when none does.
		/// </summary>
		public int IndexAt(int y)
		{
			// This expects nodes in top-to-bottom layout order. For example, with ClipBounds
			// bottoms 20, 45 and 70, y = 30 gives index 1 and y = 90 gives 3, which is Count.
			for (int i = 0; i < Count; i++)
				if (this[i].Layout.ClipBounds.Bottom >= y)
					return i;
			return Count;
		}

		public int IndexFromY(int y)
		{
			return IndexAt(y);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			((TreeNodeItem)value).OwnerCollection = this;
			base.OnInsertComplete(index, value);
			Changed();
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			((TreeNodeItem)value).OwnerCollection = null;
			base.OnRemoveComplete(index, value);
			Changed();
		}

		protected override void OnClearComplete()
		{
			base.OnClearComplete();
			Changed();
		}

		private void Changed()
		{
			// A collection not yet in any tree skips the relayout; it is laid out once the tree
			// redoes its layout.
			if (TreeView != null)
				TreeView.InvalidateLayout();
		}
	}
}
