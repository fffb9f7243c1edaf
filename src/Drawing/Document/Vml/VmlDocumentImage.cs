/*
 * Renders a parsed VML group as a one-page image. The constructor adds that page, and
 * ReadPageGeometry binds the root group, measures its bounds, and draws it into a page created at
 * those bounds.
 */
using System;

using App.Core;
using Core.Model;
using Core.Model.Conditions;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using App.Drawing.Document.Layout;

namespace Drawing.Document.Vml
{
	internal class VmlDocumentImage : Image
	{
		private AttributeParser parser;
		public VmlDocumentImage(AttributeParser parser, DocumentModel document, XmlSource source):base(document, source)
		{
			this.parser = parser;
			Page p = new Page(this, 0);
			pages.Add(p);
		}
		protected override void ReadPageGeometry(out DocumentObject content, out BoundingBox bounds, out PageAttributes transform, out PageOptions options, out IVisibilityRule visibility, Page page)
		{
			transform = new PageAttributes();
			options = new PageOptions();
			visibility = null;
			bounds = new BoundingBox(0, 0, 0, 0);
			Core.Model.Status.ShapeGroup root = (Core.Model.Status.ShapeGroup)parser.Root;
			if(root == null)
			{
				throw new Exception("Vml group is empty.");
			}
			root.Bind();
			root.ApplyBounds(bounds);
			// A zero or negative size gets 100 units. Bounds of 0,0,0,0 become 100 wide, with Top
			// set to Bottom plus 100.
			if(bounds.Width <= 0)
			{
				bounds.Right = bounds.Left + 100;
			}
			if(bounds.Height <= 0)
			{
				bounds.Top = bounds.Bottom + 100;
			}
			content = Document.CreatePage(bounds);
			// PushState and PopState bracket the render. Bounds and resources are set on the root
			// before Render, and Reset runs after it.
			content.PushState(page);
			root.Bounds = bounds;
			root.Resources = Document.Resources;
			root.Render(content.ActiveStyle);
			root.Reset();
			content.PopState(page);
		}
	}
}
