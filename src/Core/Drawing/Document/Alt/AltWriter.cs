/*
 * Turns an AltDocument into indented XML by overriding the hooks of DocumentWriter. WriteDocument
 * sets up the shared writer and opens the root element, then calls the base ProcessDocument, which
 * calls back into the Process overrides here. Each override writes one element into that writer,
 * and some call the base method between their start and end tags so that the nested output lands
 * inside them. The private Format helpers write every number in invariant culture, rounded to four
 * decimals, so the output does not depend on the machine's locale.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using App.Core;
using App.Drawing.Charting;
using App.Drawing.Document;
using App.Drawing.Document.Layout;
using Reader.Drawing;
using Reader.Drawing.Colors;
using Toolkit.Drawing.Images;
using Core.Drawing.Document.Alt.Graphics;
using Core.Drawing.Document.Alt.Resources;

namespace Core.Drawing.Document.Alt
{
	/// <summary>
	/// Writes the alternate document as XML: an alt-document element with the shared resources
	/// (fonts, images, colour spaces, shapes, groups, patterns, layers), then one page element
	/// each, holding the recorded states, paths, text and images, then the named destinations.
	/// Device colours are written in place (#rrggbb, gray(g), cmyk(c m y k)), other colours by
	/// their resource name. Fonts and images carry their data (base64) or path as the output
	/// options ask.
	/// </summary>
	internal class AltWriter : DocumentWriter
	{
		/// <summary>
		/// Holds no writer until WriteDocument assigns one, and every Process override writes
		/// through it, so those overrides only work while WriteDocument is running.
		/// </summary>
		private XmlTextWriter xml;

		public AltWriter (AltDocument document) : base (document)
		{
		}

		/// <summary>
		/// The stream is left open.
		/// </summary>
		public override void WriteDocument (Stream output)
		{
			// UTF8Encoding(false) means no byte order mark is written at the start of the stream.
			xml = new XmlTextWriter (output, new UTF8Encoding (false));
			xml.Formatting = Formatting.Indented;
			xml.Indentation = 1;
			xml.IndentChar = '\t';
			xml.WriteStartDocument ();
			xml.WriteStartElement ("alt-document");
			xml.WriteAttributeString ("version", "1.0");
			xml.WriteAttributeString ("pages", document.Children.Count.ToString (CultureInfo.InvariantCulture));
			// The root element stays open while the base class walks the document, so everything
			// the hooks write is nested inside alt-document.
			ProcessDocument ();
			xml.WriteEndElement ();
			xml.WriteEndDocument ();
			// The writer is flushed rather than closed, because closing an XmlTextWriter also
			// closes the stream beneath it.
			xml.Flush ();
		}

		#region Resources

		protected override void ProcessResources ()
		{
			xml.WriteStartElement ("resources");
			// The base call sits between the start and end tags, so every resource element it
			// triggers is nested inside resources.
			base.ProcessResources ();
			xml.WriteEndElement ();
		}

		protected override void ProcessShapeResource (IFontFace font, ShapeResource resource)
		{
			xml.WriteStartElement ("font");
			xml.WriteAttributeString ("name", resource.Name);
			xml.WriteAttributeString ("postscript-name", font.PostScriptName);
			xml.WriteAttributeString ("full-name", font.FullName);
			xml.WriteAttributeString ("weight", font.Weight.ToString (CultureInfo.InvariantCulture));
			xml.WriteAttributeString ("style", font.Style.ToString ().ToLower ());
			// The path is written only when the option asks for it and the path is non-empty.
			if (document.OutputOptions.EmbedSystemFontPaths && font.Path != null && font.Path.Length > 0)
				xml.WriteAttributeString ("path", font.Path);

			StringBuilder characters = new StringBuilder ();
			// Each key of the Characters table is cast to a char and appended in the order the
			// table enumerates it; for example, keys 65 and 66 give "AB".
			foreach (int character in resource.Characters.Keys)
				characters.Append ((char) character);
			xml.WriteElementString ("characters", characters.ToString ());

			if (document.OutputOptions.EmbedSystemFonts && font.IsEmbedded)
			{
				MemoryStream data = new MemoryStream ();
				font.WriteTo (data, true);
				if (data.Length > 0)
				{
					xml.WriteStartElement ("data");
					xml.WriteAttributeString ("subset", font.IsSubset ? "true" : "false");
					// GetBuffer returns the stream's internal array, which can be longer than what
					// was written, so only data.Length bytes are encoded. When the font writes
					// nothing, no data element appears.
					xml.WriteBase64 (data.GetBuffer (), 0, (int) data.Length);
					xml.WriteEndElement ();
				}
			}
			xml.WriteEndElement ();
		}

		protected override void ProcessImageResource (System.Drawing.Image image, ImageResource resource)
		{
			xml.WriteStartElement ("image");
			xml.WriteAttributeString ("name", resource.Name);
			xml.WriteAttributeString ("width", resource.Width.ToString (CultureInfo.InvariantCulture));
			xml.WriteAttributeString ("height", resource.Height.ToString (CultureInfo.InvariantCulture));
			if (document.OutputOptions.EmbedImages)
			{
				MemoryStream data = new MemoryStream ();
				// The bitmap is always re-encoded as PNG, whatever its source format. Without
				// EmbedImages, the element carries only the name and the size.
				resource.Bitmap.Save (data, System.Drawing.Imaging.ImageFormat.Png);
				xml.WriteAttributeString ("format", "png");
				xml.WriteBase64 (data.GetBuffer (), 0, (int) data.Length);
			}
			xml.WriteEndElement ();
		}

		protected override void ProcessGradient (GradientBrush gradient, ColorResource resource)
		{
			GradientBrush.GradientPaint paint = (GradientBrush.GradientPaint) gradient.Profile;
			// The type of B decides the element: a RadialBounds makes a radial gradient with a
			// radius, and anything else makes a linear one.
			RadialBounds radial = paint.B as RadialBounds;
			xml.WriteStartElement (radial != null ? "radial-gradient" : "linear-gradient");
			xml.WriteAttributeString ("name", resource.Name);
			xml.WriteAttributeString ("from", Format (paint.A.PosX) + " " + Format (paint.A.PosY));
			xml.WriteAttributeString ("to", Format (paint.B.PosX) + " " + Format (paint.B.PosY));
			if (radial != null)
				xml.WriteAttributeString ("radius", Format (radial.Radius));
			xml.WriteAttributeString ("spread", paint.Spread.ToString ().ToLower ());
			// The matrix is left out when it is the identity, here and in the other writers.
			if (!paint.Transform.IsIdentity)
				xml.WriteAttributeString ("matrix", Format (paint.Transform));
			foreach (GradientBrush.GradientStop stop in paint.GetStops ())
			{
				xml.WriteStartElement ("stop");
				xml.WriteAttributeString ("offset", Format (stop.Offset));
				// FormatColor is used for the stops, so device colours appear inline and other
				// colours appear by their resource name.
				xml.WriteAttributeString ("color", FormatColor (stop.Out));
				xml.WriteEndElement ();
			}
			xml.WriteEndElement ();
		}

		protected override void ProcessPattern (PatternColorSpace pattern, ColorResource resource)
		{
			PatternColorSpace.PatternKind kind = (PatternColorSpace.PatternKind) pattern.Profile;
			xml.WriteStartElement ("pattern-color");
			xml.WriteAttributeString ("name", resource.Name);
			xml.WriteAttributeString ("bounds", Format (kind.Document.Bounds));
			if (!kind.Transform.IsIdentity)
				xml.WriteAttributeString ("matrix", Format (kind.Transform));
			ProcessPlacements (kind.Document.Layers);
			xml.WriteEndElement ();
		}

		protected override void ProcessIccColor (IccBasedColorSpace color, ColorResource resource, IDictionary colorSpaces)
		{
			IccBasedColorSpace.IccBasedKind profile = (IccBasedColorSpace.IccBasedKind) color.Profile;
			xml.WriteStartElement ("icc-color");
			xml.WriteAttributeString ("name", resource.Name);
			if (document.OutputOptions.EmbedIccProfilePaths && profile.Path != null)
				xml.WriteAttributeString ("profile", profile.Path);
			xml.WriteAttributeString ("components", Format (color.Components));
			xml.WriteAttributeString ("fallback", FormatColor (color.BaseSpace));
			// The profile bytes become base64 text content only when the option is set and the
			// file exists; otherwise the element has only its attributes.
			if (document.OutputOptions.EmbedIccProfiles && profile.Path != null && File.Exists (profile.Path))
			{
				byte[] data = File.ReadAllBytes (profile.Path);
				xml.WriteBase64 (data, 0, data.Length);
			}
			xml.WriteEndElement ();
		}

		protected override void ProcessSpotColor (SpotColorSpace color, ColorResource resource)
		{
			xml.WriteStartElement ("spot-color");
			xml.WriteAttributeString ("name", resource.Name);
			xml.WriteAttributeString ("colorant", color.SpotName);
			xml.WriteAttributeString ("tint", Format (color.Tint));
			xml.WriteAttributeString ("fallback", FormatColor (color.BaseSpace));
			xml.WriteEndElement ();
		}

		/// <summary>
		/// A group lists the shapes of its layers that are placed elsewhere.
		/// </summary>
		protected override void ProcessGroup (AltGroup group, ImageResource resource)
		{
			xml.WriteStartElement ("group");
			xml.WriteAttributeString ("name", resource.Name);
			xml.WriteAttributeString ("bounds", Format (group.Bounds));
			foreach (AltGraphicsBuilder builder in group.Layers)
			{
				// A layer is skipped when the Shapes lookup does not yield an ImageResource, so
				// the group lists only the layers that have a shape name to refer to.
				ImageResource shape = document.Resources.Shapes[builder] as ImageResource;
				if (shape == null)
					continue;
				xml.WriteStartElement ("layer");
				xml.WriteAttributeString ("shape", shape.Name);
				xml.WriteEndElement ();
			}
			xml.WriteEndElement ();
		}

		protected override void ProcessBuilder (AltGraphicsBuilder builder, ImageResource resource)
		{
			xml.WriteStartElement ("shape");
			xml.WriteAttributeString ("name", resource.Name);
			xml.WriteAttributeString ("bounds", Format (resource.Bounds));
			// The builder's recorded content is written by the base class while the shape element
			// is open, so it becomes the shape's children.
			ProcessPlacement (builder);
			xml.WriteEndElement ();
		}

		protected override void ProcessImageRef (PageRegion region, ImageRefResource resource)
		{
			xml.WriteStartElement ("pattern");
			xml.WriteAttributeString ("name", resource.Name);
			xml.WriteAttributeString ("bounds", Format (region.Region));
			ProcessPlacements (region.Document.Layers);
			xml.WriteEndElement ();
		}

		protected override void ProcessContentElement (ChoiceItem item, TextResource resource)
		{
			xml.WriteStartElement ("layer");
			xml.WriteAttributeString ("name", resource.Name);
			xml.WriteAttributeString ("title", item.Name);
			// The flag is written as the text "true" or "false" from item.Show.
			xml.WriteAttributeString ("visible", item.Show ? "true" : "false");
			xml.WriteEndElement ();
		}

		#endregion Resources

		#region Pages

		protected override void ProcessPage (AltPage page)
		{
			xml.WriteStartElement ("page");
			xml.WriteAttributeString ("index", page.Index.ToString (CultureInfo.InvariantCulture));
			xml.WriteAttributeString ("bounds", Format (page.MediaBox));
			// The base call runs while the page element is open, so the page's states, paths, text
			// and links land inside it.
			base.ProcessPage (page);
			xml.WriteEndElement ();
		}

		/// <summary>
		/// The links of the page: an outline of four points and an "ID" (a destination inside the
		/// document) or a "URI".
		/// </summary>
		protected override void ProcessPageChildren (AltPage page, IList layers)
		{
			foreach (PageObject link in layers)
			{
				xml.WriteStartElement ("link");
				BoundsTransform area = link.Position;
				// Eight numbers, one x y pair per corner in the order 1 to 4, so the area can
				// describe a rotated outline rather than only a box.
				xml.WriteAttributeString ("area", Format (new double[] {area.X1, area.Y1, area.X2, area.Y2, area.X3, area.Y3, area.X4, area.Y4}));
				// ID wins over URI; a link that has neither gets only its area.
				if (link.Properties["ID"] != null)
					xml.WriteAttributeString ("destination", (string) link.Properties["ID"]);
				else if (link.Properties["URI"] != null)
					xml.WriteAttributeString ("uri", (string) link.Properties["URI"]);
				xml.WriteEndElement ();
			}
		}

		protected internal override void ProcessState (GraphicsState state)
		{
			xml.WriteStartElement ("state");
			// Each attribute appears only when it is set. The base call then writes the state's
			// content inside this element, so states nest as they were recorded.
			if (state.Matrix != null)
				xml.WriteAttributeString ("matrix", Format (state.Matrix));
			if (state.ClipPath != null)
				xml.WriteAttributeString ("clip", FormatPath (state.ClipPath));
			if (state.Marker != null)
				xml.WriteAttributeString ("layer", state.Marker.Name);
			if (state.Pattern != null)
				xml.WriteAttributeString ("pattern", state.Pattern.Name);
			base.ProcessState (state);
			xml.WriteEndElement ();
		}

		protected internal override void ProcessPath (PathElement path)
		{
			xml.WriteStartElement ("path");
			xml.WriteAttributeString ("d", FormatPath (path.Data));
			if (path.Fill != null)
			{
				xml.WriteAttributeString ("fill", FormatColor (path.Fill.Color));
				// An even-odd fill is marked explicitly; when fill-rule is absent, the other rule
				// applies.
				if (path.EvenOdd)
					xml.WriteAttributeString ("fill-rule", "evenodd");
			}
			if (path.Stroke != null)
			{
				xml.WriteAttributeString ("stroke", FormatColor (path.Stroke.Color));
				xml.WriteAttributeString ("line-width", Format (path.LineWidth));
				// Only Round and Square caps are named; any other cap writes no attribute.
				if (path.LineCap == System.Drawing.Drawing2D.LineCap.Round || path.LineCap == System.Drawing.Drawing2D.LineCap.Square)
					xml.WriteAttributeString ("line-cap", path.LineCap.ToString ().ToLower ());
				// Round and Bevel joins are named; any other join writes the miter limit instead,
				// for example miter-limit="10".
				if (path.LineJoin == System.Drawing.Drawing2D.LineJoin.Round || path.LineJoin == System.Drawing.Drawing2D.LineJoin.Bevel)
					xml.WriteAttributeString ("line-join", path.LineJoin.ToString ().ToLower ());
				else
					xml.WriteAttributeString ("miter-limit", Format (path.MiterLimit));
				// The dash attributes are written only when the pattern has a non-zero entry; see
				// IsDashed.
				if (IsDashed (path.DashPattern))
				{
					xml.WriteAttributeString ("dash", Format (path.DashPattern));
					xml.WriteAttributeString ("dash-phase", Format (path.DashPhase));
				}
			}
			xml.WriteEndElement ();
		}

		protected internal override void ProcessText (GraphicsBlock text)
		{
			xml.WriteStartElement ("text");
			xml.WriteAttributeString ("x", Format (text.Origin.X));
			xml.WriteAttributeString ("y", Format (text.Origin.Y));
			xml.WriteAttributeString ("font", text.Font.Name);
			xml.WriteAttributeString ("size", Format (text.Size));
			if (text.Scale != 1)
				xml.WriteAttributeString ("scale", Format (text.Scale));
			if (text.Rotation != 0)
				xml.WriteAttributeString ("rotate", (text.Rotation * 90).ToString (CultureInfo.InvariantCulture));
			if (text.Spacing != null)
				xml.WriteAttributeString ("spacing", Format (text.Spacing));
			if (text.Fill != null)
				xml.WriteAttributeString ("fill", FormatColor (text.Fill.Color));
			if (text.Stroke != null)
				xml.WriteAttributeString ("stroke", FormatColor (text.Stroke.Color));
			StringBuilder glyphs = new StringBuilder ();
			foreach (int glyph in text.Glyphs)
				glyphs.Append (glyphs.Length > 0 ? " " : "").Append (glyph.ToString (CultureInfo.InvariantCulture));
			xml.WriteAttributeString ("glyphs", glyphs.ToString ());
			// The text goes in as content after every attribute, because writing content closes
			// the start tag.
			xml.WriteString (text.Text);
			xml.WriteEndElement ();
		}

		/// <summary>
		/// A raster image is drawn into its box; a shape (form) is mapped from its own bounds onto
		/// the box.
		/// </summary>
		protected internal override void ProcessImage (ImageElement image)
		{
			// The element name follows the resource: a bitmap gives image, and a resource without
			// one gives use.
			xml.WriteStartElement (image.Resource.Bitmap != null ? "image" : "use");
			xml.WriteAttributeString ("ref", image.Resource.Name);
			xml.WriteAttributeString ("bounds", Format (image.Bounds));
			xml.WriteEndElement ();
		}

		#endregion Pages

		#region Document

		protected override void ProcessNamedItems (IDictionary namedItems)
		{
			// An empty table writes no destinations element at all. Entries with no positions are
			// skipped, and only the first position of each is written.
			if (namedItems.Count == 0)
				return;
			xml.WriteStartElement ("destinations");
			foreach (DictionaryEntry entry in namedItems)
			{
				PagePosition[] positions = (PagePosition[]) entry.Value;
				if (positions.Length == 0)
					continue;
				xml.WriteStartElement ("destination");
				xml.WriteAttributeString ("name", (string) entry.Key);
				xml.WriteAttributeString ("page", positions[0].Page.Index.ToString (CultureInfo.InvariantCulture));
				xml.WriteAttributeString ("bounds", Format (positions[0].Position));
				xml.WriteEndElement ();
			}
			xml.WriteEndElement ();
		}

		#endregion Document

		#region Formatting

		internal static bool IsDashed (double[] pattern)
		{
			// A null pattern, or one made of zeros only, counts as solid: {0, 0} gives false and
			// {3, 2} gives true.
			if (pattern == null)
				return false;
			foreach (double value in pattern)
				if (value != 0)
					return true;
			return false;
		}

		private static string Format (double value)
		{
			// The value is rounded to four places and trailing zeros are dropped; for example,
			// 1.23456 gives "1.2346" and 2.5 gives "2.5". A tiny negative such as -0.00001 rounds
			// to negative zero, which can print as "-0", so that text is mapped to "0".
			string text = Math.Round (value, 4).ToString ("0.####", CultureInfo.InvariantCulture);
			return text == "-0" ? "0" : text;
		}

		private static string Format (double[] values)
		{
			StringBuilder text = new StringBuilder ();
			foreach (double value in values)
				text.Append (text.Length > 0 ? " " : "").Append (Format (value));
			return text.ToString ();
		}

		private static string Format (BoundingBox box)
		{
			// The box is written as left, bottom, right, top.
			return Format (new double[] {box.Left, box.Bottom, box.Right, box.Top});
		}

		private static string Format (AffineTransform matrix)
		{
			return Format (matrix.Elements);
		}

		/// <summary>
		/// SVG-like path data: M, L, C, Z, and R x y w h for a rectangle.
		/// </summary>
		private static string FormatPath (PathElement.PathData path)
		{
			StringBuilder text = new StringBuilder ();
			foreach (PathElement.PathData.Segment segment in path.Segments)
			{
				if (text.Length > 0)
					text.Append (' ');
				// Segment kinds "m", "l", "c" and "re" become M, L, C and R; any other kind
				// becomes Z. The values follow the letter, so a rectangle gives "R 0 0 10 5" and a
				// close with no values gives just "Z".
				switch (segment.Kind)
				{
					case "m": text.Append ('M'); break;
					case "l": text.Append ('L'); break;
					case "c": text.Append ('C'); break;
					case "re": text.Append ('R'); break;
					default: text.Append ('Z'); break;
				}
				if (segment.Values.Length > 0)
					text.Append (' ').Append (Format (segment.Values));
			}
			return text.ToString ();
		}

		private string FormatColor (IColor color)
		{
			// Only the three device profiles are written in place, and the name of the profile
			// picks the cast.
			switch (color.Profile.Name)
			{
				case "DeviceRGB":
					RgbColor rgb = (RgbColor) color;
					// For example, RGB (1, 0.5, 0) becomes 255, 128 and 0, which is written as
					// #ff8000.
					return string.Format ("#{0:x2}{1:x2}{2:x2}", ToByte (rgb.R), ToByte (rgb.G), ToByte (rgb.B));
				case "DeviceGray":
					return "gray(" + Format (((GrayColorSpace) color).G) + ")";
				case "DeviceCMYK":
					return "cmyk(" + Format (color.Components) + ")";
			}
			// Any other colour is looked up in the document's resources and written by that
			// resource's name.
			return document.Resources[color].Name;
		}

		private static int ToByte (double component)
		{
			// Components are clamped to the range 0 to 1 before scaling, so 1.2 gives 255 and -0.1
			// gives 0.
			return (int) Math.Round (Math.Max (0, Math.Min (1, component)) * 255);
		}

		#endregion Formatting
	}
}
