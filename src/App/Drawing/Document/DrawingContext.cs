using System;
using System.Collections;
using App.Core;
using App.Drawing.Document.Layout;
using Reader.Drawing;
using Reader.Drawing.Colors;

namespace App.Drawing.Document
{
	/// <summary>
	/// One layer of a page or form, drawn in PDF's imaging model: a path is built with MoveTo,
	/// LineTo, curves and shapes, then painted with PaintPath; Save and Restore bracket graphics
	/// state changes. The base keeps the graphics state and the current point; the output formats
	/// override the calls to write their own operators. Path and paint calls return the context,
	/// so they can be chained.
	/// </summary>
	internal abstract class DrawingContext : IDisposable
	{
		/// <summary>
		/// Control point distance for a quarter ellipse drawn as a cubic curve.
		/// </summary>
		protected const double Kappa = 0.5522847498;

		protected DocumentObject owner;
		protected PageOptions key;
		protected ColorReference state;
		protected Stack stateStack = new Stack();
		protected DoublePoint currentPoint;
		protected DoublePoint startPoint;
		private Stack activeStack = new Stack();
		protected bool disposed = false;

		protected DrawingContext(DocumentObject owner, PageOptions key)
		{
			this.owner = owner;
			this.key = key;
			state = owner.Document.CreateDefaultStyle(true);
		}

		public DocumentObject Parent
		{
			get { return owner; }
		}

		public DocumentObject Owner
		{
			get { return owner; }
		}

		public PageOptions Key
		{
			get { return key; }
		}

		public PageOptions Mapping
		{
			get { return key; }
		}

		public ColorReference State
		{
			get { return state; }
		}

		public ColorReference CurrentStyle
		{
			get { return state; }
		}

		public ColorReference GraphicsState
		{
			get { return state; }
		}

		public AffineTransform CurrentTransform
		{
			get { return state.Transform; }
		}

		/// <summary>
		/// The number of saved states, that is the nesting depth of Save calls.
		/// </summary>
		public int Level
		{
			get { return stateStack.Count; }
		}

		#region Path
		public virtual DrawingContext MoveTo(double x, double y)
		{
			currentPoint = startPoint = new DoublePoint(x, y);
			return this;
		}

		public virtual DrawingContext LineTo(double x, double y)
		{
			currentPoint = new DoublePoint(x, y);
			return this;
		}

		public virtual DrawingContext AppendCubicCurve(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			currentPoint = new DoublePoint(x3, y3);
			return this;
		}

		public DrawingContext CurveTo(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			return AppendCubicCurve(x1, y1, x2, y2, x3, y3);
		}

		/// <summary>
		/// A quadratic curve from the current point, drawn as the equal cubic.
		/// </summary>
		public virtual DrawingContext AppendCurve(double x1, double y1, double x2, double y2)
		{
			DoublePoint p0 = currentPoint;
			return AppendCubicCurve(p0.X + 2 * (x1 - p0.X) / 3, p0.Y + 2 * (y1 - p0.Y) / 3, x2 + 2 * (x1 - x2) / 3, y2 + 2 * (y1 - y2) / 3, x2, y2);
		}

		public virtual DrawingContext AppendCurve(DoublePoint control, DoublePoint end)
		{
			return AppendCurve(control.X, control.Y, end.X, end.Y);
		}

		public virtual DrawingContext ClosePath()
		{
			currentPoint = startPoint;
			return this;
		}

		public virtual DrawingContext AddRectangle(double x, double y, double width, double height)
		{
			return MoveTo(x, y).LineTo(x + width, y).LineTo(x + width, y + height).LineTo(x, y + height).ClosePath();
		}

		public DrawingContext Rectangle(BoundingBox box)
		{
			return AddRectangle(box.Left, box.Bottom, box.Width, box.Height);
		}

		public virtual DrawingContext AddEllipse(double x, double y, double width, double height)
		{
			double rx = width / 2, ry = height / 2, cx = x + rx, cy = y + ry;
			MoveTo(cx + rx, cy);
			AppendCubicCurve(cx + rx, cy + ry * Kappa, cx + rx * Kappa, cy + ry, cx, cy + ry);
			AppendCubicCurve(cx - rx * Kappa, cy + ry, cx - rx, cy + ry * Kappa, cx - rx, cy);
			AppendCubicCurve(cx - rx, cy - ry * Kappa, cx - rx * Kappa, cy - ry, cx, cy - ry);
			AppendCubicCurve(cx + rx * Kappa, cy - ry, cx + rx, cy - ry * Kappa, cx + rx, cy);
			return ClosePath();
		}

		public virtual DrawingContext AddCircle(double x, double y, double radius)
		{
			return AddEllipse(x - radius, y - radius, 2 * radius, 2 * radius);
		}

		public DrawingContext Circle(double x, double y, double radius)
		{
			return AddCircle(x, y, radius);
		}

		/// <summary>
		/// Paints the current path and starts a new one. Printable strokes, Selectable fills,
		/// Readonly closes the path first, Hidden clips (Locked clips even-odd) and Archived fills
		/// even-odd.
		/// </summary>
		public virtual DrawingContext PaintPath(PageOptions2 mode)
		{
			return this;
		}

		public DrawingContext Stroke(PageOptions2 mode)
		{
			return PaintPath(mode);
		}

		public DrawingContext DrawPath(PageOptions2 mode)
		{
			return PaintPath(mode);
		}

		public DrawingContext EndPath(PageOptions2 mode)
		{
			return PaintPath(mode);
		}

		public DrawingContext Paint(PageOptions2 mode)
		{
			return PaintPath(mode);
		}

		public DrawingContext BeginClip()
		{
			return this;
		}

		public DrawingContext BeginFill(IColor color)
		{
			return SetFillColor(color);
		}
		#endregion

		#region Graphics state
		public virtual DrawingContext SaveState()
		{
			stateStack.Push(state);
			state = state.Clone();
			return this;
		}

		public virtual DrawingContext RestoreState()
		{
			state = (ColorReference)stateStack.Pop();
			return this;
		}

		public DrawingContext Save()
		{
			return SaveState();
		}

		public DrawingContext Restore()
		{
			return RestoreState();
		}

		/// <summary>
		/// Concatenates the matrix with the current transform: it acts on coordinates before the
		/// transform already in place.
		/// </summary>
		public virtual DrawingContext SetTransform(AffineTransform matrix)
		{
			state.Transform.Multiply(matrix);
			return this;
		}

		public DrawingContext Concat(AffineTransform matrix)
		{
			return SetTransform(matrix);
		}

		public DrawingContext ApplyTransform(AffineTransform matrix)
		{
			return SetTransform(matrix);
		}

		public virtual DrawingContext SetStrokeColor(IColor color)
		{
			state.StrokeColor = color;
			return this;
		}

		public virtual DrawingContext SetFillColor(IColor color)
		{
			state.FillColor = color;
			return this;
		}

		public DrawingContext SetColor(IColor color)
		{
			return SetStrokeColor(color).SetFillColor(color);
		}

		public virtual DrawingContext SetLineWidth(double width)
		{
			state.LineWidth = width;
			state.IsLineWidthSet = true;
			return this;
		}

		public virtual DrawingContext SetLineCap(System.Drawing.Drawing2D.LineCap cap)
		{
			state.LineCap = cap;
			return this;
		}

		public virtual DrawingContext SetLineJoin(System.Drawing.Drawing2D.LineJoin join)
		{
			state.LineJoin = join;
			return this;
		}

		public virtual DrawingContext SetMiterLimit(double limit)
		{
			state.MiterLimit = limit;
			return this;
		}

		/// <summary>
		/// The dash lengths, then the phase as the last value; a phase alone draws solid lines.
		/// </summary>
		public virtual DrawingContext SetDash(params double[] dashes)
		{
			return this;
		}
		#endregion

		#region Content
		/// <summary>
		/// Draws the image into the box, which is given in the current coordinates.
		/// </summary>
		public virtual DrawingContext DrawImage(System.Drawing.Image image, BoundingBox bounds)
		{
			return this;
		}

		/// <summary>
		/// Masks what is drawn after it (until the state is restored) by the luminance of the
		/// region's document object, in the current transform and no further than the region's
		/// box. An output without masks draws everything unmasked.
		/// </summary>
		public virtual DrawingContext DrawRegion(Toolkit.Drawing.Images.PageRegion region)
		{
			return this;
		}

		/// <summary>
		/// Draws a form of the document (made by DocumentModel.CreatePage) in the current
		/// transform, its box where it was made.
		/// </summary>
		public virtual DrawingContext DrawForm(DocumentObject form)
		{
			return this;
		}

		/// <summary>
		/// Opens the run of an element's text on the current line, from start to end along the
		/// line with the spaces kept at either edge, for output that records where text is
		/// (selection, structure); drawing outputs take no note of it.
		/// </summary>
		public virtual void BeginElement(object element, double start, double startSpace, double end, double endSpace, double lineHeight, bool selectable, bool rightToLeft)
		{
		}

		/// <summary>
		/// A word of the open run, from start to end along the line.
		/// </summary>
		public virtual void AddWord(double start, double end)
		{
		}

		public virtual void EndElement(object element)
		{
		}

		/// <summary>
		/// True for output whose text is selectable by itself, so it needs no words recorded.
		/// </summary>
		public virtual bool IsSelectable
		{
			get { return false; }
		}

		/// <summary>
		/// True for output that shows nothing.
		/// </summary>
		public virtual bool IsHidden
		{
			get { return false; }
		}

		public virtual DrawingContext BeginMarkedContent(IVisibilityRule rule)
		{
			return this;
		}

		public virtual DrawingContext EndMarkedContent(IVisibilityRule rule)
		{
			return this;
		}
		#endregion

		#region Text
		/// <summary>
		/// The font and size ShowText draws with. Text starts at the point of the last MoveTo.
		/// </summary>
		public virtual DrawingContext SetFont(App.Drawing.Charting.IFontFace face, double size)
		{
			state.Text.Font = face;
			state.Text.Size = size;
			return this;
		}

		public virtual DrawingContext ShowText(string text)
		{
			return this;
		}

		/// <summary>
		/// glyphs holds the font's glyph indices, characters the characters they stand for.
		/// </summary>
		public virtual DrawingContext ShowText(ArrayList glyphs, ArrayList characters)
		{
			return this;
		}

		/// <summary>
		/// Printable strokes the glyphs, Selectable fills them.
		/// </summary>
		public virtual DrawingContext SetRenderMode(PageOptions2 mode)
		{
			state.Text.Mode = mode;
			state.Text.IsRenderModeSet = true;
			return this;
		}

		/// <summary>
		/// The horizontal scale of the glyphs, 1 for none.
		/// </summary>
		public virtual DrawingContext SetFontScale(double scale)
		{
			state.Text.Scale = scale;
			return this;
		}

		public virtual DrawingContext SetWordSpacing(double spacing)
		{
			return this;
		}

		public virtual DrawingContext SetCharacterSpacing(double spacing)
		{
			return this;
		}

		public DrawingContext SetTextRenderMode(PageOptions2 mode)
		{
			return SetRenderMode(mode);
		}

		public DrawingContext ConcatTransform(AffineTransform matrix)
		{
			return SetTransform(matrix);
		}
		#endregion

		/// <summary>
		/// Makes this context the owner's active one until End.
		/// </summary>
		public DrawingContext Begin()
		{
			activeStack.Push(owner.ActiveStyle);
			owner.SetActiveStyle(this);
			return this;
		}

		public DrawingContext End()
		{
			owner.SetActiveStyle((DrawingContext)activeStack.Pop());
			return this;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			disposed = true;
		}
	}
}
