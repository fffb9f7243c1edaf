using System;
using App.Core;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using Reader.Drawing;

namespace App.Rendering
{
	/// <summary>
	/// A form of the output document holding one element's content (a symbol, marker, mask or
	/// pattern tile), or the whole drawing when the element is the root, in the box given. The
	/// content is painted when Page is first asked for, in ContentTransform (the transform
	/// given, unless set since).
	/// </summary>
	internal class SvgTile : PageBase
	{
		private SvgRootElement root;
		private SvgNode node;
		private DocumentModel document;
		private AffineTransform contentTransform;
		private Uri baseUri;
		private bool painted;

		public SvgTile(SvgRootElement root, SvgNode node, DocumentModel document, BoundingBox bounds, AffineTransform transform, Uri baseUri)
		{
			this.root = root;
			this.node = node;
			this.document = document;
			this.bounds = bounds;
			this.baseUri = baseUri;
			contentTransform = transform;
		}

		public AffineTransform ContentTransform
		{
			get { return contentTransform; }
			set { contentTransform = value; }
		}

		/// <summary>
		/// The form, painted.
		/// </summary>
		public new DocumentObject Page
		{
			get
			{
				if (!painted)
				{
					painted = true;
					SvgPainter painter = new SvgPainter(root, document.Recorder, document.Resources);
					painter.BaseURI = baseUri;
					if (node == root)
						painter.Paint(this, bounds);
					else
						painter.Paint(this, node, bounds);
				}
				return page;
			}
		}

		/// <summary>
		/// Makes the form (once) and sets the content transform on it.
		/// </summary>
		public override object BeginPage(BoundingBox pageBounds)
		{
			if (page == null)
			{
				page = document.CreatePage(pageBounds);
				transform = new AffineTransform();
				style = page.ActiveStyle.Key;
				output = page.RootState;
			}
			if (contentTransform != null && node != root)
				page.ActiveStyle.Concat(contentTransform);
			return page;
		}

		public override void ResumePage(object state)
		{
		}

		/// <summary>
		/// The form stays, for Page to give.
		/// </summary>
		public override void FinishPage(object state)
		{
		}
	}
}
