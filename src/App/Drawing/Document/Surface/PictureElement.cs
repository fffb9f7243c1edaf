using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using App.Core;
using App.Drawing.Document.Layout;
using Drawing.Document.Elements;
using Reader.Drawing;

namespace App.Drawing.Document.Surface
{
	/// <summary>
	/// An image stretched over a box of the page, its first row at the top of the box.
	/// </summary>
	internal class PictureElement : RenderableElement
	{
		private System.Drawing.Image image;
		private BoundingBox bounds;
		private AffineTransform transform;

		public PictureElement(System.Drawing.Image image, BoundingBox bounds, AffineTransform transform, IVisibilityRule rule)
		{
			this.image = image;
			this.bounds = bounds;
			this.transform = transform;
			Parent = rule;
			PrintFlag = ShowFlag = true;
		}

		/// <summary>
		/// The image's pixels are mapped onto the box, its first row at the top; the edges are
		/// not blended with the surroundings when the image is stretched.
		/// </summary>
		public override void Draw(Graphics graphics, Stack stack, PageAttributes attributes, RenderOptions options)
		{
			AffineTransform placement = new AffineTransform(bounds.Width / image.Width, 0, 0, -bounds.Height / image.Height, bounds.Left, bounds.Top);
			graphics.Transform = AffineTransform.Multiply(AffineTransform.Multiply(placement, transform), attributes);
			graphics.PixelOffsetMode = PixelOffsetMode.Half;
			using (ImageAttributes edges = new ImageAttributes())
			{
				edges.SetWrapMode(WrapMode.TileFlipXY);
				graphics.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, edges);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (!IsDisposed && disposing)
				image.Dispose();
			base.Dispose(disposing);
		}
	}
}
