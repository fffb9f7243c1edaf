using System.Collections;

namespace App.Ui.Controls
{
	/// <summary>
	/// A read-only view of the selected nodes of a tree.
	/// </summary>
	internal class NodeIndex : IEnumerable
	{
		private Hashtable selectedNodes;

		public NodeIndex(Hashtable selectedNodes)
		{
			this.selectedNodes = selectedNodes;
		}

		public int Count
		{
			get { return selectedNodes.Count; }
		}

		public bool Contains(TreeNodeItem node)
		{
			return selectedNodes.ContainsKey(node);
		}

		public IEnumerator GetEnumerator()
		{
			return selectedNodes.Keys.GetEnumerator();
		}
	}
}
