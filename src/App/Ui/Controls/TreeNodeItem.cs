using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Ui.Controls
{
	/// <summary>
	/// A node of a GroupedTreeView: its text, images, check state, children and layout.
	/// </summary>
	internal class TreeNodeItem
	{
		private string text;
		private bool expanded;
		private bool visible = true;
		private CheckState checkState = CheckState.Unchecked;
		private NodeCollection nodes;
		private NodeLayout layout = new NodeLayout();

		public TreeNodeItem() : this(string.Empty)
		{
		}

		public TreeNodeItem(string text)
		{
			this.text = text;
			nodes = new NodeCollection(this);
			ImageIndex = -1;
			SelectedImageIndex = -1;
			Selectable = true;
			TickMark = TickMark.None;
			CheckBoxStyle = CheckBoxKind.Inherit;
		}

		public string Text
		{
			get { return text; }
			set { text = value; Changed(); }
		}

		public string TooltipText { get; set; }
		public Font Font { get; set; }
		private Color backColor = Color.Empty;
		private Color foreColor = Color.Empty;

		/// <summary>
		/// The node's own back colour, else the tree's.
		/// </summary>
		public Color BackColor
		{
			get { return backColor != Color.Empty || TreeView == null ? backColor : TreeView.BackColor; }
			set { backColor = value; Changed(); }
		}

		/// <summary>
		/// The node's own text colour, else the tree's NodeForeColor.
		/// </summary>
		public Color ForeColor
		{
			get { return foreColor != Color.Empty || TreeView == null ? foreColor : TreeView.NodeForeColor; }
			set { foreColor = value; Changed(); }
		}
		public Icon Icon { get; set; }
		public Icon SelectedIcon { get; set; }
		public Image Image { get; set; }
		public Image SelectedImage { get; set; }
		public int ImageIndex { get; set; }
		public int SelectedImageIndex { get; set; }
		public CheckBoxKind CheckBoxStyle { get; set; }
		public TickMark TickMark { get; set; }
		private bool selectable;

		/// <summary>
		/// Whether the node can be selected; a node made unselectable leaves the selection.
		/// </summary>
		public bool Selectable
		{
			get { return selectable; }
			set
			{
				selectable = value;
				if (TreeView != null)
					Controller.OnNodeSelectableChanged(TreeView, this);
			}
		}
		public bool IsFiltered { get; set; }
		public object Tag { get; set; }

		/// <summary>
		/// The node's own font, or null when it uses the tree's.
		/// </summary>
		public Font GetFont()
		{
			return Font;
		}

		/// <summary>
		/// The font the node is drawn with.
		/// </summary>
		public Font NodeFont
		{
			get { return Font != null ? Font : (TreeView != null ? TreeView.Font : Control.DefaultFont); }
		}

		public int GetFontHeight()
		{
			return NodeFont.Height;
		}

		public CheckState CheckState
		{
			get { return checkState; }
			set
			{
				if (checkState != value)
				{
					checkState = value;
					if (TreeView != null && value == CheckState.Checked)
						Controller.UncheckSiblings(TreeView, this);
					Changed();
				}
			}
		}

		public bool IsExpanded
		{
			get { return expanded; }
		}

		public bool Expanded
		{
			get { return expanded; }
		}

		public bool GlyphExpanded
		{
			get { return expanded; }
		}

		public void Expand()
		{
			if (!expanded)
			{
				expanded = true;
				if (TreeView != null)
					Controller.OnNodeCollapsed(TreeView, this);
			}
		}

		public void Collapse()
		{
			if (expanded)
			{
				expanded = false;
				if (TreeView != null)
					Controller.OnNodeCollapsed(TreeView, this);
			}
		}

		/// <summary>
		/// Opens the label editor on the node at once.
		/// </summary>
		public void BeginEdit()
		{
			if (TreeView != null)
				Controller.ResizeLabelEditor(TreeView, this);
		}

		public bool Visible
		{
			get { return visible; }
			set
			{
				if (visible != value)
				{
					visible = value;
					if (TreeView != null && !value)
						Controller.OnNodeHidden(TreeView, this);
					Changed();
				}
			}
		}

		public bool IsSelected
		{
			get { return TreeView != null && TreeView.IsNodeSelected(this); }
		}

		public NodeCollection Nodes
		{
			get { return nodes; }
		}

		public NodeCollection OwnerCollection { get; internal set; }

		public TreeNodeItem Parent
		{
			get { return OwnerCollection != null ? OwnerCollection.ParentNode : null; }
		}

		public GroupedTreeView TreeView
		{
			get { return OwnerCollection != null ? OwnerCollection.TreeView : null; }
		}

		/// <summary>
		/// The position in the owning collection, -1 when the node is in none.
		/// </summary>
		public int Index
		{
			get { return OwnerCollection != null ? OwnerCollection.IndexOf(this) : -1; }
		}

		public ITabBehavior Controller
		{
			get { return TreeView != null ? TreeView.NodeController : null; }
		}

		public ITabBehavior ExpandHandler
		{
			get { return Controller; }
		}

		public NodeLayout Layout
		{
			get { return layout; }
		}

		public NodeLayout LayoutInfo
		{
			get { return layout; }
		}

		/// <summary>
		/// The next node shown below this one: its first visible child when expanded, else the
		/// next visible sibling of it or of the nearest ancestor that has one.
		/// </summary>
		public TreeNodeItem NextVisibleNode
		{
			get
			{
				if (expanded && nodes.GetFirstNode() != null)
					return nodes.GetFirstNode();
				for (TreeNodeItem node = this; node != null; node = node.Parent)
				{
					NodeCollection owner = node.OwnerCollection;
					for (int i = node.Index + 1; owner != null && i < owner.Count; i++)
						if (owner[i].Visible)
							return owner[i];
				}
				return null;
			}
		}

		/// <summary>
		/// The node shown just above this one.
		/// </summary>
		public TreeNodeItem PrevVisibleNode
		{
			get
			{
				if (OwnerCollection == null)
					return null;
				for (int i = Index - 1; i >= 0; i--)
				{
					TreeNodeItem node = OwnerCollection[i];
					if (node.Visible)
					{
						while (node.IsExpanded && node.Nodes.GetLastNode() != null)
							node = node.Nodes.GetLastNode();
						return node;
					}
				}
				return Parent;
			}
		}

		private void Changed()
		{
			layout.Invalidate();
			if (TreeView != null)
				TreeView.InvalidateLayout();
		}
	}
}
