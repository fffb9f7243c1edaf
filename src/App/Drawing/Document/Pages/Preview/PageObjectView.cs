using App.Core;
using Reader.Drawing;

namespace App.Drawing.Document.Pages.Preview
{
	/// <summary>
	/// A link of a previewed page under the mouse: the hand is shown over its area, and a click
	/// (pressed and released inside it) opens its target through the render context.
	/// </summary>
	internal class PageObjectView : IMouseHandler
	{
		private PageObject link;
		private IRenderContext context;
		private BoundingBox area;
		private bool isOver;
		private bool isPressed;

		private PageObjectView(PageObject link, IRenderContext context, BoundingBox area)
		{
			this.link = link;
			this.context = context;
			this.area = area;
		}

		/// <summary>
		/// The view of a link, whose area transform maps into the view's coordinates; null for
		/// an object that is no link, or without a context (as for thumbnails).
		/// </summary>
		public static PageObjectView Create(PageObject pageObject, IRenderContext context, AffineTransform transform)
		{
			if (context == null || (pageObject.Properties["URI"] == null && pageObject.Properties["ID"] == null))
				return null;
			return new PageObjectView(pageObject, context, transform.Transform(pageObject.Position).Bounds);
		}

		public void MouseMove(DoublePoint point)
		{
			bool over = area.Contains(point.X, point.Y);
			if (over != isOver)
			{
				isOver = over;
				context.Cursor = over ? Cursors.Hand : Cursors.Default;
			}
		}

		public void MouseDown(DoublePoint point)
		{
			isPressed = area.Contains(point.X, point.Y);
		}

		public void MouseUp(DoublePoint point)
		{
			if (isPressed && area.Contains(point.X, point.Y))
				context.Open(link);
			isPressed = false;
		}
	}
}
