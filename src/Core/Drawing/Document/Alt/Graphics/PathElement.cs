using System;
using System.Collections;
using System.Drawing.Drawing2D;
using App.Core;
using App.Drawing.Document;
using Reader.Drawing;
using Core.Drawing.Document.Alt.Resources;

namespace Core.Drawing.Document.Alt.Graphics
{
	/// <summary>
	/// A painted path: its outline, how it is painted (the PageOptions2 bits as PaintPath takes
	/// them) and the colours and line style in force when it was painted.
	/// </summary>
	internal class PathElement : IGraphicsProcessor
	{
		/// <summary>
		/// The outline of a path as PDF builds it: segments 'm' (move), 'l' (line), 'c' (cubic
		/// curve), 'h' (close) and 're' (rectangle), each with its numbers.
		/// </summary>
		internal class PathData
		{
			internal class Segment
			{
				public string Kind;
				public double[] Values;

				public Segment (string kind, params double[] values)
				{
					Kind = kind;
					Values = values;
				}
			}

			private ArrayList segments = new ArrayList ();
			private DoublePoint current;
			private DoublePoint start;

			public IList Segments
			{
				get {return segments;}
			}

			public bool IsEmpty
			{
				get {return segments.Count == 0;}
			}

			/// <summary>
			/// The end of the last segment; text is drawn from here.
			/// </summary>
			public DoublePoint CurrentPoint
			{
				get {return current;}
			}

			public void MoveTo (double x, double y)
			{
				segments.Add (new Segment ("m", x, y));
				current = start = new DoublePoint (x, y);
			}

			public void LineTo (double x, double y)
			{
				segments.Add (new Segment ("l", x, y));
				current = new DoublePoint (x, y);
			}

			public void AppendCubicCurve (double x1, double y1, double x2, double y2, double x3, double y3)
			{
				segments.Add (new Segment ("c", x1, y1, x2, y2, x3, y3));
				current = new DoublePoint (x3, y3);
			}

			/// <summary>
			/// A quadratic curve from the current point, kept as the equal cubic.
			/// </summary>
			public void AppendCurve (double x1, double y1, double x2, double y2)
			{
				DoublePoint p0 = current;
				AppendCubicCurve (p0.X + 2 * (x1 - p0.X) / 3, p0.Y + 2 * (y1 - p0.Y) / 3, x2 + 2 * (x1 - x2) / 3, y2 + 2 * (y1 - y2) / 3, x2, y2);
			}

			/// <summary>
			/// Lines through the points given as x, y pairs, starting a new subpath when there is
			/// none yet.
			/// </summary>
			public void AppendRaw (double[] values)
			{
				for (int i = 0; i + 1 < values.Length; i += 2)
				{
					if (segments.Count == 0)
						MoveTo (values[i], values[i + 1]);
					else
						LineTo (values[i], values[i + 1]);
				}
			}

			public void AddRectangle (double x, double y, double width, double height)
			{
				segments.Add (new Segment ("re", x, y, width, height));
				current = start = new DoublePoint (x, y);
			}

			public void AddEllipse (double x, double y, double width, double height)
			{
				const double kappa = 0.5522847498;
				double rx = width / 2, ry = height / 2, cx = x + rx, cy = y + ry;
				MoveTo (cx + rx, cy);
				AppendCubicCurve (cx + rx, cy + ry * kappa, cx + rx * kappa, cy + ry, cx, cy + ry);
				AppendCubicCurve (cx - rx * kappa, cy + ry, cx - rx, cy + ry * kappa, cx - rx, cy);
				AppendCubicCurve (cx - rx, cy - ry * kappa, cx - rx * kappa, cy - ry, cx, cy - ry);
				AppendCubicCurve (cx + rx * kappa, cy - ry, cx + rx, cy - ry * kappa, cx + rx, cy);
				ClosePath ();
			}

			public void AddCircle (double x, double y, double radius)
			{
				AddEllipse (x - radius, y - radius, 2 * radius, 2 * radius);
			}

			public void ClosePath ()
			{
				segments.Add (new Segment ("h"));
				current = start;
			}

			/// <summary>
			/// Closes the last subpath unless it is closed already.
			/// </summary>
			public void Complete ()
			{
				if (segments.Count == 0)
					return;
				string last = ((Segment) segments[segments.Count - 1]).Kind;
				if (last != "h" && last != "re")
					ClosePath ();
			}

			/// <summary>
			/// Takes back a move the path ends with: it only placed the text drawn after it.
			/// </summary>
			public void RemoveTrailingMove ()
			{
				if (segments.Count > 0 && ((Segment) segments[segments.Count - 1]).Kind == "m")
					segments.RemoveAt (segments.Count - 1);
			}

			public PathData Clone ()
			{
				PathData copy = new PathData ();
				foreach (Segment segment in segments)
					copy.segments.Add (new Segment (segment.Kind, (double[]) segment.Values.Clone ()));
				copy.current = current;
				copy.start = start;
				return copy;
			}

			/// <summary>
			/// The box around all points of the path, control points included; null when empty.
			/// </summary>
			public BoundingBox Bounds
			{
				get
				{
					double left = double.MaxValue, bottom = double.MaxValue, right = double.MinValue, top = double.MinValue;
					foreach (Segment segment in segments)
					{
						double[] v = segment.Values;
						int count = segment.Kind == "re" ? 2 : v.Length;
						for (int i = 0; i + 1 < count; i += 2)
						{
							left = Math.Min (left, v[i]);
							bottom = Math.Min (bottom, v[i + 1]);
							right = Math.Max (right, v[i]);
							top = Math.Max (top, v[i + 1]);
						}
						if (segment.Kind == "re")
						{
							left = Math.Min (left, v[0] + v[2]);
							bottom = Math.Min (bottom, v[1] + v[3]);
							right = Math.Max (right, v[0] + v[2]);
							top = Math.Max (top, v[1] + v[3]);
						}
					}
					return left > right ? null : new BoundingBox (left, bottom, right, top);
				}
			}
		}

		private PathData data;
		private PageOptions2 mode;
		private ColorReference stroke;
		private ColorReference fill;
		private double lineWidth;
		private LineCap lineCap;
		private LineJoin lineJoin;
		private double miterLimit;
		private double[] dashPattern;
		private double dashPhase;

		private PathElement ()
		{
		}

		/// <summary>
		/// The colours and line style come from the owner's active context, the one drawing. An
		/// empty path gives null. The colours painted with get their resources.
		/// </summary>
		public static PathElement Create (DocumentObject owner, PathData data, PageOptions2 mode, ResourceSet resources)
		{
			if (data == null || data.IsEmpty)
				return null;

			App.Drawing.Document.ColorReference state = owner.ActiveStyle.State;
			PathElement element = new PathElement ();
			element.data = data;
			element.mode = mode;
			if ((mode & PageOptions2.Printable) != 0)
			{
				element.stroke = new ColorReference (state.StrokeColor);
				ColorResource touch = resources[state.StrokeColor];
			}
			if ((mode & PageOptions2.Selectable) != 0)
			{
				element.fill = new ColorReference (state.FillColor);
				ColorResource touch = resources[state.FillColor];
			}
			element.lineWidth = state.LineWidth;
			element.lineCap = state.LineCap;
			element.lineJoin = state.LineJoin;
			element.miterLimit = state.MiterLimit;
			element.dashPattern = state.DashPattern;
			element.dashPhase = state.DashPhase;
			return element;
		}

		public PathData Data
		{
			get {return data;}
		}

		public PageOptions2 Mode
		{
			get {return mode;}
		}

		/// <summary>
		/// Null when the path is not stroked.
		/// </summary>
		public ColorReference Stroke
		{
			get {return stroke;}
		}

		/// <summary>
		/// Null when the path is not filled.
		/// </summary>
		public ColorReference Fill
		{
			get {return fill;}
		}

		public bool EvenOdd
		{
			get {return (mode & PageOptions2.Archived) != 0;}
		}

		public double LineWidth
		{
			get {return lineWidth;}
		}

		public LineCap LineCap
		{
			get {return lineCap;}
		}

		public LineJoin LineJoin
		{
			get {return lineJoin;}
		}

		public double MiterLimit
		{
			get {return miterLimit;}
		}

		public double[] DashPattern
		{
			get {return dashPattern;}
		}

		public double DashPhase
		{
			get {return dashPhase;}
		}

		public void Process (DocumentWriter writer)
		{
			writer.ProcessPath (this);
		}

		public void RenderAll (ArrayList items)
		{
			items.Add (this);
		}

		public void Dispose ()
		{
		}
	}
}
