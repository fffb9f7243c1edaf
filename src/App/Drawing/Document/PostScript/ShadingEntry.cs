using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using App.Core;
using App.Drawing.Charting;
using Reader.Drawing;
using Reader.Drawing.Colors;

namespace App.Drawing.Document.PostScript
{
	/// <summary>
	/// Writes one layer of a PostScript page or form with the operators of the procedure set
	/// (ProcSet.txt). Colours are set right before each painting operator from the graphics state,
	/// since PostScript has one current colour; fonts and images go to the PostScriptWriter as
	/// resources.
	/// </summary>
	internal class ShadingEntry : DrawingContext
	{
		private StringBuilder content = new StringBuilder();
		private PostScriptWriter writer;
		private int moveStart = -1, moveEnd = -1;
		private double left, bottom, right, top;
		private bool empty = true;
		private string name;

		public ShadingEntry(DocumentObject owner, PageOptions options, PostScriptWriter writer) : base(owner, options)
		{
			this.writer = writer;
		}

		public PageOptions Options
		{
			get { return key; }
		}

		private ShadingEntry Op(string op, params double[] values)
		{
			foreach (double value in values)
			{
				content.Append(Format(value));
				content.Append(' ');
			}
			content.Append(op);
			content.Append('\n');
			return this;
		}

		/// <summary>
		/// Numbers are written with at most the document's precision in decimals and no exponent.
		/// </summary>
		private string Format(double value)
		{
			string text = Math.Round(value, owner.Document.Precision).ToString("0.########", CultureInfo.InvariantCulture);
			return text == "-0" ? "0" : text;
		}

		private string Matrix(double[] m)
		{
			return "[" + Format(m[0]) + " " + Format(m[1]) + " " + Format(m[2]) + " " + Format(m[3]) + " " + Format(m[4]) + " " + Format(m[5]) + "]";
		}

		/// <summary>
		/// The box of the path built so far, for the gradients that fill it.
		/// </summary>
		private void Extend(double x, double y)
		{
			if (empty)
			{
				left = right = x;
				bottom = top = y;
				empty = false;
				return;
			}
			left = Math.Min(left, x);
			right = Math.Max(right, x);
			bottom = Math.Min(bottom, y);
			top = Math.Max(top, y);
		}

		public override DrawingContext MoveTo(double x, double y)
		{
			base.MoveTo(x, y);
			Extend(x, y);
			moveStart = content.Length;
			Op("m", x, y);
			moveEnd = content.Length;
			return this;
		}

		public override DrawingContext LineTo(double x, double y)
		{
			base.LineTo(x, y);
			Extend(x, y);
			return Op("l", x, y);
		}

		public override DrawingContext AppendCubicCurve(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			base.AppendCubicCurve(x1, y1, x2, y2, x3, y3);
			Extend(x1, y1);
			Extend(x2, y2);
			Extend(x3, y3);
			return Op("c", x1, y1, x2, y2, x3, y3);
		}

		public override DrawingContext ClosePath()
		{
			base.ClosePath();
			return Op("h");
		}

		public override DrawingContext AddRectangle(double x, double y, double width, double height)
		{
			base.MoveTo(x, y);
			Extend(x, y);
			Extend(x + width, y + height);
			return Op("re", x, y, width, height);
		}

		/// <summary>
		/// A path both filled and stroked is filled inside q and Q, which keep the path for the
		/// stroke. A clip takes effect at once, which paints the same as PDF's clip after painting.
		/// </summary>
		public override DrawingContext PaintPath(PageOptions2 mode)
		{
			if ((mode & PageOptions2.Readonly) != 0) Op("h");
			if ((mode & PageOptions2.Locked) != 0) Op("W*");
			else if ((mode & PageOptions2.Hidden) != 0) Op("W");
			bool fill = (mode & PageOptions2.Selectable) != 0, stroke = (mode & PageOptions2.Printable) != 0, evenOdd = (mode & PageOptions2.Archived) != 0;
			if (fill && stroke) Op("q");
			if (fill)
			{
				WriteColor(State.FillColor);
				Op(evenOdd ? "f*" : "f");
			}
			if (fill && stroke) Op("Q");
			if (stroke)
			{
				WriteColor(State.StrokeColor);
				Op("S");
			}
			if (!fill && !stroke) Op("n");
			empty = true;
			return this;
		}

		/// <summary>
		/// Gray, RGB and CMYK colours by their components; a gradient as a shading pattern placed
		/// on the path's box, a tiling pattern by its matrix.
		/// </summary>
		private void WriteColor(IColor color)
		{
			if (color is GradientBrush)
			{
				BoundingBox box = empty ? owner.Bounds : new BoundingBox(left, bottom, right, top);
				string gradient = writer.FindGradientName(ref color, box);
				if (gradient == null)
					gradient = writer.AddGradient((GradientBrush)color, box);
				content.Append("Shd_").Append(gradient).Append(' ').Append(Matrix(((GradientBrush.GradientPaint)color.Profile).Transform.Elements)).Append(" sh\n");
				return;
			}
			if (color is PatternColorSpace)
			{
				PatternColorSpace.PatternKind kind = (PatternColorSpace.PatternKind)color.Profile;
				string pattern = writer.FindPatternName(kind);
				if (pattern == null)
					pattern = writer.AddPattern(kind);
				content.Append("Ptrn_").Append(pattern).Append(' ').Append(Matrix(kind.Transform.Elements)).Append(" pm\n");
				return;
			}
			double[] c = color.Components;
			switch (c.Length)
			{
				case 1: Op("g", c); break;
				case 4: Op("k", c); break;
				default: Op("rg", color.ToRgb().Components); break;
			}
		}

		public override DrawingContext SaveState()
		{
			base.SaveState();
			return Op("q");
		}

		public override DrawingContext RestoreState()
		{
			base.RestoreState();
			return Op("Q");
		}

		public override DrawingContext SetTransform(AffineTransform matrix)
		{
			base.SetTransform(matrix);
			content.Append(Matrix(matrix.Elements)).Append(" cm\n");
			return this;
		}

		public override DrawingContext SetLineWidth(double width)
		{
			base.SetLineWidth(width);
			return Op("w", width);
		}

		public override DrawingContext SetLineCap(System.Drawing.Drawing2D.LineCap cap)
		{
			base.SetLineCap(cap);
			return Op("J", cap == System.Drawing.Drawing2D.LineCap.Round ? 1 : cap == System.Drawing.Drawing2D.LineCap.Square ? 2 : 0);
		}

		public override DrawingContext SetLineJoin(System.Drawing.Drawing2D.LineJoin join)
		{
			base.SetLineJoin(join);
			return Op("j", join == System.Drawing.Drawing2D.LineJoin.Round ? 1 : join == System.Drawing.Drawing2D.LineJoin.Bevel ? 2 : 0);
		}

		public override DrawingContext SetMiterLimit(double limit)
		{
			base.SetMiterLimit(limit);
			return Op("M", limit);
		}

		/// <summary>
		/// The image goes to the writer as 8-bit RGB samples, read once into a reusable stream;
		/// its alpha, when not fully opaque, becomes a 1-bit mask of the pixels more than half
		/// opaque.
		/// </summary>
		public override DrawingContext DrawImage(System.Drawing.Image image, BoundingBox bounds)
		{
			Bitmap bitmap = new Bitmap(image);
			int w = bitmap.Width, h = bitmap.Height, row = (w + 7) / 8;
			MemoryStream samples = new MemoryStream(w * h * 3);
			byte[] mask = new byte[row * h];
			bool opaque = true;
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					Color pixel = bitmap.GetPixel(x, y);
					samples.WriteByte(pixel.R);
					samples.WriteByte(pixel.G);
					samples.WriteByte(pixel.B);
					if (pixel.A >= 128)
						mask[y * row + x / 8] |= (byte)(0x80 >> (x % 8));
					if (pixel.A != 255)
						opaque = false;
				}
			bitmap.Dispose();
			string image2 = writer.AddImage(samples);
			Op("q");
			content.Append(Matrix(new double[] {bounds.Width, 0, 0, bounds.Height, bounds.Left, bounds.Bottom})).Append(" cm\n");
			content.Append(w).Append(' ').Append(h).Append(' ').Append(image2);
			if (opaque)
				content.Append(" di\n");
			else
				content.Append(' ').Append(writer.AddImage(new MemoryStream(mask))).Append(" dm\n");
			return Op("Q");
		}

		/// <summary>
		/// A form is drawn by the form resources of its layers, in key order.
		/// </summary>
		public override DrawingContext DrawForm(DocumentObject form)
		{
			PatternResource pattern = form as PatternResource;
			if (pattern == null)
				return this;
			pattern.BuildIndex();
			foreach (string resource in pattern.Index.Values)
				DrawResource(resource);
			return this;
		}

		/// <summary>
		/// Writes the text at the current point. A MoveTo right before it only places the text, so
		/// it is taken back out of the path. A TrueType face is a composite font resource shown by
		/// glyph index; a standard font is shown by its name in Latin-1.
		/// </summary>
		public override DrawingContext ShowText(string text)
		{
			IFontFace font = State.Text.Font;
			if (font == null || text.Length == 0)
				return this;
			if (content.Length == moveEnd)
				content.Length = moveStart;
			IFontFace face = font is DecoratedFont ? ((DecoratedFont)font).Parent : font;
			double size = State.Text.Size;
			string matrix = Matrix(new double[] {size * State.Text.Scale, 0, 0, size, 0, 0});
			string shown;
			if (face.Metrics is App.Model.FontInfo)
			{
				string resource = writer.FindFontName(face);
				if (resource == null)
					resource = writer.AddFont(face);
				content.Append('/').Append(resource).Append(' ').Append(matrix).Append(" Tf\n");
				StringBuilder glyphs = new StringBuilder("<");
				foreach (char c in text)
				{
					int glyph = font.GetGlyphIndex(c);
					font.TrySubset(glyph, false);
					glyphs.Append(Math.Max(glyph, 0).ToString("x4"));
				}
				shown = glyphs.Append('>').ToString();
			}
			else
			{
				content.Append('/').Append(face.PostScriptName).Append(' ').Append(matrix).Append(" Tfs\n");
				StringBuilder latin = new StringBuilder("(");
				foreach (char c in text)
				{
					if (c == '(' || c == ')' || c == '\\')
						latin.Append('\\').Append(c);
					else if (c >= 32 && c < 127)
						latin.Append(c);
					else
						latin.Append('\\').Append(Convert.ToString(c < 256 ? c : '?', 8).PadLeft(3, '0'));
				}
				shown = latin.Append(')').ToString();
			}
			PageOptions2 mode = State.Text.IsRenderModeSet ? State.Text.Mode : PageOptions2.Selectable;
			if ((mode & PageOptions2.Selectable) != 0)
			{
				WriteColor(State.FillColor);
				Op("Td", currentPoint.X, currentPoint.Y);
				content.Append(shown).Append(" Tj\n");
			}
			if ((mode & PageOptions2.Printable) != 0)
			{
				WriteColor(State.StrokeColor);
				Op("Td", currentPoint.X, currentPoint.Y);
				content.Append(shown).Append(" Tjs\n");
			}
			return this;
		}

		public override DrawingContext ShowText(ArrayList glyphs, ArrayList characters)
		{
			StringBuilder text = new StringBuilder();
			foreach (object c in characters) text.Append(Convert.ToChar(c));
			return ShowText(text.ToString());
		}

		/// <summary>
		/// Puts PostScript code into the layer as it is.
		/// </summary>
		public void WriteRaw(string code)
		{
			content.Append(code).Append('\n');
		}

		/// <summary>
		/// Draws a form resource of the writer by its name.
		/// </summary>
		public void DrawResource(string name)
		{
			content.Append(name).Append(" execform\n");
		}

		/// <summary>
		/// The name of this layer as a form resource of the writer, made on the first call.
		/// </summary>
		public string GetName()
		{
			if (name == null)
				name = writer.AddForm((MemoryStream)GetContent(), owner.Bounds);
			return name;
		}

		/// <summary>
		/// The layer's code, with the states still open closed at the end.
		/// </summary>
		public Stream GetContent()
		{
			StringBuilder text = new StringBuilder(content.ToString());
			for (int i = 0; i < Level; i++)
				text.Append("Q\n");
			// Latin-1 keeps the bytes of text strings as they are.
			return new MemoryStream(Encoding.GetEncoding(28591).GetBytes(text.ToString()));
		}

		public Stream GetStream()
		{
			return GetContent();
		}
	}
}
