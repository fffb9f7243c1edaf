using System;
using System.Collections;
using App.Drawing.Document;
using Reader.Drawing;

namespace Core.Model.Status
{
	/// <summary>
	/// The outline of a shape: v:path (v) or the shape's path attribute, or the path an arc,
	/// curve or oval builds. Render draws it in the shape's coordinate space, mapped by the
	/// shape's transform, and fills and strokes it as the shape's fill and stroke say.
	/// </summary>
	internal class PathStyle : ShapeStyle
	{
		/// <summary>
		/// Control point distance for a quarter ellipse drawn as a cubic curve.
		/// </summary>
		private const double Kappa = 0.5522847498;

		private VmlPath data;
		private DrawingContext context;
		private AffineTransform transform;
		private double x, y, startX, startY;
		private bool noFill, noStroke, open;

		public PathStyle(ElementDefinition name, StyleTarget parent, AttributeParser context) : base(name, parent, context)
		{
		}

		public PathStyle()
		{
		}

		public VmlPath Data
		{
			get { return data; }
			set { data = value; }
		}

		public bool HasData()
		{
			return data != null;
		}

		public override void Bind(PresetShape shape)
		{
			base.Bind(shape);
			VmlPath path = GetValue("v", "path") as VmlPath;
			if (path != null)
			{
				data = path;
			}
		}

		/// <summary>
		/// Each command with its arguments: a segment with a command starts one, the segments
		/// after it without one carry the rest of its arguments.
		/// </summary>
		public override void Render(DrawingContext context)
		{
			this.context = context;
			transform = Shape.Transform;
			x = y = startX = startY = 0;
			noFill = noStroke = open = false;
			PathCommand command = PathCommand.None;
			ArrayList args = new ArrayList();
			foreach (PathSegment segment in data.Segments)
			{
				if (segment.Command != PathCommand.None)
				{
					Run(command, args);
					command = segment.Command;
					args.Clear();
				}
				if (segment.Value != null)
				{
					args.Add(segment.Value.GetLength(LengthUnit.None, Shape));
				}
			}
			Run(command, args);
			Paint();
		}

		private void Point(double px, double py, out double tx, out double ty)
		{
			tx = px;
			ty = py;
			transform.Transform(ref tx, ref ty);
		}

		private void MoveTo(double px, double py)
		{
			double tx, ty;
			Point(px, py, out tx, out ty);
			context.MoveTo(tx, ty);
			open = true;
			x = startX = px;
			y = startY = py;
		}

		private void LineTo(double px, double py)
		{
			double tx, ty;
			Point(px, py, out tx, out ty);
			context.LineTo(tx, ty);
			open = true;
			x = px;
			y = py;
		}

		private void CurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			double a, b, c, d, e, f;
			Point(x1, y1, out a, out b);
			Point(x2, y2, out c, out d);
			Point(x3, y3, out e, out f);
			context.CurveTo(a, b, c, d, e, f);
			open = true;
			x = x3;
			y = y3;
		}

		/// <summary>
		/// A quarter ellipse from the current point to (px, py), leaving along x first or along
		/// y first.
		/// </summary>
		private void Quadrant(double px, double py, bool alongX)
		{
			double cornerX = alongX ? px : x;
			double cornerY = alongX ? y : py;
			CurveTo(x + Kappa * (cornerX - x), y + Kappa * (cornerY - y), px + Kappa * (cornerX - px), py + Kappa * (cornerY - py), px, py);
		}

		/// <summary>
		/// Part of the ellipse about (cx, cy) with radii rx, ry from angle a0 through the sweep
		/// (radians; positive turns clockwise, as y points down), in curves of at most a quarter.
		/// </summary>
		private void Arc(double cx, double cy, double rx, double ry, double a0, double sweep, bool line)
		{
			double px = cx + rx * Math.Cos(a0), py = cy + ry * Math.Sin(a0);
			if (line)
			{
				LineTo(px, py);
			}
			else
			{
				MoveTo(px, py);
			}
			int parts = Math.Max(1, (int)Math.Ceiling(Math.Abs(sweep) / (Math.PI / 2) - 1e-9));
			double step = sweep / parts;
			double k = 4d / 3d * Math.Tan(step / 4);
			for (int i = 0; i < parts; i++)
			{
				double a1 = a0 + step;
				CurveTo(cx + rx * (Math.Cos(a0) - k * Math.Sin(a0)), cy + ry * (Math.Sin(a0) + k * Math.Cos(a0)),
					cx + rx * (Math.Cos(a1) + k * Math.Sin(a1)), cy + ry * (Math.Sin(a1) - k * Math.Cos(a1)),
					cx + rx * Math.Cos(a1), cy + ry * Math.Sin(a1));
				a0 = a1;
			}
		}

		/// <summary>
		/// The angle of the ray from the centre towards (px, py) on the ellipse with radii rx, ry.
		/// </summary>
		private static double Angle(double cx, double cy, double rx, double ry, double px, double py)
		{
			return Math.Atan2((py - cy) / (ry == 0 ? 1 : ry), (px - cx) / (rx == 0 ? 1 : rx));
		}

		/// <summary>
		/// at, ar, wa and wr: the ellipse in the box (x1,y1)-(x2,y2) from its ray to the start
		/// point to its ray to the end point; at and ar turn counterclockwise, wa and wr
		/// clockwise; at and wa draw a line to the start, ar and wr move there.
		/// </summary>
		private void BoxArc(IList a, int i, bool clockwise, bool line)
		{
			double cx = ((double)a[i] + (double)a[i + 2]) / 2, cy = ((double)a[i + 1] + (double)a[i + 3]) / 2;
			double rx = Math.Abs((double)a[i + 2] - (double)a[i]) / 2, ry = Math.Abs((double)a[i + 3] - (double)a[i + 1]) / 2;
			double a0 = Angle(cx, cy, rx, ry, (double)a[i + 4], (double)a[i + 5]);
			double sweep = Angle(cx, cy, rx, ry, (double)a[i + 6], (double)a[i + 7]) - a0;
			if (clockwise && sweep <= 0)
			{
				sweep += 2 * Math.PI;
			}
			else if (!clockwise && sweep >= 0)
			{
				sweep -= 2 * Math.PI;
			}
			Arc(cx, cy, rx, ry, a0, sweep, line);
		}

		private void Run(PathCommand command, IList a)
		{
			int i;
			switch (command)
			{
				case PathCommand.MoveTo:
					if (a.Count >= 2)
					{
						MoveTo((double)a[0], (double)a[1]);
					}
					break;
				case PathCommand.Translate:
					if (a.Count >= 2)
					{
						MoveTo(x + (double)a[0], y + (double)a[1]);
					}
					break;
				case PathCommand.LineTo:
					for (i = 0; i + 1 < a.Count; i += 2)
					{
						LineTo((double)a[i], (double)a[i + 1]);
					}
					break;
				case PathCommand.RelativeLineTo:
					for (i = 0; i + 1 < a.Count; i += 2)
					{
						LineTo(x + (double)a[i], y + (double)a[i + 1]);
					}
					break;
				case PathCommand.CurveTo:
					for (i = 0; i + 5 < a.Count; i += 6)
					{
						CurveTo((double)a[i], (double)a[i + 1], (double)a[i + 2], (double)a[i + 3], (double)a[i + 4], (double)a[i + 5]);
					}
					break;
				case PathCommand.RelativeCurveTo:
					for (i = 0; i + 5 < a.Count; i += 6)
					{
						double ox = x, oy = y;
						CurveTo(ox + (double)a[i], oy + (double)a[i + 1], ox + (double)a[i + 2], oy + (double)a[i + 3], ox + (double)a[i + 4], oy + (double)a[i + 5]);
					}
					break;
				case PathCommand.QuadraticCurveX:
				case PathCommand.QuadraticCurveY:
					bool alongX = command == PathCommand.QuadraticCurveX;
					for (i = 0; i + 1 < a.Count; i += 2)
					{
						Quadrant((double)a[i], (double)a[i + 1], alongX);
						alongX = !alongX;
					}
					break;
				case PathCommand.QuadraticBezier:
					// Control points, the last one the end; between two controls the curve
					// passes their midpoint.
					int last = a.Count / 2 - 1;
					for (i = 0; i < last; i++)
					{
						double qx = (double)a[2 * i], qy = (double)a[2 * i + 1];
						double ex = i == last - 1 ? (double)a[2 * last] : (qx + (double)a[2 * i + 2]) / 2;
						double ey = i == last - 1 ? (double)a[2 * last + 1] : (qy + (double)a[2 * i + 3]) / 2;
						CurveTo(x + 2d / 3d * (qx - x), y + 2d / 3d * (qy - y), ex + 2d / 3d * (qx - ex), ey + 2d / 3d * (qy - ey), ex, ey);
					}
					break;
				case PathCommand.ArcTo:
				case PathCommand.ArcRelative:
				case PathCommand.WideArc:
				case PathCommand.WideArcRelative:
					for (i = 0; i + 7 < a.Count; i += 8)
					{
						BoxArc(a, i, command == PathCommand.WideArc || command == PathCommand.WideArcRelative, command == PathCommand.ArcTo || command == PathCommand.WideArc);
					}
					break;
				case PathCommand.ArcEllipse:
				case PathCommand.ArcLarge:
					// Centre, radii, start angle and sweep (degrees times 65536).
					for (i = 0; i + 5 < a.Count; i += 6)
					{
						Arc((double)a[i], (double)a[i + 1], (double)a[i + 2], (double)a[i + 3], (double)a[i + 4] / 65536d * Math.PI / 180d, (double)a[i + 5] / 65536d * Math.PI / 180d, command == PathCommand.ArcEllipse);
					}
					break;
				case PathCommand.Close:
					context.ClosePath();
					x = startX;
					y = startY;
					break;
				case PathCommand.End:
					Paint();
					break;
				case PathCommand.NoFill:
					noFill = true;
					break;
				case PathCommand.NoStroke:
					noStroke = true;
					break;
			}
		}

		/// <summary>
		/// Paints the path built so far with the shape's fill and stroke, then starts a new one.
		/// </summary>
		private void Paint()
		{
			if (!open)
			{
				return;
			}
			open = false;
			PageOptions2 mode = PageOptions2.None;
			if (Shape.Fill.On && !noFill)
			{
				mode |= PageOptions2.Selectable;
			}
			if (Shape.Stroke.On && !noStroke)
			{
				mode |= PageOptions2.Printable;
			}
			context.PaintPath(mode);
			noFill = noStroke = false;
		}
	}
}
