using System.Collections;
using App.Core;

namespace App.Drawing.Document
{
	/// <summary>
	/// A link area made while a page is drawn, kept with the view it was drawn in.
	/// </summary>
	internal class HyperlinkTarget : PageObject
	{
		private IDocumentView view;

		public HyperlinkTarget(IDocumentView view, BoundsTransform area, int level) : base(area, level)
		{
			this.view = view;
		}

		public IDocumentView View
		{
			get { return view; }
		}

		public IDictionary Attributes
		{
			get { return properties; }
		}
	}
}
