using System.Collections;
using App.Core;

namespace App.Drawing.Document.Xps
{
	/// <summary>
	/// A drawing placed by reference, such as a template or a pattern tile: its layers are Form2
	/// canvases with their own resource dictionary, shown on a page through a VisualBrush.
	/// </summary>
	internal class GroupElement : DocumentObject
	{
		private ResourceFactory resources;

		public GroupElement(XpsRenderer renderer, BoundingBox bounds) : base(renderer, bounds)
		{
			resources = new ResourceFactory(renderer.ResourceStore);
			SetActiveStyle(this[new PageOptions()]);
		}

		protected override DrawingContext CreateStyle(PageOptions key)
		{
			return new Form2(this, key);
		}

		public new XpsRenderer Document
		{
			get { return (XpsRenderer)document; }
		}

		public ResourceFactory Resources
		{
			get { return resources; }
		}

		public BoundingBox Rectangle
		{
			get { return bounds; }
		}

		/// <summary>
		/// The canvas drawn on when no layer is asked for.
		/// </summary>
		public DrawingContext File
		{
			get { return activeStyle; }
		}

		/// <summary>
		/// The canvases in key order.
		/// </summary>
		public ICollection Children
		{
			get { return layers.Values; }
		}

		public ICollection Pages
		{
			get { return layers.Values; }
		}
	}
}
