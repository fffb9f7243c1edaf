using App.Core;
using Reader.Drawing;

namespace App.Drawing.Document.Loaders
{
	/// <summary>
	/// The page source for a plain conversion: each BeginPage appends a page of the given size
	/// (or of the default size) to the document and makes it current.
	/// </summary>
	internal class PageFactory : PageBase
	{
		private DocumentModel document;
		private BoundingBox defaultBounds;

		public PageFactory(DocumentModel document, BoundingBox defaultBounds)
		{
			this.document = document;
			this.defaultBounds = defaultBounds;
		}

		/// <summary>
		/// Returns the new page, which ResumePage and FinishPage take back.
		/// </summary>
		public override object BeginPage(BoundingBox pageBounds)
		{
			bounds = pageBounds != null ? pageBounds : defaultBounds;
			page = document.Elements.Add(bounds);
			if (page.ActiveStyle == null)
				page.SetActiveStyle(page[new PageOptions()]);
			transform = new AffineTransform();
			style = page.ActiveStyle.Key;
			output = page.RootState;
			return page;
		}

		public override void ResumePage(object state)
		{
			page = (DocumentObject)state;
			bounds = page.Bounds;
			style = page.ActiveStyle.Key;
			output = page.RootState;
		}

		public override void FinishPage(object state)
		{
			page = null;
			output = null;
		}
	}
}
