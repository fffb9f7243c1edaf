using System;
using System.Collections;
using System.Text;
using System.Xml;
using App.Compression.Options;
using App.Core;
using App.Drawing.Charting;
using App.Model;
using Reader.Drawing;
using Reader.Drawing.Colors;

namespace App.Drawing.Document.Xps
{
	/// <summary>
	/// One layer of an XPS page or group, written as a Canvas of FixedPage markup. Coordinates are
	/// taken through the current transform into the canvas's own space (points, y up); a page's
	/// canvas turns that into page units. A clip opens a Canvas that stays open until the state it
	/// was made in is restored.
	/// </summary>
	internal class Form2 : DrawingContext
	{
		private LayerStream stream = new LayerStream();
		private XmlTextWriter formatter;
		private ResourceFactory resources;
		private StringBuilder data = new StringBuilder();
		private int clips;
		private Stack savedClips = new Stack();
		private bool finished;
		private BoundingBox pathBounds;

		public Form2(DocumentObject owner, PageOptions key) : base(owner, key)
		{
			formatter = new XmlTextWriter(stream, new UTF8Encoding(false));
			ApplyResources();
			formatter.WriteStartElement("Canvas");
			LayeredPage page = owner as LayeredPage;
			if (page != null)
			{
				BoundingBox box = page.MediaBox;
				formatter.WriteAttributeString("RenderTransform", NumberFormatter.ToString(new double[] {4.0 / 3, 0, 0, -4.0 / 3, -box.Left * 4 / 3, box.Top * 4 / 3}, Digits, ","));
			}
		}

		private int Digits
		{
			get { return owner.Document.Precision; }
		}

		public PageOptions ZOrder
		{
			get { return key; }
		}

		public new GroupElement Parent
		{
			get { return owner as GroupElement; }
		}

		public XmlTextWriter Formatter
		{
			get { return formatter; }
		}

		public LayerStream Stream
		{
			get { return stream; }
		}

		public ResourceFactory Resources
		{
			get { return resources; }
		}

		/// <summary>
		/// The current transform, from this canvas's drawing coordinates to its own space.
		/// </summary>
		public AffineTransform Matrix
		{
			get { return state.Transform; }
		}

		/// <summary>
		/// Takes the resource dictionary of the page or group that owns this canvas for what is
		/// drawn next.
		/// </summary>
		public void ApplyResources()
		{
			resources = owner is XpsPage ? ((XpsPage)owner).Resources : ((GroupElement)owner).Resources;
		}

		private void Point(double x, double y)
		{
			if (pathBounds == null)
				pathBounds = new BoundingBox(x, y, x, y);
			else
				pathBounds = new BoundingBox(Math.Min(pathBounds.Left, x), Math.Min(pathBounds.Bottom, y), Math.Max(pathBounds.Right, x), Math.Max(pathBounds.Top, y));
			state.Transform.Transform(ref x, ref y);
			NumberFormatter.Write(x, data, Digits);
			data.Append(',');
			NumberFormatter.Write(y, data, Digits);
			data.Append(' ');
		}

		public override DrawingContext MoveTo(double x, double y)
		{
			base.MoveTo(x, y);
			data.Append("M ");
			Point(x, y);
			return this;
		}

		public override DrawingContext LineTo(double x, double y)
		{
			base.LineTo(x, y);
			data.Append("L ");
			Point(x, y);
			return this;
		}

		public override DrawingContext AppendCubicCurve(double x1, double y1, double x2, double y2, double x3, double y3)
		{
			base.AppendCubicCurve(x1, y1, x2, y2, x3, y3);
			data.Append("C ");
			Point(x1, y1);
			Point(x2, y2);
			Point(x3, y3);
			return this;
		}

		public override DrawingContext ClosePath()
		{
			base.ClosePath();
			data.Append("Z ");
			return this;
		}

		/// <summary>
		/// The path is painted first; a clip then holds for what follows in the same state.
		/// </summary>
		public override DrawingContext PaintPath(PageOptions2 mode)
		{
			if ((mode & PageOptions2.Readonly) != 0)
				data.Append("Z ");
			string geometry = ((mode & PageOptions2.Archived) != 0 ? "F0 " : "F1 ") + data.ToString().TrimEnd();
			bool fill = (mode & PageOptions2.Selectable) != 0, stroke = (mode & PageOptions2.Printable) != 0;
			if (data.Length > 0 && (fill || stroke))
			{
				formatter.WriteStartElement("Path");
				formatter.WriteAttributeString("Data", geometry);
				if (fill)
					formatter.WriteAttributeString("Fill", Color(state.FillColor));
				if (stroke)
				{
					formatter.WriteAttributeString("Stroke", Color(state.StrokeColor));
					double scale = Math.Sqrt(Math.Abs(state.Transform.Determinant));
					formatter.WriteAttributeString("StrokeThickness", NumberFormatter.ToString(state.LineWidth * scale, Digits));
					formatter.WriteAttributeString("StrokeLineJoin", state.LineJoin == System.Drawing.Drawing2D.LineJoin.Round ? "Round" : state.LineJoin == System.Drawing.Drawing2D.LineJoin.Bevel ? "Bevel" : "Miter");
					string cap = state.LineCap == System.Drawing.Drawing2D.LineCap.Round ? "Round" : state.LineCap == System.Drawing.Drawing2D.LineCap.Square ? "Square" : "Flat";
					formatter.WriteAttributeString("StrokeStartLineCap", cap);
					formatter.WriteAttributeString("StrokeEndLineCap", cap);
					formatter.WriteAttributeString("StrokeMiterLimit", NumberFormatter.ToString(Math.Max(state.MiterLimit, 1), Digits));
				}
				formatter.WriteEndElement();
			}
			if ((mode & (PageOptions2.Hidden | PageOptions2.Locked)) != 0)
			{
				formatter.WriteStartElement("Canvas");
				formatter.WriteAttributeString("Clip", ((mode & PageOptions2.Locked) != 0 ? "F0 " : "F1 ") + data.ToString().TrimEnd());
				clips++;
			}
			data.Length = 0;
			pathBounds = null;
			return this;
		}

		/// <summary>
		/// A gradient is placed on the box of the path it fills. Brushes are given in drawing
		/// coordinates with the current transform as their own.
		/// </summary>
		private string Color(IColor color)
		{
			if (color is GradientBrush)
				color = ((GradientBrush)color).Resolve(pathBounds == null ? owner.Bounds : pathBounds, GradientBrush.DefaultMode);
			return resources[color, new AffineTransform(), Digits, state.Transform.Invert()];
		}

		public override DrawingContext SaveState()
		{
			base.SaveState();
			savedClips.Push(clips);
			clips = 0;
			return this;
		}

		public override DrawingContext RestoreState()
		{
			base.RestoreState();
			for (; clips > 0; clips--)
				formatter.WriteEndElement();
			clips = (int)savedClips.Pop();
			return this;
		}

		/// <summary>
		/// The image fills the box through an ImageBrush over the unit square, placed by the
		/// current transform; its top row goes to the top of the box.
		/// </summary>
		public override DrawingContext DrawImage(System.Drawing.Image image, BoundingBox bounds)
		{
			ImageResource resource = resources[image, bounds.Width, bounds.Height];
			AffineTransform place = state.Transform.Clone().Multiply(new AffineTransform(bounds.Width, 0, 0, -bounds.Height, bounds.Left, bounds.Top));
			formatter.WriteStartElement("Path");
			formatter.WriteAttributeString("Data", "M 0,0 L 1,0 1,1 0,1 Z");
			formatter.WriteAttributeString("RenderTransform", NumberFormatter.ToString(place.Elements, Digits, ","));
			formatter.WriteStartElement("Path.Fill");
			formatter.WriteStartElement("ImageBrush");
			formatter.WriteAttributeString("ImageSource", resource.FileName);
			formatter.WriteAttributeString("Viewbox", NumberFormatter.ToString(new double[] {0, 0, (int)(96 * bounds.Width / 72), (int)(96 * bounds.Height / 72)}, Digits, ","));
			formatter.WriteAttributeString("ViewboxUnits", "Absolute");
			formatter.WriteAttributeString("Viewport", "0,0,1,1");
			formatter.WriteAttributeString("ViewportUnits", "Absolute");
			formatter.WriteEndElement();
			formatter.WriteEndElement();
			formatter.WriteEndElement();
			return this;
		}

		/// <summary>
		/// Glyphs at the current point in an embedded TrueType face. A face with no font file (a
		/// standard font) cannot go into the package: the text is left out with a warning.
		/// </summary>
		public override DrawingContext ShowText(string text)
		{
			IFontFace font = state.Text.Font;
			if (font == null || text.Length == 0)
				return this;
			IFontFace face = font is DecoratedFont ? ((DecoratedFont)font).Parent : font;
			if (!(face is FontDefinition))
			{
				owner.Document.Recorder.Warnings.Add(new Warning("Font '" + face.PostScriptName + "' has no font file to embed in XPS; the text is left out.", "XPS"));
				return this;
			}
			FontResource resource = resources[face];
			StringBuilder indices = new StringBuilder();
			foreach (char c in text)
			{
				int glyph = Math.Max(font.GetGlyphIndex(c), 0);
				face.TrySubset(glyph, false);
				if (indices.Length > 0)
					indices.Append(';');
				indices.Append(glyph);
			}
			AffineTransform place = state.Transform.Clone().Multiply(new AffineTransform(state.Text.Scale, 0, 0, -1, currentPoint.X, currentPoint.Y));
			formatter.WriteStartElement("Glyphs");
			formatter.WriteAttributeString("Fill", Color(state.FillColor));
			formatter.WriteAttributeString("FontUri", resource.FileName);
			formatter.WriteAttributeString("FontRenderingEmSize", NumberFormatter.ToString(state.Text.Size, Digits));
			formatter.WriteAttributeString("OriginX", "0");
			formatter.WriteAttributeString("OriginY", "0");
			formatter.WriteAttributeString("RenderTransform", NumberFormatter.ToString(place.Elements, Digits, ","));
			formatter.WriteAttributeString("UnicodeString", text.StartsWith("{") ? "{}" + text : text);
			formatter.WriteAttributeString("Indices", indices.ToString());
			formatter.WriteEndElement();
			return this;
		}

		public override DrawingContext ShowText(ArrayList glyphs, ArrayList characters)
		{
			StringBuilder text = new StringBuilder();
			foreach (object c in characters) text.Append(Convert.ToChar(c));
			return ShowText(text.ToString());
		}

		/// <summary>
		/// Draws a canvas of a group onto bounds through a VisualBrush of this canvas's resources;
		/// the page then also relates to the fonts and images the group uses.
		/// </summary>
		public void DrawGroup(Form2 form, BoundingBox bounds)
		{
			form.Finish();
			VisualBrushResource brush = resources[form];
			foreach (object used in form.Resources.usedResources.Keys)
				resources.usedResources[used] = true;
			BoundingBox rectangle = form.Parent.Rectangle;
			AffineTransform place = state.Transform.Clone().Multiply(AffineTransform.BetweenRects(rectangle, bounds));
			formatter.WriteStartElement("Path");
			formatter.WriteAttributeString("Data", NumberFormatter.FormatPath(rectangle, Digits));
			formatter.WriteAttributeString("RenderTransform", NumberFormatter.ToString(place.Elements, Digits, ","));
			formatter.WriteAttributeString("Fill", "{StaticResource " + brush.FileName + "}");
			formatter.WriteEndElement();
		}

		/// <summary>
		/// A form is drawn by the canvases of its group, each over the group's own box.
		/// </summary>
		public override DrawingContext DrawForm(DocumentObject form)
		{
			GroupElement group = form as GroupElement;
			if (group != null)
				foreach (Form2 canvas in group.Children)
					DrawGroup(canvas, group.Rectangle);
			return this;
		}

		/// <summary>
		/// Closes the clips still open and the canvas itself; nothing is drawn after this.
		/// </summary>
		public void Finish()
		{
			if (finished)
				return;
			finished = true;
			while (savedClips.Count > 0)
			{
				for (; clips > 0; clips--)
					formatter.WriteEndElement();
				clips = (int)savedClips.Pop();
			}
			for (; clips > 0; clips--)
				formatter.WriteEndElement();
			formatter.WriteEndElement();
			formatter.Flush();
		}

		/// <summary>
		/// Writes the finished canvas into the open page entry of the package.
		/// </summary>
		public void Save(ZipOutputStream zip, string path)
		{
			Finish();
			stream.Access = AccessMode.Read;
			stream.Position = 0;
			stream.WriteTo(zip);
		}
	}
}
