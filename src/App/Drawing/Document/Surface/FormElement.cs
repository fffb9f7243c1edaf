using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using App.Drawing.Document.Layout;
using Drawing.Document.Elements;
using Reader.Drawing;

namespace App.Drawing.Document.Surface
{
	/// <summary>
	/// A layer of a form placed on a page: the form's drawing, mapped by the placement before
	/// the page's own transform. The form stays owned by the document.
	/// </summary>
	internal class FormElement : RenderableElement
	{
		private GraphicsContext form;
		private AffineTransform placement;

		public FormElement(GraphicsContext form, AffineTransform placement, IVisibilityRule rule)
		{
			this.form = form;
			this.placement = placement;
			Parent = rule;
			PrintFlag = ShowFlag = true;
		}

		public override void Draw(Graphics graphics, Stack stack, PageAttributes attributes, RenderOptions options)
		{
			GraphicsState saved = graphics.Save();
			form.Draw(graphics, AffineTransform.Multiply(placement, attributes), options);
			graphics.Restore(saved);
		}
	}
}
