using System.Collections;
using App.Core;

namespace App.Drawing.Document
{
	/// <summary>
	/// A page of the output document: a document object with a page number, whose layers the
	/// output format writes in key order.
	/// </summary>
	internal class LayeredPage : DocumentObject
	{
		protected int index;
		private string pageComments;

		public LayeredPage(DocumentModel renderer, int index, BoundingBox bounds) : base(renderer, bounds)
		{
			this.index = index;
		}

		public override int Index
		{
			get { return index; }
		}

		public BoundingBox MediaBox
		{
			get { return bounds; }
		}

		/// <summary>
		/// The context drawn on when no layer is asked for.
		/// </summary>
		public DrawingContext Skin
		{
			get { return activeStyle; }
			set { activeStyle = value; }
		}

		public new SortedList Layers
		{
			get { return layers; }
		}

		/// <summary>
		/// Text of a note shown on the page, or null.
		/// </summary>
		public string PageComments
		{
			get { return pageComments; }
			set { pageComments = value; }
		}

		protected override DrawingContext CreateStyle(PageOptions key)
		{
			return CreateStreamWriter(key);
		}

		/// <summary>
		/// Makes the context for one layer of this page.
		/// </summary>
		protected virtual DrawingContext CreateStreamWriter(PageOptions layer)
		{
			return null;
		}

		public override void AddPosition(DocumentObject target, BoundingBox rect, PageOptions key)
		{
			RenderOverlays(target, rect, key);
		}

		/// <summary>
		/// Places target into rect on this page; the formats add the drawing of the placed object.
		/// </summary>
		public virtual void RenderOverlays(DocumentObject target, BoundingBox rect, PageOptions key)
		{
			base.AddPosition(target, rect, key);
		}

		/// <summary>
		/// The links drawn on this page, in the page's coordinates.
		/// </summary>
		public ArrayList CollectPageObjects()
		{
			ArrayList result = new ArrayList(rootState.Pages);
			foreach (DrawnPath placement in states)
				result.AddRange(placement.Pages);
			return result;
		}
	}
}
