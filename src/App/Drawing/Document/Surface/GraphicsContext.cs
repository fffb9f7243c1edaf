using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using App.Core;
using App.Drawing.Document.Layout;
using Drawing.Document.Elements;
using Reader.Drawing;
using Reader.Drawing.Colors;

namespace App.Drawing.Document.Surface
{
	/// <summary>
	/// One layer of a surface page or form. What is drawn is kept as a list of elements (painted
	/// paths, images, saved states, placed forms) with the transform in force, so Draw can paint
	/// the layer onto any Graphics, as often as the preview, the printer or an image needs it.
	/// Text becomes glyph outlines placed with the font's own advances.
	/// </summary>
	internal class GraphicsContext : DrawingContext
	{
		/// <summary>
		/// The installed family of each font file, by path; null for a family not installed.
		/// </summary>
		private static Hashtable families = new Hashtable();
		/// <summary>
		/// The depth of the baseline (GetAscent) of each family and style, by name and style.
		/// </summary>
		private static Hashtable ascents = new Hashtable();

		private ArrayList elements = new ArrayList();
		private GraphicsPath path = new GraphicsPath();
		private Stack rules = new Stack();

		public GraphicsContext(DocumentObject owner, PageOptions key) : base(owner, key)
		{
		}

		/// <summary>
		/// The rule of the innermost marked content, or null.
		/// </summary>
		private IVisibilityRule Rule
		{
			get { return rules.Count == 0 ? null : (IVisibilityRule)rules.Peek(); }
		}

		#region Path
		public override DrawingContext MoveTo(double x, double y)
		{
			base.MoveTo(x, y);
			path.StartFigure();
			return this;
		}

		public override DrawingContext LineTo(double x, double y)
		{
			DoublePoint from = currentPoint;
			base.LineTo(x, y);
			path.AddLine((float)from.X, (float)from.Y, (float)x, (float)y);
			return this;
		}

		public override DrawingContext AppendCubicCurve(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			DoublePoint from = currentPoint;
			base.AppendCubicCurve(x1, y1, x2, y2, x3, y3);
			path.AddBezier((float)from.X, (float)from.Y, (float)x1, (float)y1, (float)x2, (float)y2, (float)x3, (float)y3);
			return this;
		}

		public override DrawingContext ClosePath()
		{
			base.ClosePath();
			path.CloseFigure();
			return this;
		}

		/// <summary>
		/// Keeps the path with the colours and pen of the current state, and as the clip of what
		/// follows when the mode clips.
		/// </summary>
		public override DrawingContext PaintPath(PageOptions2 mode)
		{
			if ((mode & PageOptions2.Readonly) != 0)
				path.CloseFigure();
			path.FillMode = (mode & PageOptions2.Archived) != 0 ? FillMode.Alternate : FillMode.Winding;
			GraphicsPath clip = null;
			if ((mode & (PageOptions2.Hidden | PageOptions2.Locked)) != 0)
			{
				clip = (GraphicsPath)path.Clone();
				clip.FillMode = (mode & PageOptions2.Locked) != 0 ? FillMode.Alternate : FillMode.Winding;
			}
			Add(path, (mode & PageOptions2.Selectable) != 0, (mode & PageOptions2.Printable) != 0, clip);
			path = new GraphicsPath();
			return this;
		}

		private void Add(GraphicsPath shape, bool fill, bool stroke, GraphicsPath clip)
		{
			if (!fill && !stroke && clip == null)
				return;
			Brush brush = fill ? CreateBrush(state.FillColor, shape) : null;
			Pen pen = null;
			if (stroke)
			{
				pen = new Pen(CreateBrush(state.StrokeColor, shape), (float)state.LineWidth);
				pen.StartCap = pen.EndCap = state.LineCap;
				pen.LineJoin = state.LineJoin;
				pen.MiterLimit = (float)state.MiterLimit;
			}
			elements.Add(new ShapeElement(shape, state.Transform.Clone(), brush, pen, clip, Rule));
		}

		/// <summary>
		/// A plain colour's brush, or a gradient's with its stops across the shape: a relative
		/// gradient is resolved on the shape's box, and the end colours pad the box beyond the
		/// gradient's ends (a radial one's when its focus lies inside its circle).
		/// </summary>
		private static Brush CreateBrush(IColor color, GraphicsPath shape)
		{
			GradientBrush gradient = color as GradientBrush;
			if (gradient == null)
				return new SolidBrush(ToColor(color));
			RectangleF box = shape.GetBounds();
			gradient = gradient.Resolve(new BoundingBox(box.Left, box.Top, box.Right, box.Bottom), GradientBrush.DefaultMode);
			GradientBrush.GradientPaint paint = (GradientBrush.GradientPaint)gradient.Profile;
			Matrix space = paint.Transform;
			Matrix inverse = space.Clone();
			inverse.Invert();
			PointF[] corners = { new PointF(box.Left, box.Top), new PointF(box.Right, box.Top), new PointF(box.Left, box.Bottom), new PointF(box.Right, box.Bottom) };
			inverse.TransformPoints(corners);
			RadialBounds radial = paint.B as RadialBounds;
			double ax = paint.A.PosX, ay = paint.A.PosY, dx = paint.B.PosX - ax, dy = paint.B.PosY - ay, focus = System.Math.Sqrt(dx * dx + dy * dy);
			// How far the box reaches along the gradient, where 0 is its start and 1 its end: a
			// radial gradient's circle t has its centre at A + t(B - A) and the radius t R
			double from = 0, to = 1;
			foreach (PointF corner in corners)
			{
				double qx = corner.X - ax, qy = corner.Y - ay, along = (qx * dx + qy * dy) / (focus * focus);
				if (radial == null)
				{
					from = System.Math.Min(from, along);
					to = System.Math.Max(to, along);
				}
				else if (radial.Radius > focus)
					to = System.Math.Max(to, System.Math.Sqrt(qx * qx + qy * qy) / (radial.Radius - focus));
			}
			IList stops = paint.GetStops();
			ColorBlend blend = new ColorBlend(stops.Count + 2);
			for (int i = 0; i < blend.Colors.Length; i++)
			{
				GradientBrush.GradientStop stop = (GradientBrush.GradientStop)stops[System.Math.Min(System.Math.Max(i - 1, 0), stops.Count - 1)];
				double t = i == 0 ? from : i > stops.Count ? to : stop.Offset;
				// A path gradient's positions run from its rim to its centre
				int j = radial == null ? i : blend.Colors.Length - 1 - i;
				blend.Colors[j] = ToColor(stop.Out);
				blend.Positions[j] = (float)(radial == null ? (t - from) / (to - from) : 1 - t / to);
			}
			if (radial == null)
			{
				LinearGradientBrush linear = new LinearGradientBrush(new PointF((float)(ax + from * dx), (float)(ay + from * dy)), new PointF((float)(ax + to * dx), (float)(ay + to * dy)), Color.Empty, Color.Empty);
				linear.InterpolationColors = blend;
				// Past the box's edge the end colour goes on, not the start's next tile
				linear.WrapMode = WrapMode.TileFlipX;
				linear.MultiplyTransform(space, MatrixOrder.Append);
				return linear;
			}
			using (GraphicsPath rim = new GraphicsPath())
			{
				double r = to * radial.Radius;
				rim.AddEllipse((float)(ax + to * dx - r), (float)(ay + to * dy - r), (float)(2 * r), (float)(2 * r));
				PathGradientBrush brush = new PathGradientBrush(rim);
				brush.CenterPoint = new PointF((float)ax, (float)ay);
				brush.InterpolationColors = blend;
				brush.MultiplyTransform(space, MatrixOrder.Append);
				return brush;
			}
		}

		private static Color ToColor(IColor color)
		{
			RgbColor rgb = color.ToRgb();
			return Color.FromArgb((int)(color.Alpha * 255), (int)(rgb.R * 255), (int)(rgb.G * 255), (int)(rgb.B * 255));
		}
		#endregion

		#region Graphics state
		public override DrawingContext SaveState()
		{
			base.SaveState();
			elements.Add(new StateElement(true));
			return this;
		}

		public override DrawingContext RestoreState()
		{
			base.RestoreState();
			elements.Add(new StateElement(false));
			return this;
		}
		#endregion

		#region Content
		/// <summary>
		/// The image is copied, so the caller may dispose it.
		/// </summary>
		public override DrawingContext DrawImage(System.Drawing.Image image, BoundingBox bounds)
		{
			elements.Add(new PictureElement(new Bitmap(image), bounds.Clone(), state.Transform.Clone(), Rule));
			return this;
		}

		public override DrawingContext BeginMarkedContent(IVisibilityRule rule)
		{
			rules.Push(rule);
			return this;
		}

		public override DrawingContext EndMarkedContent(IVisibilityRule rule)
		{
			rules.Pop();
			return this;
		}

		/// <summary>
		/// Draws every layer of the form with the placement in front of its own transforms.
		/// </summary>
		public void DrawForm(GraphicsContext form, AffineTransform placement)
		{
			elements.Add(new FormElement(form, placement, Rule));
		}

		/// <summary>
		/// A form of the document (made by CreatePage) is drawn, every layer of it, in the
		/// current transform.
		/// </summary>
		public override DrawingContext DrawForm(DocumentObject form)
		{
			foreach (GraphicsContext layer in form.Layers)
				DrawForm(layer, state.Transform.Clone());
			return this;
		}
		#endregion

		#region Text
		/// <summary>
		/// The text starts at the current point. Each glyph is an outline of the font's family,
		/// advanced by the width the font's metrics give, so lines keep the length layout gave
		/// them; Selectable fills the glyphs, Printable strokes them.
		/// </summary>
		public override DrawingContext ShowText(string text)
		{
			App.Drawing.Charting.IFontFace font = state.Text.Font;
			if (font == null || text.Length == 0)
				return this;
			FontFamily family = GetFamily(font);
			System.Drawing.FontStyle style = GetStyle(font, family);
			float size = (float)state.Text.Size;
			float ascent = size * GetAscent(family, style);
			GraphicsPath glyphs = new GraphicsPath();
			double x = 0;
			foreach (char c in text)
			{
				glyphs.AddString(c.ToString(), family, (int)style, size, new PointF((float)x, -ascent), StringFormat.GenericTypographic);
				x += font.Metrics[font.GetGlyphIndex(c)].Width * state.Text.Size;
			}
			// Glyph space grows downwards from the baseline; the page's grows upwards.
			glyphs.Transform(new Matrix((float)state.Text.Scale, 0, 0, -1, (float)currentPoint.X, (float)currentPoint.Y));
			Add(glyphs, (state.Text.Mode & PageOptions2.Selectable) != 0, (state.Text.Mode & PageOptions2.Printable) != 0, null);
			return this;
		}

		public override DrawingContext ShowText(ArrayList glyphs, ArrayList characters)
		{
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			foreach (object c in characters)
				text.Append(System.Convert.ToChar(c));
			return ShowText(text.ToString());
		}

		/// <summary>
		/// A font with a file draws with the installed family the file belongs to (families of
		/// a private collection give no metrics under Mono); a standard font, or a file whose
		/// family is not installed, with the system's family of its kind.
		/// </summary>
		private static FontFamily GetFamily(App.Drawing.Charting.IFontFace font)
		{
			string file = font.Path;
			if (file != null && File.Exists(file))
			{
				lock (families)
				{
					if (!families.ContainsKey(file))
					{
						families[file] = null;
						using (PrivateFontCollection collection = new PrivateFontCollection())
						{
							collection.AddFontFile(file);
							try
							{
								families[file] = new FontFamily(collection.Families[0].Name);
							}
							catch (System.ArgumentException)
							{
							}
						}
					}
					if (families[file] != null)
						return (FontFamily)families[file];
				}
			}
			string name = font.PostScriptName;
			if (name.StartsWith("Times"))
				return FontFamily.GenericSerif;
			if (name.StartsWith("Courier"))
				return FontFamily.GenericMonospace;
			return FontFamily.GenericSansSerif;
		}

		/// <summary>
		/// How far below the top of a string's layout box its baseline lies, a fraction of the
		/// size: the foot of an "H" (libgdiplus lays some fonts, such as Type 1 ones, out from
		/// another ascent than the family's cell ascent), else the cell ascent.
		/// </summary>
		private static float GetAscent(FontFamily family, System.Drawing.FontStyle style)
		{
			string key = family.Name + "/" + (int)style;
			lock (ascents)
			{
				if (!ascents.ContainsKey(key))
				{
					float ascent = (float)family.GetCellAscent(style) / family.GetEmHeight(style);
					using (GraphicsPath h = new GraphicsPath())
					{
						h.AddString("H", family, (int)style, 100, PointF.Empty, StringFormat.GenericTypographic);
						if (h.PointCount > 0)
							ascent = h.GetBounds().Bottom / 100;
					}
					ascents[key] = ascent;
				}
				return (float)ascents[key];
			}
		}

		/// <summary>
		/// The face's weight and slant, or the first style the family has when it lacks that one.
		/// </summary>
		private static System.Drawing.FontStyle GetStyle(App.Drawing.Charting.IFontFace font, FontFamily family)
		{
			System.Drawing.FontStyle style = font.Weight >= 600 ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular;
			if (font.Style == App.Drawing.Charting.FontStyle.Italic || font.Style == App.Drawing.Charting.FontStyle.BoldItalic)
				style |= System.Drawing.FontStyle.Italic;
			foreach (System.Drawing.FontStyle other in new System.Drawing.FontStyle[] { style, System.Drawing.FontStyle.Regular, System.Drawing.FontStyle.Bold, System.Drawing.FontStyle.Italic, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic })
				if (family.IsStyleAvailable(other))
					return other;
			return style;
		}
		#endregion

		/// <summary>
		/// Paints the layer; transform maps the page's coordinates onto the device.
		/// </summary>
		public void Draw(Graphics graphics, AffineTransform transform, RenderOptions options)
		{
			PageAttributes attributes = new PageAttributes((double[])transform.Elements.Clone());
			Stack states = new Stack();
			foreach (RenderableElement element in elements)
				if (element.Visible(options))
					element.Draw(graphics, states, attributes, options);
		}

		protected override void Dispose(bool disposing)
		{
			if (!disposed && disposing)
			{
				foreach (RenderableElement element in elements)
					element.Dispose();
				elements.Clear();
			}
			base.Dispose(disposing);
		}
	}
}
