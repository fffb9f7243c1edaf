/*
 * A page of the alternate document, created by AltDocument.AddPath with its position in the page
 * list as its index. As in AltGroup, its styles are AltGraphicsBuilders over the shared
 * ResourceSet. RenderOverlays records a placement of another object in both that object's
 * Positions and this page's states. When that object is an AltGroup, each of its layers is also
 * drawn as a shape into the layer of this page whose index matches for the given options.
 */
using System;
using System.Collections;
using App.Core;
using App.Drawing.Document;
using App.Drawing.Document.Layout;
using Reader.Drawing;
using Core.Drawing.Document.Alt.Resources;

namespace Core.Drawing.Document.Alt
{
	/// <summary>
	/// Summary description for AltPage.
	/// </summary>
	internal class AltPage : LayeredPage, IDocumentView
	{
		public AltPage (AltDocument owner, int index, BoundingBox size, ResourceSet resources) : base (owner, index, size)
		{
			this.resources = resources;
			SetActiveStyle (this[new PageOptions ()]);
		}

		protected override DrawingContext CreateStyle (PageOptions options)
		{
			return new AltGraphicsBuilder (this, options, resources);
		}

		public override void RenderOverlays (DocumentObject source, BoundingBox target, PageOptions options)
		{
			AffineTransform transform = ActiveStyle.State.Transform.Clone ();
			transform.Multiply (AffineTransform.BetweenRects (source.Bounds, target));

			DrawnPath placement = new DrawnPath (this, transform, ActiveStyle.Key, stateStack.Clone () as Stack);
			source.Positions.Add (placement);
			states.Add (placement);

			AltGroup group = source as AltGroup;
			// Sources that are not groups get only the placement record; nothing is drawn for them
			// here.
			if (group == null)
				return;

			foreach (AltGraphicsBuilder builder in group.Layers)
			{
				// The target layer is picked by the source builder's index under the given
				// options, so each source layer lands in its counterpart on this page.
				AltGraphicsBuilder copy = (AltGraphicsBuilder) this[DocumentObject.GetIndex (builder, options)];
				copy.Begin ();
				copy.DrawShape (builder, target);
				copy.End ();
			}
		}

		#region Properties

		/// <summary>
		/// Null when the owning document is not an IDocumentItem.
		/// </summary>
		public IDocumentItem Content
		{
			get {return Document as IDocumentItem;}
		}

		public DocumentObject Viewport
		{
			get {return viewport;}
		}

		public BoundingBox Origin
		{
			get {return Bounds;}
		}

		public PageAttributes Scale
		{
			get {return scale;}
		}

		public PageOptions Margins
		{
			get {return margins;}
		}

		public IVisibilityRule Visibility
		{
			get {return visibility;}
		}

		public IList Pages
		{
			get {return pages;}
		}

		public int Index
		{
			get {return index;}
		}

		#endregion Properties

		/// <summary>
		/// Returns true for every argument.
		/// </summary>
		public bool Apply (bool value)
		{
			return true;
		}

		#region Fields

		private ResourceSet resources;
		internal string PageName;
		private DocumentObject viewport;
		private PageAttributes scale;
		private PageOptions margins;
		private IVisibilityRule visibility;
		private IList pages;

		#endregion Fields
	}
}
