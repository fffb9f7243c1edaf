using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using App.Core;
using Reader.Drawing;

namespace App.Drawing.Document.Surface
{
	/// <summary>
	/// A page of a DocumentFormatter: its layers keep what was drawn, so the page can be drawn
	/// onto the preview, a printer page or an image whenever it is asked for.
	/// </summary>
	internal class SurfacePage : LayeredPage
	{
		public SurfacePage(DocumentFormatter formatter, int index, BoundingBox bounds) : base(formatter, index, bounds)
		{
			Skin = this[new PageOptions()];
		}

		protected override DrawingContext CreateStreamWriter(PageOptions layer)
		{
			return new GraphicsContext(this, layer);
		}

		/// <summary>
		/// Each layer of a placed form is drawn, through the placement, into the page layer that
		/// matches it combined with the key. The skin state is saved around, so the placement
		/// does not change it.
		/// </summary>
		public override void RenderOverlays(DocumentObject target, BoundingBox rect, PageOptions key)
		{
			Skin.Save();
			base.RenderOverlays(target, rect, key);
			SurfaceForm form = target as SurfaceForm;
			if (form != null)
			{
				AffineTransform placement = Skin.CurrentTransform.Clone();
				foreach (GraphicsContext layer in form.Layers)
					((GraphicsContext)this[GetIndex(layer, key)]).DrawForm(layer, placement);
			}
			Skin.Restore();
		}

		/// <summary>
		/// Draws the layers in key order. The transform maps the page's coordinates, whose y
		/// grows upwards, onto the device: callers map Bounds onto the target box with its top
		/// and bottom swapped for a device whose y grows downwards.
		/// </summary>
		public void Draw(Graphics graphics, AffineTransform transform, RenderOptions options)
		{
			foreach (GraphicsContext layer in Layers.Values)
			{
				GraphicsState saved = graphics.Save();
				layer.Draw(graphics, transform, options);
				graphics.Restore(saved);
			}
		}

		/// <summary>
		/// The page as a white 24-bit image at the resolution, which the image records. Bounds are
		/// in points, 72 per inch.
		/// </summary>
		public Bitmap RenderBitmap(float dpi)
		{
			Bitmap bitmap = new Bitmap((int)(Bounds.Width * dpi / 72), (int)(Bounds.Height * dpi / 72), PixelFormat.Format24bppRgb);
			bitmap.SetResolution(dpi, dpi);
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				graphics.FillRectangle(Brushes.White, 0, 0, bitmap.Width, bitmap.Height);
				graphics.SmoothingMode = SmoothingMode.HighQuality;
				graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
				Draw(graphics, AffineTransform.BetweenRects(Bounds, new BoundingBox(0, bitmap.Height, bitmap.Width, 0)), new RenderOptions());
			}
			return bitmap;
		}
	}
}
