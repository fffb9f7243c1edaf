using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using App.Drawing.Document.Layout;
using Drawing.Document.Elements;
using Reader.Drawing;

namespace App.Drawing.Document.Surface
{
	/// <summary>
	/// A painted path: filled with the brush, stroked with the pen, then, when it clips, made
	/// part of the clip of what follows until its state is restored.
	/// </summary>
	internal class ShapeElement : RenderableElement
	{
		private GraphicsPath path;
		private AffineTransform transform;
		private Brush brush;
		private Pen pen;
		private GraphicsPath clip;

		public ShapeElement(GraphicsPath path, AffineTransform transform, Brush brush, Pen pen, GraphicsPath clip, IVisibilityRule rule)
		{
			this.path = path;
			this.transform = transform;
			this.brush = brush;
			this.pen = pen;
			this.clip = clip;
			Parent = rule;
			PrintFlag = ShowFlag = true;
		}

		public override void Draw(Graphics graphics, Stack stack, PageAttributes attributes, RenderOptions options)
		{
			graphics.Transform = AffineTransform.Multiply(transform, attributes);
			if (brush != null)
				graphics.FillPath(brush, path);
			if (pen != null)
				graphics.DrawPath(pen, path);
			if (clip != null)
				graphics.SetClip(clip, CombineMode.Intersect);
		}

		protected override void Dispose(bool disposing)
		{
			if (!IsDisposed && disposing)
			{
				path.Dispose();
				if (brush != null)
					brush.Dispose();
				if (pen != null)
					pen.Dispose();
				if (clip != null)
					clip.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
