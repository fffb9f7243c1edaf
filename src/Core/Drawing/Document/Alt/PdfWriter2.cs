/*
 * Writes an AltDocument as a PDF 1.5 file whose body objects are numbered as they are written,
 * with each object's byte offset recorded for the cross-reference table. WriteDocument writes the
 * header and runs ProcessDocument, during which the overrides below write fonts, images, shadings,
 * patterns, forms, layers, pages and links, and file each resource's name with its object number
 * or inline value in the sorted name lists. After that it writes the shared resource dictionary,
 * the page tree and the catalog under their fixed numbers 3, 2 and 1, then the trailer. The
 * content field is the operator buffer of the page, form or pattern being built; nested forms and
 * patterns swap it and restore it.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using App.Core;
using App.Drawing.Charting;
using App.Drawing.Document;
using App.Drawing.Document.Layout;
using App.Drawing.Surfaces;
using Reader.Drawing;
using Reader.Drawing.Colors;
using Toolkit.Drawing.Images;
using Core.Drawing.Document.Alt.Graphics;
using Core.Drawing.Document.Alt.Resources;
using Core.Drawing.Pdf.Alt;

namespace Core.Drawing.Document.Alt
{
	/// <summary>
	/// Writes the alternate document straight to a PDF file through PdfStreamWriter. All pages and
	/// forms share one resource dictionary (object 3) named as the resource set names them: fonts
	/// F, images Im and forms Fm as XObjects, patterns P, colours C (shadings, patterns, colour
	/// spaces), layers OC. Each recorded element is written inside its own q/Q, so it sets the
	/// colours and line style it was drawn with; states nest as q/Q with their matrix, clip,
	/// marked content and pattern. Standard fonts are named only; other fonts are simple TrueType
	/// fonts in WinAnsiEncoding, embedded when the output options say so.
	/// </summary>
	internal class PdfWriter2 : DocumentWriter
	{
		/// <summary>
		/// Numbers 1 to 3 are set aside because these objects can only be written once every page
		/// and resource is known; nextObject therefore starts at 4.
		/// </summary>
		private const int CatalogObject = 1;
		private const int PagesObject = 2;
		private const int ResourcesObject = 3;

		/// <summary>
		/// position counts the bytes already handed to the output; together with the writer's
		/// buffered Length it gives the offset of the next byte.
		/// </summary>
		private Stream output;
		private long position;
		private PdfStreamWriter file;
		/// <summary>
		/// Content is buffered apart from the file, so objects such as forms can be written to the
		/// file while a page's operators are still being collected.
		/// </summary>
		private PdfStreamWriter content;
		/// <summary>
		/// Maps each object number to its byte offset, which WriteTrailer reads back.
		/// </summary>
		private Hashtable offsets = new Hashtable ();
		private int nextObject = ResourcesObject + 1;

		private ArrayList pageObjects = new ArrayList ();
		private Hashtable pageNumbers = new Hashtable ();
		/// <summary>
		/// Each list maps a resource name to an object number (an int) or to an inline PDF value (a
		/// string). WriteNames accepts both forms.
		/// </summary>
		private SortedList fonts = new SortedList ();
		private SortedList xobjects = new SortedList ();
		private SortedList patterns = new SortedList ();
		private SortedList shadings = new SortedList ();
		private SortedList colorSpaces = new SortedList ();
		private SortedList properties = new SortedList ();
		/// <summary>
		/// Object numbers of the layers whose items are not shown; the catalog lists them under
		/// /OFF.
		/// </summary>
		private ArrayList hiddenLayers = new ArrayList ();
		/// <summary>
		/// Ordinal order keeps the destination names sorted by character code, as a PDF name tree
		/// requires.
		/// </summary>
		private SortedList destinations = new SortedList (StringComparer.Ordinal);
		/// <summary>
		/// Pattern names of the enclosing pattern states. The top one replaces every fill colour
		/// (see WriteFill).
		/// </summary>
		private Stack fillPatterns = new Stack ();

		public PdfWriter2 (AltDocument document) : base (document)
		{
		}

		/// <summary>
		/// The stream is left open.
		/// </summary>
		public override void WriteDocument (Stream output)
		{
			this.output = output;
			file = new PdfStreamWriter (output);
			file.Write ("%PDF-1.5");
			file.WriteNewLine ();
			file.Write ('%');
			// A comment of bytes above 127 on the second line, which PDF suggests so that tools
			// treat the file as binary.
			file.Write (new byte[] {0xE2, 0xE3, 0xCF, 0xD3});
			file.WriteNewLine ();
			Emit ();

			// Every body object is written before this call returns, so the name lists and the
			// page list are complete for the objects below.
			ProcessDocument ();

			BeginObject (ResourcesObject);
			file.Write ("<< /ProcSet [/PDF /Text /ImageB /ImageC /ImageI]");
			// Categories with no entries are left out by WriteNames.
			WriteNames ("/Font", fonts);
			WriteNames ("/XObject", xobjects);
			WriteNames ("/Pattern", patterns);
			WriteNames ("/Shading", shadings);
			WriteNames ("/ColorSpace", colorSpaces);
			WriteNames ("/Properties", properties);
			file.Write (" >>");
			EndObject ();

			BeginObject (PagesObject);
			file.Write ("<< /Type /Pages /Count ");
			file.Write (pageObjects.Count);
			file.Write (" /Kids [");
			// Kids follow the order in which ProcessPage numbered the pages.
			foreach (int page in pageObjects)
				WriteReference (page);
			file.Write ("] >>");
			EndObject ();

			BeginObject (CatalogObject);
			file.Write ("<< /Type /Catalog /Pages 2 0 R");
			if (destinations.Count > 0)
			{
				file.Write (" /Names << /Dests << /Names [");
				foreach (DictionaryEntry entry in destinations)
				{
					WriteString ((string) entry.Key);
					file.WriteSpace ();
					file.Write ((string) entry.Value);
				}
				file.Write ("] >> >>");
			}
			if (properties.Count > 0)
			{
				file.Write (" /OCProperties << /OCGs [");
				foreach (int layer in properties.Values)
					WriteReference (layer);
				file.Write ("] /D << /Order [");
				foreach (int layer in properties.Values)
					WriteReference (layer);
				file.Write ("] /OFF [");
				foreach (int layer in hiddenLayers)
					WriteReference (layer);
				file.Write ("] >> >>");
			}
			file.Write (" >>");
			EndObject ();

			WriteTrailer ();
		}

		#region File

		private int NewObject ()
		{
			return nextObject++;
		}

		private void BeginObject (int number)
		{
			// The offset is taken before the "n 0 obj" line, where the cross-reference entry must
			// point.
			offsets[number] = position + file.Length;
			file.Write (number);
			file.Write (" 0 obj");
			file.WriteNewLine ();
		}

		private void EndObject ()
		{
			file.WriteNewLine ();
			file.Write ("endobj");
			file.WriteNewLine ();
			Emit ();
		}

		/// <summary>
		/// Hands the buffered bytes to the output, keeping count of the file offset.
		/// </summary>
		private void Emit ()
		{
			// The buffered length is added before the flush, so position still equals the offset
			// of the next byte once the buffer has been handed on.
			position += file.Length;
			file.Flush ();
		}

		/// <summary>
		/// A stream object; dictionary holds the entries besides /Length.
		/// </summary>
		private void WriteStream (int number, string dictionary, byte[] data)
		{
			BeginObject (number);
			file.Write ("<< ");
			file.Write (dictionary);
			file.Write (" /Length ");
			// /Length is the raw byte count; no filter is applied, so the data goes out as it is.
			file.Write (data.Length);
			file.Write (" >>");
			file.WriteNewLine ();
			file.Write ("stream");
			file.WriteNewLine ();
			file.Write (data);
			file.WriteNewLine ();
			file.Write ("endstream");
			EndObject ();
		}

		private void WriteReference (int number)
		{
			file.Write (number);
			file.Write (" 0 R ");
		}

		private void WriteNames (string category, SortedList names)
		{
			if (names.Count == 0)
				return;
			file.Write (" ");
			file.Write (category);
			file.Write (" <<");
			foreach (DictionaryEntry entry in names)
			{
				file.Write (" /");
				file.Write ((string) entry.Key);
				file.WriteSpace ();
				// Ints are indirect references; strings such as colour space arrays are written
				// inline.
				if (entry.Value is int)
					WriteReference ((int) entry.Value);
				else
					file.Write ((string) entry.Value);
			}
			file.Write (" >>");
		}

		/// <summary>
		/// A literal string of Latin-1 text; other characters become '?'.
		/// </summary>
		private void WriteString (string text)
		{
			file.Write ('(');
			foreach (char c in text)
				WriteStringByte (file, c < 256 ? (byte) c : (byte) '?');
			file.Write (')');
		}

		private static void WriteStringByte (PdfStreamWriter writer, byte b)
		{
			// Parentheses and backslash are escaped so that the literal string stays balanced. CR
			// and LF become \r and \n, so a line end inside the string is not changed when the
			// file is read.
			if (b == '(' || b == ')' || b == '\\')
				writer.Write ('\\');
			if (b == '\r' || b == '\n')
			{
				writer.Write ('\\');
				writer.Write (b == '\r' ? 'r' : 'n');
			}
			else
				writer.Write (new byte[] {b});
		}

		private void WriteTrailer ()
		{
			// The last EndObject emitted everything, so position is now the offset of "xref",
			// which startxref must give.
			long xref = position;
			file.Write ("xref");
			file.WriteNewLine ();
			file.Write ("0 ");
			// A single subsection covering objects 0 to nextObject − 1. Each entry is exactly 20
			// bytes, including the CR LF ending.
			file.Write (nextObject);
			file.WriteNewLine ();
			file.Write ("0000000000 65535 f\r\n");
			for (int i = 1; i < nextObject; i++)
			{
				// An object numbered but never written is listed as free.
				if (offsets.ContainsKey (i))
					file.Write (((long) offsets[i]).ToString ("D10") + " 00000 n\r\n");
				else
					file.Write ("0000000000 00001 f\r\n");
			}
			file.Write ("trailer");
			file.WriteNewLine ();
			file.Write ("<< /Size ");
			// /Size is one more than the highest object number, counting the free object 0.
			file.Write (nextObject);
			file.Write (" /Root 1 0 R >>");
			file.WriteNewLine ();
			file.Write ("startxref");
			file.WriteNewLine ();
			file.Write (xref.ToString ());
			file.WriteNewLine ();
			file.Write ("%%EOF");
			file.WriteNewLine ();
			Emit ();
		}

		#endregion File

		#region Resources

		protected override void ProcessShapeResource (IFontFace font, ShapeResource resource)
		{
			// A decorated font is written through its parent face.
			IFontFace face = font is DecoratedFont ? ((DecoratedFont) font).Parent : font;
			int number = NewObject ();
			// The number is reserved and recorded before the object is written, so the name is
			// available to the resource dictionary in either branch.
			fonts[resource.Name] = number;

			if (face is PdfFont)
			{
				BeginObject (number);
				file.Write ("<< /Type /Font /Subtype /Type1 /BaseFont /");
				file.Write (face.PostScriptName);
				// Only PdfFont faces with a Name below 12 get WinAnsiEncoding. ProcessText uses
				// the same test to choose how it turns characters into codes.
				if ((int) ((PdfFont) face).Name < 12)
					file.Write (" /Encoding /WinAnsiEncoding");
				file.Write (" >>");
				EndObject ();
				return;
			}

			// A simple TrueType font over the codes 32 to 255, measured in thousandths of the em;
			// an embedded subset is named with its tag.
			int fontFile = 0;
			byte[] program = null;
			// Embedding needs both the output option and an embeddable face. An empty program
			// gives no FontFile2, and the font is then named only.
			if (document.OutputOptions.EmbedSystemFonts && face.IsEmbedded)
			{
				MemoryStream data = new MemoryStream ();
				face.WriteTo (data, true);
				if (data.Length > 0)
				{
					program = data.ToArray ();
					// The numbers come out as font, then font file, then descriptor (for example
					// 7, 8 and 9), though the file writes them in the order font, descriptor,
					// file.
					fontFile = NewObject ();
				}
			}
			string name = face.PostScriptName;
			if (fontFile != 0 && face.IsSubset)
				name = global::Drawing.Document.Pdf.PdfFontResource.SubsetTag (new ArrayList (resource.Characters.Keys)) + "+" + name;

			int descriptor = NewObject ();
			BeginObject (number);
			file.Write ("<< /Type /Font /Subtype /TrueType /BaseFont /");
			file.Write (name);
			file.Write (" /Encoding /WinAnsiEncoding /FirstChar 32 /LastChar 255 /Widths [");
			// Code page 1252 maps each of the 224 codes from 32 to 255 to a character. A code
			// whose glyph index is 0 gets width 0. Otherwise the em-based width is scaled to
			// thousandths, so 0.5 em becomes 500.
			for (int code = 32; code < 256; code++)
			{
				char c = Encoding.GetEncoding (1252).GetString (new byte[] {(byte) code})[0];
				int glyph = face.GetGlyphIndex (c);
				file.Write ((int) Math.Round (glyph > 0 ? face.Metrics[glyph].Width * 1000 : 0));
				file.WriteSpace ();
			}
			file.Write ("] /FontDescriptor ");
			WriteReference (descriptor);
			file.Write (">>");
			EndObject ();

			BoundingBox box = face.Metrics.Bounds;
			BeginObject (descriptor);
			file.Write ("<< /Type /FontDescriptor /FontName /");
			file.Write (name);
			// Flags 32 is the PDF Nonsymbolic flag, which matches the WinAnsi encoding. Ascent and
			// CapHeight both take the top of the font box.
			file.Write (" /Flags 32 /FontBBox ");
			file.Write (new BoundingBox (Math.Round (box.Left * 1000), Math.Round (box.Bottom * 1000), Math.Round (box.Right * 1000), Math.Round (box.Top * 1000)));
			file.Write ("/ItalicAngle 0 /Ascent ");
			file.Write ((int) Math.Round (box.Top * 1000));
			file.Write (" /Descent ");
			file.Write ((int) Math.Round (box.Bottom * 1000));
			file.Write (" /CapHeight ");
			file.Write ((int) Math.Round (box.Top * 1000));
			file.Write (" /StemV 80");
			if (fontFile != 0)
			{
				file.Write (" /FontFile2 ");
				WriteReference (fontFile);
			}
			file.Write (" >>");
			EndObject ();

			if (fontFile != 0)
				WriteStream (fontFile, "/Length1 " + program.Length, program);
		}

		/// <summary>
		/// 8-bit RGB samples; an alpha that is not fully opaque becomes a soft mask.
		/// </summary>
		protected override void ProcessImageResource (System.Drawing.Image image, ImageResource resource)
		{
			System.Drawing.Bitmap bitmap = resource.Bitmap;
			int w = bitmap.Width, h = bitmap.Height;
			// Samples run row by row from the top, three bytes per pixel for RGB and one for
			// alpha. A 2×1 bitmap gives 6 and 2 bytes.
			byte[] rgb = new byte[w * h * 3], alpha = new byte[w * h];
			bool opaque = true;
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					System.Drawing.Color pixel = bitmap.GetPixel (x, y);
					int i = y * w + x;
					rgb[3 * i] = pixel.R;
					rgb[3 * i + 1] = pixel.G;
					rgb[3 * i + 2] = pixel.B;
					alpha[i] = pixel.A;
					if (pixel.A != 255)
						opaque = false;
				}

			string size = "/Type /XObject /Subtype /Image /Width " + w + " /Height " + h + " /BitsPerComponent 8";
			int number = NewObject ();
			xobjects[resource.Name] = number;
			// A mask object is numbered only when at least one pixel has alpha below 255.
			int mask = opaque ? 0 : NewObject ();
			WriteStream (number, size + " /ColorSpace /DeviceRGB" + (opaque ? "" : " /SMask " + mask + " 0 R"), rgb);
			if (!opaque)
				WriteStream (mask, size + " /ColorSpace /DeviceGray", alpha);
		}

		/// <summary>
		/// An axial (or, when B is a RadialBounds, radial) shading in the gradient's own space,
		/// through the stops' RGB colours; it pads at both ends. A path filled with it is clipped
		/// and painted with sh under the gradient's transform (see FillGradient).
		/// </summary>
		protected override void ProcessGradient (GradientBrush gradient, ColorResource resource)
		{
			GradientBrush.GradientPaint paint = (GradientBrush.GradientPaint) gradient.Profile;
			IList stops = paint.GetStops ();
			// A gradient without stops writes nothing and records no shading name.
			if (stops.Count == 0)
				return;
			RadialBounds radial = paint.B as RadialBounds;
			int number = NewObject ();
			shadings[resource.Name] = number;

			BeginObject (number);
			file.Write ("<< /ShadingType ");
			// Type 3 is radial, from a circle of radius 0 at A to the circle of B. Type 2 is
			// axial, from A to B.
			file.Write (radial != null ? 3 : 2);
			file.Write (" /ColorSpace /DeviceRGB /Extend [true true] /Coords [");
			if (radial != null)
				file.Write (new double[] {paint.A.PosX, paint.A.PosY, 0, radial.PosX, radial.PosY, radial.Radius});
			else
				file.Write (new double[] {paint.A.PosX, paint.A.PosY, paint.B.PosX, paint.B.PosY});
			file.Write ("] /Function << /FunctionType 3 /Domain [0 1] /Functions [");
			// A stitching function with one linear piece per pair of neighbouring stops. Stops at
			// 0, 0.4 and 1 give two pieces, Bounds [0.4] and Encode [0 1 0 1]. A single stop gives
			// one piece from that stop to itself, with empty Bounds.
			for (int i = 0; i < Math.Max (1, stops.Count - 1); i++)
			{
				GradientBrush.GradientStop from = (GradientBrush.GradientStop) stops[i];
				GradientBrush.GradientStop to = (GradientBrush.GradientStop) stops[Math.Min (i + 1, stops.Count - 1)];
				file.Write ("<< /FunctionType 2 /Domain [0 1] /N 1 /C0 [");
				// A piece starts at the Out colour of its first stop and ends at the In colour of
				// its second.
				file.Write (from.Out.ToRgb ().Components);
				file.Write ("] /C1 [");
				file.Write (to.In.ToRgb ().Components);
				file.Write ("] >> ");
			}
			file.Write ("] /Bounds [");
			for (int i = 1; i < stops.Count - 1; i++)
			{
				file.Write (((GradientBrush.GradientStop) stops[i]).Offset);
				file.WriteSpace ();
			}
			file.Write ("] /Encode [");
			for (int i = 0; i < Math.Max (1, stops.Count - 1); i++)
				file.Write ("0 1 ");
			file.Write ("] >> >>");
			EndObject ();
		}

		protected override void ProcessPattern (PatternColorSpace pattern, ColorResource resource)
		{
			PatternColorSpace.PatternKind kind = (PatternColorSpace.PatternKind) pattern.Profile;
			WriteTilingPattern (resource.Name, kind.Document, kind.Document.Bounds, kind.Transform);
		}

		/// <summary>
		/// The colour space is an ICCBased stream of the profile file when the options embed
		/// profiles and the file is there; otherwise the colour is written in its base space.
		/// Each profile file is written once (ProcessColorSpaceMap).
		/// </summary>
		protected override void ProcessIccColor (IccBasedColorSpace color, ColorResource resource, IDictionary colorSpaces)
		{
			string path = ((IccBasedColorSpace.IccBasedKind) color.Profile).Path;
			// Without embedding, or without the file, no colour space is recorded, and WriteColor
			// then writes the colour in a device space.
			if (!document.OutputOptions.EmbedIccProfiles || path == null || !File.Exists (path))
				return;
			// colorSpaces maps each profile path to its object number and component count, so
			// colours sharing a file share one stream.
			if (!colorSpaces.Contains (path))
				colorSpaces[path] = new object[] {NewObject (), color.Components.Length};
			this.colorSpaces[resource.Name] = "[/ICCBased " + ((object[]) colorSpaces[path])[0] + " 0 R]";
		}

		protected override void ProcessColorSpaceMap (IDictionary colorSpaces)
		{
			foreach (DictionaryEntry entry in colorSpaces)
			{
				object[] space = (object[]) entry.Value;
				int components = (int) space[1];
				// The alternate space is chosen by component count: 1 gives gray, 4 gives CMYK,
				// any other count gives RGB.
				WriteStream ((int) space[0], "/N " + components + " /Alternate /" + (components == 1 ? "DeviceGray" : components == 4 ? "DeviceCMYK" : "DeviceRGB"), File.ReadAllBytes ((string) entry.Key));
			}
		}

		/// <summary>
		/// A Separation space whose full tint is the colour's base colour in RGB.
		/// </summary>
		protected override void ProcessSpotColor (SpotColorSpace color, ColorResource resource)
		{
			PdfStreamWriter space = new PdfStreamWriter ();
			space.Write ("[/Separation /");
			foreach (char c in color.SpotName)
				if (c > ' ' && c < 127 && c != '/' && c != '#' && "()<>[]{}%".IndexOf (c) < 0)
					space.Write (c);
				else
					space.Write ("#" + ((int) c & 0xFF).ToString ("X2"));
			// Tint 0 is white and tint 1 is the base colour.
			space.Write (" /DeviceRGB << /FunctionType 2 /Domain [0 1] /N 1 /C0 [1 1 1] /C1 [");
			space.Write (color.BaseSpace.ToRgb ().Components);
			space.Write ("] >>]");
			// Code page 28591 turns each byte back into one character, so WriteNames writes the
			// same bytes again.
			colorSpaces[resource.Name] = Encoding.GetEncoding (28591).GetString (space.Bytes);
		}

		/// <summary>
		/// Groups are written through the forms of their layers.
		/// </summary>
		protected override void ProcessGroup (AltGroup group, ImageResource resource)
		{
		}

		protected override void ProcessBuilder (AltGraphicsBuilder builder, ImageResource resource)
		{
			int number = NewObject ();
			xobjects[resource.Name] = number;
			PdfStreamWriter outer = content;
			// The form's operators go into a fresh buffer, and the enclosing one is restored
			// before the object is written.
			content = new PdfStreamWriter ();
			ProcessPlacement (builder);
			byte[] data = content.Bytes;
			content = outer;
			// The form draws with the shared resource dictionary, like the pages do.
			WriteStream (number, "/Type /XObject /Subtype /Form /BBox " + Format (resource.Bounds) + " /Resources 3 0 R", data);
		}

		protected override void ProcessImageRef (PageRegion region, ImageRefResource resource)
		{
			WriteTilingPattern (resource.Name, region.Document, region.Region, null);
		}

		/// <summary>
		/// A coloured tiling pattern repeating the object's layers over the box.
		/// </summary>
		private void WriteTilingPattern (string name, DocumentObject source, BoundingBox box, AffineTransform matrix)
		{
			int number = NewObject ();
			patterns[name] = number;
			PdfStreamWriter outer = content;
			content = new PdfStreamWriter ();
			ProcessPlacements (source.Layers);
			byte[] data = content.Bytes;
			content = outer;
			// The steps equal the box size, so tiles are placed edge to edge.
			string dictionary = "/Type /Pattern /PatternType 1 /PaintType 1 /TilingType 1 /BBox " + Format (box)
				+ " /XStep " + Format (box.Width) + " /YStep " + Format (box.Height) + " /Resources 3 0 R";
			// The matrix is written only when it is given and does more than the identity.
			if (matrix != null && !matrix.IsIdentity)
				dictionary += " /Matrix [" + Format (matrix.Elements) + "]";
			WriteStream (number, dictionary, data);
		}

		protected override void ProcessContentElement (ChoiceItem item, TextResource resource)
		{
			int number = NewObject ();
			properties[resource.Name] = number;
			if (!item.Show)
				hiddenLayers.Add (number);
			BeginObject (number);
			file.Write ("<< /Type /OCG /Name ");
			// The item's own name is used, or the resource name when it has none.
			WriteString (item.Name == null ? resource.Name : item.Name);
			file.Write (" >>");
			EndObject ();
		}

		#endregion Resources

		#region Pages

		protected override void ProcessPage (AltPage page)
		{
			int number = NewObject ();
			pageObjects.Add (number);
			pageNumbers[page] = number;
			// Collects the link annotation objects that ProcessPageChildren writes for this page.
			annotations = new ArrayList ();
			content = new PdfStreamWriter ();
			base.ProcessPage (page);
			byte[] data = content.Bytes;
			// The contents object is numbered only after the page's operators are built, so the
			// objects written meanwhile hold the lower numbers.
			content = null;

			int contents = NewObject ();
			BeginObject (number);
			file.Write ("<< /Type /Page /Parent 2 0 R /Resources 3 0 R /MediaBox ");
			file.Write (page.MediaBox);
			file.Write ("/Contents ");
			WriteReference (contents);
			if (annotations.Count > 0)
			{
				file.Write ("/Annots [");
				foreach (int annotation in annotations)
					WriteReference (annotation);
				file.Write ("]");
			}
			file.Write (" >>");
			EndObject ();
			WriteStream (contents, "", data);
		}

		private ArrayList annotations;

		/// <summary>
		/// Link annotations: an "ID" goes to the named destination, a "URI" opens it.
		/// </summary>
		protected override void ProcessPageChildren (AltPage page, IList layers)
		{
			foreach (PageObject link in layers)
			{
				int number = NewObject ();
				annotations.Add (number);
				BeginObject (number);
				file.Write ("<< /Type /Annot /Subtype /Link /Border [0 0 0] /Rect ");
				file.Write (link.Position.Bounds);
				// An ID takes precedence over a URI. A link with neither gets a border and
				// rectangle but no action.
				if (link.Properties["ID"] != null)
				{
					file.Write ("/Dest ");
					WriteString ((string) link.Properties["ID"]);
				}
				else if (link.Properties["URI"] != null)
				{
					file.Write ("/A << /S /URI /URI ");
					WriteString ((string) link.Properties["URI"]);
					file.Write (" >>");
				}
				file.Write (" >>");
				EndObject ();
			}
		}

		protected internal override void ProcessState (GraphicsState state)
		{
			// The matrix comes before the clip, so the clip path is read in the transformed
			// coordinates.
			Op ("q");
			if (state.Matrix != null)
			{
				content.Write (state.Matrix);
				Op (" cm");
			}
			if (state.ClipPath != null)
			{
				WritePath (state.ClipPath);
				Op ("W n");
			}
			if (state.Marker != null)
				Op ("/OC /" + state.Marker.Name + " BDC");
			// The pattern covers only the fills inside this state and is popped before the marked
			// content ends.
			if (state.Pattern != null)
				fillPatterns.Push (state.Pattern.Name);
			base.ProcessState (state);
			if (state.Pattern != null)
				fillPatterns.Pop ();
			if (state.Marker != null)
				Op ("EMC");
			Op ("Q");
		}

		protected internal override void ProcessPath (PathElement path)
		{
			// A gradient fill is painted as a shading, unless a pattern state already decides the
			// fill.
			bool gradient = path.Fill != null && fillPatterns.Count == 0 && path.Fill.Color.Profile.Name == "GradientCS";
			if (gradient)
				FillGradient (path);

			// After a gradient has been painted, the path is only stroked here, or ended with n.
			bool fill = path.Fill != null && !gradient, stroke = path.Stroke != null;
			Op ("q");
			if (fill)
				WriteFill (path.Fill.Color);
			if (stroke)
			{
				WriteColor (path.Stroke.Color, true);
				content.Write (path.LineWidth);
				Op (" w");
				// Round maps to 1 and Square to 2; any other cap is written as 0. Joins likewise
				// map Round to 1, Bevel to 2 and anything else to 0.
				content.Write (path.LineCap == System.Drawing.Drawing2D.LineCap.Round ? 1 : path.LineCap == System.Drawing.Drawing2D.LineCap.Square ? 2 : 0);
				Op (" J");
				content.Write (path.LineJoin == System.Drawing.Drawing2D.LineJoin.Round ? 1 : path.LineJoin == System.Drawing.Drawing2D.LineJoin.Bevel ? 2 : 0);
				Op (" j");
				content.Write (path.MiterLimit);
				Op (" M");
				if (AltWriter.IsDashed (path.DashPattern))
				{
					content.Write ('[');
					content.Write (path.DashPattern);
					content.Write ("] ");
					content.Write (path.DashPhase);
					Op (" d");
				}
			}
			WritePath (path.Data);
			if (fill && stroke)
				Op (path.EvenOdd ? "B*" : "B");
			else if (fill)
				Op (path.EvenOdd ? "f*" : "f");
			else if (stroke)
				Op ("S");
			else
				Op ("n");
			Op ("Q");
		}

		/// <summary>
		/// The gradient is bound to the path's bounds for as long as the handle is held.
		/// </summary>
		private void FillGradient (PathElement path)
		{
			using (AltColorHandle handle = AltColorHandle.Create (path.Fill, document.Resources, path.Data.Bounds))
			{
				// The resource colour of the handle holds the gradient bound to the path's bounds,
				// and its transform places the shading.
				GradientBrush bound = (GradientBrush) handle.colorResource.Color;
				Op ("q");
				WritePath (path.Data);
				// The clip uses the path's own fill rule, so sh paints only inside the path.
				Op (path.EvenOdd ? "W* n" : "W n");
				content.Write (((GradientBrush.GradientPaint) bound.Profile).Transform);
				Op (" cm");
				Op ("/" + handle.colorResource.Name + " sh");
				Op ("Q");
			}
		}

		protected internal override void ProcessText (GraphicsBlock text)
		{
			Op ("q");
			Op ("BT");
			content.Write ("/" + text.Font.Name + " ");
			content.Write (text.Size);
			Op (" Tf");
			if (text.Scale != 1)
			{
				// Tz takes a percentage, so a scale of 0.8 is written as 80.
				content.Write (text.Scale * 100);
				Op (" Tz");
			}
			bool fill = text.Fill != null, stroke = text.Stroke != null;
			// Render modes: 0 fills, 1 strokes, 2 does both and 3 draws nothing visible.
			content.Write (fill && stroke ? 2 : stroke ? 1 : fill ? 0 : 3);
			Op (" Tr");
			if (fill)
				WriteFill (text.Fill.Color);
			if (stroke)
				WriteColor (text.Stroke.Color, true);
			if (text.Rotation != 0)
			{
				// Rounding keeps the quarter turns exact. Rotation 1 gives the matrix 0 1 −1 0 x
				// y.
				double cos = Math.Round (Math.Cos (text.Rotation * Math.PI / 2)), sin = Math.Round (Math.Sin (text.Rotation * Math.PI / 2));
				content.Write (new AffineTransform (cos, sin, -sin, cos, text.Origin.X, text.Origin.Y));
				Op (" Tm");
			}
			else
			{
				// BT resets the text matrix, so Td moves straight to the origin.
				content.Write (text.Origin.X);
				content.WriteSpace ();
				content.Write (text.Origin.Y);
				Op (" Td");
			}

			IFontFace face = text.Face is DecoratedFont ? ((DecoratedFont) text.Face).Parent : text.Face;
			bool winAnsi = !(face is PdfFont) || (int) ((PdfFont) face).Name < 12;
			// Code page 1252 gives one byte per character, with "?" for any character it cannot
			// encode, so codes[i] lines up with Spacing[i]. Other fonts take the low byte of each
			// character.
			byte[] codes = winAnsi ? Encoding.GetEncoding (1252, EncoderFallback.ReplacementFallback, DecoderFallback.ReplacementFallback).GetBytes (text.Text) : new byte[text.Text.Length];
			if (!winAnsi)
				for (int i = 0; i < codes.Length; i++)
					codes[i] = (byte) text.Text[i];
			// The room after a glyph moves the next one on, in thousandths of the size.
			if (text.Spacing != null)
				content.Write ('[');
			content.Write ('(');
			for (int i = 0; i < codes.Length; i++)
			{
				WriteStringByte (content, codes[i]);
				// Zero room and the room after the last glyph are not written. The number is
				// negated in thousandths of the size, so a room of 0.5 at size 10 becomes −50,
				// which moves the next glyph on by 0.5.
				if (text.Spacing != null && i < codes.Length - 1 && text.Spacing[i] != 0)
				{
					content.Write (')');
					content.WriteSpace ();
					content.Write (-text.Spacing[i] * 1000 / text.Size);
					content.WriteSpace ();
					content.Write ('(');
				}
			}
			content.Write (')');
			Op (text.Spacing != null ? "] TJ" : " Tj");
			Op ("ET");
			Op ("Q");
		}

		/// <summary>
		/// A raster image fills its box; a form is mapped from its bounds onto the box.
		/// </summary>
		protected internal override void ProcessImage (ImageElement image)
		{
			BoundingBox box = image.Bounds;
			Op ("q");
			// An image object fills the unit square, which is scaled onto the box. A form is
			// mapped from its bounding box onto the box.
			if (image.Resource.Bitmap != null)
				content.Write (new AffineTransform (box.Width, 0, 0, box.Height, box.Left, box.Bottom));
			else
				content.Write (AffineTransform.BetweenRects (image.Resource.Bounds, box));
			Op (" cm");
			Op ("/" + image.Resource.Name + " Do");
			Op ("Q");
		}

		#endregion Pages

		#region Document

		/// <summary>
		/// Each name goes to the top left corner of its first position.
		/// </summary>
		protected override void ProcessNamedItems (IDictionary namedItems)
		{
			foreach (DictionaryEntry entry in namedItems)
			{
				PagePosition[] positions = (PagePosition[]) entry.Value;
				// A name without positions, or on a page that was not written, gets no
				// destination.
				if (positions.Length == 0 || !pageNumbers.Contains (positions[0].Page))
					continue;
				// For example "[12 0 R /XYZ 72 720 null]". The null zoom leaves the viewer's zoom
				// as it is.
				destinations[(string) entry.Key] = "[" + pageNumbers[positions[0].Page] + " 0 R /XYZ " + Format (positions[0].Position.Left) + " " + Format (positions[0].Position.Top) + " null]";
			}
		}

		#endregion Document

		#region Content

		private void Op (string op)
		{
			content.Write (op);
			content.WriteNewLine ();
		}

		private void WritePath (PathElement.PathData path)
		{
			foreach (PathElement.PathData.Segment segment in path.Segments)
			{
				// The operands come first and the operator after them. A close "h" has no
				// operands.
				content.Write (segment.Values);
				Op (segment.Kind);
			}
		}

		/// <summary>
		/// Inside a pattern state the fill is the pattern.
		/// </summary>
		private void WriteFill (IColor color)
		{
			// The pattern of the innermost pattern state overrides the element's own fill colour.
			if (fillPatterns.Count > 0)
				Op ("/Pattern cs /" + fillPatterns.Peek () + " scn");
			else
				WriteColor (color, false);
		}

		/// <summary>
		/// Device colours go out as they are; colours with a written colour space, shading or
		/// pattern by their resource name; any other colour as RGB.
		/// </summary>
		private void WriteColor (IColor color, bool stroke)
		{
			string name = color.Profile.Name;
			// Device colours skip the resource lookup, so they are always written directly below.
			ColorResource resource = name.StartsWith ("Device") ? null : document.Resources[color];
			if (resource != null && patterns.Contains (resource.Name))
			{
				Op ("/Pattern " + (stroke ? "CS /" : "cs /") + resource.Name + (stroke ? " SCN" : " scn"));
				return;
			}
			if (resource != null && colorSpaces.Contains (resource.Name))
			{
				content.Write ("/" + resource.Name + (stroke ? " CS " : " cs "));
				// A spot colour gives its tint as its single operand; other colours give all their
				// components.
				if (color is SpotColorSpace)
					content.Write (((SpotColorSpace) color).Tint);
				else
					content.Write (color.Components);
				Op (stroke ? " SCN" : " scn");
				return;
			}
			switch (name)
			{
				case "DeviceGray":
				case "DeviceCMYK":
				case "DeviceRGB":
					content.Write (color);
					break;
				// Any colour without a written resource is converted to RGB.
				default:
					content.Write ((IColor) color.ToRgb ());
					name = "DeviceRGB";
					break;
			}
			Op (name == "DeviceGray" ? (stroke ? "G" : "g") : name == "DeviceCMYK" ? (stroke ? "K" : "k") : (stroke ? "RG" : "rg"));
		}

		private static string Format (double value)
		{
			PdfStreamWriter writer = new PdfStreamWriter ();
			writer.Write (value);
			return Encoding.ASCII.GetString (writer.Bytes);
		}

		private static string Format (double[] values)
		{
			PdfStreamWriter writer = new PdfStreamWriter ();
			writer.Write (values);
			// The writer's trailing separator is trimmed so that callers can join the text with
			// their own spacing.
			return Encoding.ASCII.GetString (writer.Bytes).TrimEnd ();
		}

		private static string Format (BoundingBox box)
		{
			PdfStreamWriter writer = new PdfStreamWriter ();
			writer.Write (box);
			return Encoding.ASCII.GetString (writer.Bytes).TrimEnd ();
		}

		#endregion Content
	}
}
