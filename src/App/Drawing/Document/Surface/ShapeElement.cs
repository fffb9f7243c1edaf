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
			// A rectangle clips as one, in device space, where the transform keeps it one:
			// libgdiplus turns a path clip into a bitmap, which it refuses past 262144 bytes (a
			// page zoomed in the preview), and intersects rectangles wrongly under a flip
			Matrix matrix = graphics.Transform;
			float[] elements = matrix.Elements;
			PointF[] points = clip == null ? null : clip.PathPoints;
			if (points != null && elements[1] == 0 && elements[2] == 0 && IsRectangle(points))
			{
				PointF[] corners = { points[0], points[2] };
				matrix.TransformPoints(corners);
				graphics.ResetTransform();
				graphics.SetClip(RectangleF.FromLTRB(System.Math.Min(corners[0].X, corners[1].X), System.Math.Min(corners[0].Y, corners[1].Y),
					System.Math.Max(corners[0].X, corners[1].X), System.Math.Max(corners[0].Y, corners[1].Y)), CombineMode.Intersect);
				graphics.Transform = matrix;
			}
			else if (clip != null)
				graphics.SetClip(clip, CombineMode.Intersect);
		}

		private static bool IsRectangle(PointF[] points)
		{
			if (points.Length < 4 || points.Length > 5)
				return false;
			// Each side is either the first point's x (or y) or the one across from it
			foreach (PointF point in points)
				if ((point.X != points[0].X && point.X != points[2].X) || (point.Y != points[0].Y && point.Y != points[2].Y))
					return false;
			return true;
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
