using App.Core;
using App.Drawing.Document;
using App.Drawing.Document.Layout;
using Reader.Drawing;

namespace App.Rendering
{
	/// <summary>
	/// An SVG drawing as an image of another document: one page, a form with the drawing.
	/// </summary>
	internal class SvgImage : Image
	{
		private SvgRootElement root;
		private BoundingBox bounds;

		public SvgImage(DocumentModel document, XmlSource source, SvgRootElement root, BoundingBox bounds)
			: base(document, source)
		{
			this.root = root;
			this.bounds = bounds;
			pages.Add(new Image.Page(this, 0));
		}

		/// <summary>
		/// The form is drawn in the context's current transform.
		/// </summary>
		protected override bool PaintPage(Image.Page page, DocumentObject element, BoundingBox bounds, DrawingContext context, Recorder recorder)
		{
			element.DrawForm(page.Viewport, bounds, context.CurrentTransform);
			return true;
		}

		protected override void ReadPageGeometry(out DocumentObject element, out BoundingBox bounds, out PageAttributes scale, out PageOptions margins, out IVisibilityRule visibility, Image.Page page)
		{
			element = new SvgTile(root, root, Document, this.bounds, new AffineTransform(), Owner.BaseUri).Page;
			bounds = this.bounds;
			scale = new PageAttributes();
			margins = new PageOptions();
			visibility = null;
		}
	}
}
