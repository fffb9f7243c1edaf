/*
 * Parses a path string once, in the constructor, recording its vertices, its bounds and a list of
 * straight segments. If measuring is off and the page has a content element, each command is also
 * emitted to that element. The fields x, y, startX and startY carry the current point and the
 * subpath start between the helpers, so those helpers must run in path order. The page receives
 * exact cubics, while the segment list approximates each curve with chords. FindError runs a
 * measuring pass only to learn where reading stopped.
 */
using System;
using System.Collections;
using App.Core;
using App.Drawing.Document.Loaders;

namespace App.Rendering
{
	/// <summary>
	/// Reads SVG path data (all commands, absolute and relative, with elliptical arcs drawn as
	/// cubic curves) and, unless measuring, appends the path to the page. Reading stops at the
	/// first error; what came before it stands. Points holds the vertices, Bounds the box of
	/// all points, GetSegments the path flattened into straight pieces.
	/// </summary>
	internal class SvgPathBuilder
	{
		/// <summary>
		/// Each cubic is sampled at this many equal steps of t, for the segment list only.
		/// </summary>
		private const int CurveSteps = 16;

		private PageBase page;
		private bool measuring;
		private ArrayList points = new ArrayList();
		private ArrayList segments = new ArrayList();
		private double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
		private double x, y, startX, startY;
		/// <summary>
		/// -1 means no error; otherwise this is the index in the data where reading stopped.
		/// </summary>
		private int error = -1;

		public SvgPathBuilder(string data, PageBase page, bool inClip, bool measuring)
		{
			this.page = page;
			// Without a page or a content element the builder only measures, so the page is never
			// touched.
			this.measuring = measuring || page == null || page.ContentElement == null;
			Read(data);
		}

		public ArrayList Points
		{
			get { return points; }
		}

		public BoundingBox Bounds
		{
			get { return points.Count == 0 ? new BoundingBox(0, 0, 0, 0) : new BoundingBox(minX, minY, maxX, maxY); }
		}

		public ArrayList GetSegments()
		{
			return segments;
		}

		/// <summary>
		/// The position of the first error in the data, or -1 when there is none.
		/// </summary>
		public static int FindError(string data)
		{
			return new SvgPathBuilder(data, null, false, true).error;
		}

		private void Read(string data)
		{
			int position = SvgNode.SkipSeparators(data, 0);
			char command = ' ';
			double lastControlX = 0, lastControlY = 0;
			char lastCommand = ' ';
			while (position < data.Length)
			{
				// A number where a letter could stand repeats the previous command, and numbers
				// after M or m continue as L or l. Numbers with no command before them, or after
				// Z, are an error at that position.
				char c = data[position];
				// An e or E is never taken as a command. It falls through to number reading, which
				// fails on it and ends reading.
				if (char.IsLetter(c) && c != 'e' && c != 'E')
				{
					command = c;
					position++;
				}
				else if (command == ' ' || command == 'z' || command == 'Z')
				{
					error = position;
					return;
				}
				else if (command == 'M')
					command = 'L';
				else if (command == 'm')
					command = 'l';
				// The first command must be a move; for "L10 10" the error is 0, the index of the
				// letter, because position has already passed it.
				if (lastCommand == ' ' && command != 'M' && command != 'm')
				{
					error = position - 1;
					return;
				}
				bool relative = char.IsLower(command);
				// Relative numbers are offsets from the point before the command: after "M10 10",
				// "m5 5" moves to 15, 15.
				double ox = relative ? x : 0, oy = relative ? y : 0;
				double[] n;
				switch (char.ToUpperInvariant(command))
				{
					// Close returns to the subpath start and records that stretch. It updates
					// lastCommand and skips separators here, because continue bypasses the shared
					// code at the end of the loop.
					case 'Z':
						x = startX;
						y = startY;
						if (!measuring)
							page.ContentElement.ClosePath();
						AddSegment(x, y);
						AddPoint(x, y);
						lastCommand = command;
						position = SvgNode.SkipSeparators(data, position);
						if (position < data.Length && !char.IsLetter(data[position]))
						{
							error = position;
							return;
						}
						continue;
					case 'M':
						// Numbers has already set error when it returns null; what was drawn and
						// recorded before it stays.
						if ((n = Numbers(data, ref position, 2)) == null) return;
						MoveTo(ox + n[0], oy + n[1]);
						break;
					case 'L':
						if ((n = Numbers(data, ref position, 2)) == null) return;
						LineTo(ox + n[0], oy + n[1]);
						break;
					case 'H':
						if ((n = Numbers(data, ref position, 1)) == null) return;
						LineTo(ox + n[0], y);
						break;
					case 'V':
						if ((n = Numbers(data, ref position, 1)) == null) return;
						LineTo(x, oy + n[0]);
						break;
					case 'C':
						if ((n = Numbers(data, ref position, 6)) == null) return;
						CurveTo(ox + n[0], oy + n[1], ox + n[2], oy + n[3], ox + n[4], oy + n[5]);
						// This control point is kept for a following S, which mirrors it about the
						// current point: after "C0 0 10 0 10 10", S uses (10, 20).
						lastControlX = ox + n[2];
						lastControlY = oy + n[3];
						break;
					case 'S':
						if ((n = Numbers(data, ref position, 4)) == null) return;
						// If the previous command was not C or S, the first control point is the
						// current point itself.
						bool smooth = "CcSs".IndexOf(lastCommand) >= 0;
						CurveTo(smooth ? 2 * x - lastControlX : x, smooth ? 2 * y - lastControlY : y, ox + n[0], oy + n[1], ox + n[2], oy + n[3]);
						lastControlX = ox + n[0];
						lastControlY = oy + n[1];
						break;
					case 'Q':
						if ((n = Numbers(data, ref position, 4)) == null) return;
						QuadTo(ox + n[0], oy + n[1], ox + n[2], oy + n[3]);
						lastControlX = ox + n[0];
						lastControlY = oy + n[1];
						break;
					case 'T':
						if ((n = Numbers(data, ref position, 2)) == null) return;
						// The mirrored point is stored so that a chain of T keeps reflecting.
						// After any command other than Q or T, the control point is the current
						// point.
						bool follows = "QqTt".IndexOf(lastCommand) >= 0;
						double qx = follows ? 2 * x - lastControlX : x, qy = follows ? 2 * y - lastControlY : y;
						QuadTo(qx, qy, ox + n[0], oy + n[1]);
						lastControlX = qx;
						lastControlY = qy;
						break;
					case 'A':
						if ((n = Numbers(data, ref position, 7)) == null) return;
						// Any non-zero flag counts as set, and only the endpoint is offset for a
						// relative arc.
						ArcTo(n[0], n[1], n[2], n[3] != 0, n[4] != 0, ox + n[5], oy + n[6]);
						break;
					default:
						// An unknown letter ends reading, with the error at that letter.
						error = position - 1;
						return;
				}
				lastCommand = command;
				position = SvgNode.SkipSeparators(data, position);
			}
		}

		private double[] Numbers(string data, ref int position, int count)
		{
			double[] numbers = new double[count];
			for (int i = 0; i < count; i++)
			{
				if (!SvgNode.ScanNumber(data, ref position, out numbers[i]))
				{
					// The error marks where the missing number should start, and numbers already
					// read for this command are dropped; for "L10" it is 3, the end of the data.
					error = SvgNode.SkipSeparators(data, position);
					return null;
				}
			}
			return numbers;
		}

		private void AddPoint(double px, double py)
		{
			points.Add(new Point(px, py));
			Include(px, py);
		}

		private void Include(double px, double py)
		{
			minX = Math.Min(minX, px);
			minY = Math.Min(minY, py);
			maxX = Math.Max(maxX, px);
			maxY = Math.Max(maxY, py);
		}

		private void AddSegment(double toX, double toY)
		{
			// This does not move the current point; callers update x and y themselves.
			segments.Add(new PathSegment(new Point(x, y), new Point(toX, toY)));
		}

		private void MoveTo(double toX, double toY)
		{
			x = startX = toX;
			y = startY = toY;
			if (!measuring)
				page.ContentElement.MoveTo(x, y);
			AddPoint(x, y);
		}

		private void LineTo(double toX, double toY)
		{
			segments.Add(new PathSegment(new Point(x, y), new Point(toX, toY)));
			x = toX;
			y = toY;
			if (!measuring)
				page.ContentElement.LineTo(x, y);
			AddPoint(x, y);
		}

		private void QuadTo(double cx, double cy, double toX, double toY)
		{
			// The quadratic is raised to a cubic whose control points lie two thirds of the way
			// from each end toward cx, cy. For example, (0,0) to (3,0) with control (0,3) gives
			// (0,2) and (1,2).
			CurveTo(x + 2 * (cx - x) / 3, y + 2 * (cy - y) / 3, toX + 2 * (cx - toX) / 3, toY + 2 * (cy - toY) / 3, toX, toY);
		}

		private void CurveTo(double x1, double y1, double x2, double y2, double toX, double toY)
		{
			double fromX = x, fromY = y;
			// x and y follow the samples so that each chord starts where the last one ended. They
			// are then set exactly to the endpoint.
			for (int i = 1; i <= CurveSteps; i++)
			{
				double t = (double)i / CurveSteps, u = 1 - t;
				double px = u * u * u * fromX + 3 * u * u * t * x1 + 3 * u * t * t * x2 + t * t * t * toX;
				double py = u * u * u * fromY + 3 * u * u * t * y1 + 3 * u * t * t * y2 + t * t * t * toY;
				AddSegment(px, py);
				x = px;
				y = py;
			}
			x = toX;
			y = toY;
			if (!measuring)
				page.ContentElement.CurveTo(x1, y1, x2, y2, toX, toY);
			// Control points widen Bounds, so the box can be larger than the drawn curve; only the
			// endpoint becomes a vertex.
			Include(x1, y1);
			Include(x2, y2);
			AddPoint(x, y);
		}

		/// <summary>
		/// An elliptical arc from the current point, as the implementation notes of SVG 1.1
		/// (F.6.5) turn it into centre and angles, drawn in curves of at most a quarter turn.
		/// </summary>
		private void ArcTo(double rx, double ry, double rotation, bool largeArc, bool sweep, double toX, double toY)
		{
			rx = Math.Abs(rx);
			ry = Math.Abs(ry);
			// A zero radius becomes a straight line, and an arc that ends where it starts draws
			// nothing.
			if (rx == 0 || ry == 0 || (toX == x && toY == y))
			{
				if (toX != x || toY != y)
					LineTo(toX, toY);
				return;
			}
			double phi = rotation * Math.PI / 180, cos = Math.Cos(phi), sin = Math.Sin(phi);
			double dx = (x - toX) / 2, dy = (y - toY) / 2;
			double x1 = cos * dx + sin * dy, y1 = -sin * dx + cos * dy;
			double lambda = x1 * x1 / (rx * rx) + y1 * y1 / (ry * ry);
			// When the radii cannot reach the endpoint, both are scaled by the square root of
			// lambda, so the ellipse just fits and its centre lies midway.
			if (lambda > 1)
			{
				rx *= Math.Sqrt(lambda);
				ry *= Math.Sqrt(lambda);
			}
			double numerator = rx * rx * ry * ry - rx * rx * y1 * y1 - ry * ry * x1 * x1;
			// Max(0, …) guards against a tiny negative caused by rounding. The flags choose which
			// of the two possible centres is used.
			double factor = Math.Sqrt(Math.Max(0, numerator / (rx * rx * y1 * y1 + ry * ry * x1 * x1)));
			if (largeArc == sweep)
				factor = -factor;
			double cx1 = factor * rx * y1 / ry, cy1 = -factor * ry * x1 / rx;
			double cx = cos * cx1 - sin * cy1 + (x + toX) / 2, cy = sin * cx1 + cos * cy1 + (y + toY) / 2;
			double theta = Math.Atan2((y1 - cy1) / ry, (x1 - cx1) / rx);
			double delta = Math.Atan2((-y1 - cy1) / ry, (-x1 - cx1) / rx) - theta;
			// delta is turned to the sweep direction: positive for sweep 1, negative for 0.
			if (sweep && delta < 0)
				delta += 2 * Math.PI;
			else if (!sweep && delta > 0)
				delta -= 2 * Math.PI;
			// The arc is split into the fewest pieces of at most a quarter turn, and the epsilon
			// keeps exactly 90 degrees as one piece. k is 4/3 tan(step/4), about 0.5523 for a
			// quarter turn.
			int count = (int)Math.Ceiling(Math.Abs(delta) / (Math.PI / 2) - 1e-9);
			double step = delta / count;
			double k = 4.0 / 3 * Math.Tan(step / 4);
			for (int i = 0; i < count; i++)
			{
				double a1 = theta + i * step, a2 = a1 + step;
				double e1x = Math.Cos(a1), e1y = Math.Sin(a1), e2x = Math.Cos(a2), e2y = Math.Sin(a2);
				double p1x = e1x - k * e1y, p1y = e1y + k * e1x;
				double p2x = e2x + k * e2y, p2y = e2y - k * e2x;
				// The last piece ends exactly at the given endpoint.
				double endX = i == count - 1 ? toX : cx + cos * rx * e2x - sin * ry * e2y;
				double endY = i == count - 1 ? toY : cy + sin * rx * e2x + cos * ry * e2y;
				CurveTo(cx + cos * rx * p1x - sin * ry * p1y, cy + sin * rx * p1x + cos * ry * p1y,
					cx + cos * rx * p2x - sin * ry * p2y, cy + sin * rx * p2x + cos * ry * p2y, endX, endY);
				// Each CurveTo adds a vertex; all but the last are removed, though the segments
				// and bounds keep the intermediate points.
				if (i < count - 1)
					points.RemoveAt(points.Count - 1);
			}
		}
	}
}
