using System;
using System.Windows.Forms;

namespace App.Ui.Controls
{
	/// <summary>
	/// Base class for EventArgs holdings Node's
	/// </summary>
	internal class NodeEventArgs : EventArgs
    {
		/// <summary>
		/// Set once in the constructor and read-only afterwards.
		/// </summary>
		private TreeNodeItem nodeItem;

        /// <summary>Initialize this Instance</summary>
        /// <param name="node">The Node</param>
        public NodeEventArgs(TreeNodeItem node)
        {
            nodeItem = node;
        }

        /// <summary>Gets the Node</summary>
		public TreeNodeItem Node
        {
            get { return nodeItem; }
        }
	}

	/// <summary>
	/// Cancellable event for Node Events
	/// </summary>
	internal class NodeCancelEventArgs : System.ComponentModel.CancelEventArgs
	{
		private TreeNodeItem nodeItem;

        /// <summary>Initialize this Instance</summary>
        /// <param name="node">The Node</param>
        public NodeCancelEventArgs(TreeNodeItem node)
            : base()
        {
            nodeItem = node;
        }

        /// <summary>Gets the Node</summary>
		public TreeNodeItem Node
		{
			get { return nodeItem; }
		}
	}

	/// <summary>
	/// Cancellable event for Node label events with the affected label delivered in <see cref="Label"/>
	/// </summary>
	internal class LabelEditEventArgs : NodeCancelEventArgs
	{
		/// <summary>
		/// Writable so handlers can replace the label text before it is applied.
		/// </summary>
		private string labelText;

        /// <summary>Initialize this Instance</summary>
        /// <param name="node">The Node</param>
        /// <param name="label">The label</param>
        public LabelEditEventArgs(TreeNodeItem node, string label)
            : base(node)
        {
            labelText = label;
        }

        /// <summary>Gets or sets The label</summary>
        public string Label
        {
            get { return labelText; }
            set { labelText = value; }
        }
	}

	/// <summary>
	/// Cancellable event for Node DragDrop events
	/// </summary>
	internal class NodeDragEventArgs : NodeCancelEventArgs
	{
		private object draggedObject;
		private DragDropEffects dropEffect;

		/// <summary>
		/// Initializes the DragEventArgs
		/// </summary>
		public NodeDragEventArgs(TreeNodeItem node, DragDropEffects effect) : base(node)
		{
			// The dragged object starts as the node itself; handlers can replace it through
			// Object.
			draggedObject = node;
			dropEffect = effect;
		}

		/// <summary>
		/// Gets or Sets the target effect of a drag and drop operation
		/// </summary>
		public DragDropEffects Effect
		{
			get { return (dropEffect); }
			set { dropEffect = value; }
		}

		/// <summary>
		/// Gets the currently dragged item
		/// </summary>
		public object Object
		{
			get { return draggedObject; }
			set { draggedObject = value; }
		}
	}
}
