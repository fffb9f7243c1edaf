using System.Drawing;

namespace App.Ui.Controls
{
	/// <summary>
	/// Where a node or a node collection was laid out; the size is measured again after Invalidate.
	/// </summary>
	internal class NodeLayout
	{
		private Size size;

		public bool NeedsMeasure { get; private set; }
		public Rectangle Bounds { get; set; }

		/// <summary>
		/// The bounds of the node with its shown subtree.
		/// </summary>
		public Rectangle ClipBounds { get; set; }

		public NodeLayout()
		{
			NeedsMeasure = true;
		}

		public Size Size
		{
			get { return size; }
			set { size = value; NeedsMeasure = false; }
		}

		public Rectangle VisibleBounds
		{
			get { return ClipBounds; }
			set { ClipBounds = value; }
		}

		public void Invalidate()
		{
			NeedsMeasure = true;
		}
	}
}
