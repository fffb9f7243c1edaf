/*
 * Builds the resources of an XPS package and the table that holds them, grouped by ResourceKind.
 * FontResource and ImageResource each write a stored zip part and carry a relationship type. The
 * font part has its first 32 bytes XORed with a key; the image part is re-encoded at a pixel size.
 * VisualBrushResource, GradientBrushResource and PatternBrushResource have a null relationship
 * type and an empty WriteArchive; they emit inline brush markup through WriteXml, partly by
 * copying form content streams that were already written. ResourceTable stores exporters by kind
 * and then by key. Its relationship and part writers include only entries whose Extension2 is not
 * null.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Text;
using System.Collections;
using App.Compression.Options;
using App.Core;
using App.Drawing.Charting;
using App.Model;
using Reader.Drawing;
using Reader.Drawing.Colors;

namespace App.Drawing.Document.Xps
{
	#region FontResource
	/// <summary>
	/// Writes one font as a zip part at path. The 16-byte key scrambles the part's first bytes, and
	/// ResourceFactory also derives the part name from it. WriteXml writes nothing and returns
	/// false, so a font shows up only as a part and a relationship.
	/// </summary>
	internal class FontResource : IDocumentExporter
	{
		/// <summary>
		/// Must hold at least 16 bytes, since the XOR loop reads indexes up to 15.
		/// </summary>
		private byte[] key;
		/// <summary>
		/// Part name with a leading separator character. WriteArchive drops that first character
		/// for the zip entry name and writes nothing at all when the name is null.
		/// </summary>
		private string path;
		private IFontFace font;

		public FontResource(IFontFace font, string path, byte[] key)
		{
			this.font = font;
			this.path = path;
			this.key = key;
		}

		public ResourceKind Type
		{
			get
			{
				return ResourceKind.Font;
			}
		}

		/// <summary>
		/// Relationship type; being non-null is what makes ResourceTable list this resource and
		/// write its part.
		/// </summary>
		public string Extension2
		{
			get
			{
				return "http://schemas.microsoft.com/xps/2005/06/restricted-font";
			}
		}

		public string FileName
		{
			get
			{
				return this.path;
			}

			set
			{
				this.path = value;
			}
		}

		/// <summary>
		/// Writes the font as an uncompressed zip entry. The font tables are saved to a memory
		/// stream, trimmed to the used glyphs for subset fonts. The first 32 bytes are XORed with
		/// the key and the rest is copied unchanged. A font that is not a FontDefinition, or whose
		/// table prefix is neither value below, leaves the stream empty. With fewer than 32 bytes
		/// the entry is closed with no content.
		/// </summary>
		public void WriteArchive(ZipOutputStream outStream)
		{
			if (this.path != null)
			{
				ZipEntry entry = new ZipEntry(this.path.Substring(1));
				entry.Method = Level.Store;
				outStream.PutNextEntry (entry);

				MemoryStream odttf = new MemoryStream();
				if( font is FontDefinition )
				{
					// Both recognised prefixes take the same path and save TrueType tables.
					string fontType = ((FontInfo)font.Metrics).TablePrefix;
					switch( fontType )
					{
						case "TrueType":
                        {
							#region Font Translation
                            FontFile table = ((FontInfo)font.Metrics).TableFontTrueType();
                            // For a subset font only the glyphs gathered in Glyphs are kept, and
                            // this must happen before Save.
                            if (((FontDefinition)font).IsSubset)
                            {
                                table.LimitGlyphsToGlyphs(((FontDefinition)font).Glyphs);
                            }
                            table.Save(odttf);
							#endregion
							break;
						}
						case "OpenType":
						{
							#region Font Translation
                            FontFile table = ((FontInfo)font.Metrics).TableFontTrueType();
                            if (((FontDefinition)font).IsSubset)
                            {
                                table.LimitGlyphsToGlyphs(((FontDefinition)font).Glyphs);
                            }
                            table.Save(odttf);
							#endregion
							break;
						}
					}
				}

				// Obfuscate the ODTTF stream - the first 32 bytes
				odttf.Position = 0;
				// The saved stream was rewound just above. The 32-byte head must come back whole
				// from one Read, or nothing is written.
				byte[] buffer = new byte[32];
				if( odttf.Read(buffer, 0, 32) == 32 )
				{
					int i = 0;
					// Head byte i is XORed with key[j], where j comes from this 16-entry sequence.
					// The sequence is listed twice, so bytes 0–15 and 16–31 use the same key bytes
					// in the same order. For example, bytes 0 and 16 both use key[15], and byte 8
					// uses key[6].
					foreach( int j in new int[]{ 15, 14, 13, 12, 11, 10, 9, 8, 6, 7, 4, 5, 0, 1, 2, 3,
							15, 14, 13, 12, 11, 10, 9, 8, 6, 7, 4, 5, 0, 1, 2, 3 } )
					{
						buffer[i] ^= key[j];
						i++;
					}
					outStream.Write(buffer, 0, 32);

					// Copy the entire buffer
					byte[] readBuffer = new byte[2048];
					int n;
					// Copies the rest in 2048-byte chunks, continuing from offset 32 where the
					// head read stopped.
					while( (n = odttf.Read(readBuffer, 0, readBuffer.Length)) != 0 )
					{
						outStream.Write(readBuffer, 0, n);
					}
				}
				odttf.Close();
				
				outStream.CloseEntry();
			}
		}

		public bool WriteXml(XmlTextWriter output)
		{
			return false;
		}
	}
	#endregion

	#region ImageKey
	/// <summary>
	/// Lookup key for image resources. The same Image drawn at two sizes gives two keys, and so two
	/// separate image parts.
	/// </summary>
	internal struct ImageKey
	{
		public System.Drawing.Image Image;

		public double Width;

		public double Height;

		public override int GetHashCode()
		{
			// XORs the three field hashes; Equals compares the same three fields, so keys that are
			// equal also hash alike.
			return Width.GetHashCode() ^ Height.GetHashCode() ^ Image.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if( obj!=null && obj is ImageKey )
			{
				ImageKey key = (ImageKey)obj;
				return Width == key.Width && Height == key.Height && this.Image.Equals(key.Image);
			}
			return false;
		}
	}
	#endregion

	#region ImageResource
	/// <summary>
	/// Writes one image as a stored zip part, re-rendered at a pixel size derived from width and
	/// height, in the format chosen by Extension.
	/// </summary>
	internal class ImageResource : IDocumentExporter
	{
		private string path;
		private System.Drawing.Image image;
		private double width;
		private double height;

		public ImageResource(System.Drawing.Image image, string path, double width, double height)
		{
			this.path = path;
			this.image = image;
			this.width = width;
			this.height = height;
		}

		public ResourceKind Type
		{
			get
			{
				return ResourceKind.Image;
			}
		}

		public string Extension2
		{
			get
			{
				return "http://schemas.microsoft.com/xps/2005/06/required-resource";
			}
		}

		public string FileName
		{
			get
			{
				return this.path;
			}
			set
			{
				this.path = value;
			}
		}

		public void WriteArchive(ZipOutputStream outStream)
		{
			if( path != null )
			{
				ZipEntry entry = new ZipEntry(path.Substring(1));
				entry.Method = Level.Store;
				outStream.PutNextEntry (entry);

                System.Drawing.Image image = this.image;

				// Scales by 96/72 and truncates through the int cast. For example, width 72 gives
				// 96 pixels, and width 100 gives 133 (from 133.33).
				Bitmap bitmap = new Bitmap(image, (int)((96*width)/72), (int)((96*height)/72));

				MemoryStream inStream = new MemoryStream();
				// Uses the same Extension the factory put into the file name, so the saved format
				// matches the part's extension.
				switch( Extension )
				{
					case ".tiff":
						bitmap.Save(inStream, System.Drawing.Imaging.ImageFormat.Tiff);
						break;
					case ".jpg":
						bitmap.Save(inStream, System.Drawing.Imaging.ImageFormat.Jpeg);
						break;
					default:
						bitmap.Save(inStream, System.Drawing.Imaging.ImageFormat.Png);
						break;
				}
				// Rewinds before copying, because Save leaves the position at the end of the
				// written data.
				inStream.Position = 0;
				byte[] buffer = new byte[2048];
				int n;
				while( (n = inStream.Read(buffer, 0, buffer.Length)) != 0 )
				{
					outStream.Write(buffer, 0, n);
				}

				outStream.CloseEntry();
			}
		}

		/// <summary>
		/// Bitmap and TIFF sources become TIFF, and JPEG and metafile sources become JPEG. Anything
		/// else, including format names ImageFormat.ToString does not know, becomes PNG. It depends
		/// only on the image, so the factory can read it before FileName is set.
		/// </summary>
		public string Extension
		{
			get
			{
				switch( image.RawFormat.ToString() )
				{
					case "Bmp":
					case "Tiff":
					case "MemoryBmp":
						return ".tiff";
					case "Jpeg":
					case "Emf":
					case "Wmf":
						return ".jpg";
					default:
						return ".png";
				}
			}
		}

		public bool WriteXml(XmlTextWriter output)
		{
			return false;
		}
	}
	#endregion

	#region VisualBrushResource
	/// <summary>
	/// Inline brush for a Form2. WriteXml copies the form's written content into a VisualBrush
	/// keyed by path. With a null Extension2 it never gets a relationship or a part.
	/// </summary>
	internal class VisualBrushResource : IDocumentExporter
	{
		private Form2 form;
		private string path = null;

		public VisualBrushResource(Form2 form)
		{
			this.form = form;
		}

		public ResourceKind Type
		{
			get
			{
				return ResourceKind.Form;
			}
		}

		public string Extension2
		{
			get
			{
				return null;
			}
		}

		public string FileName
		{
			get
			{
				return this.path;
			}
			set
			{
				this.path = value;
			}
		}

		public void WriteArchive(ZipOutputStream outStream)
		{
		}

		public bool WriteXml(XmlTextWriter output)
		{
			output.WriteStartElement("VisualBrush");
			output.WriteAttributeString("TileMode", "None");
			// Viewbox and Viewport are the same rectangle in absolute units, so the content is
			// drawn at its own coordinates with no scaling.
			output.WriteAttributeString("Viewbox", NumberFormatter.ToString(form.Parent.Rectangle, form.Parent.Document.Format));
			output.WriteAttributeString("Viewport", NumberFormatter.ToString(form.Parent.Rectangle, form.Parent.Document.Format));
			output.WriteAttributeString("ViewboxUnits", "Absolute");
			output.WriteAttributeString("ViewportUnits", "Absolute");
			// The key is the form_N name that ResourceFactory assigns.
			output.WriteAttributeString("x:Key", path);
			
			output.WriteStartElement("VisualBrush.Visual");
			output.WriteStartElement("Canvas");

			// A nested ResourceDictionary is written only when the form registered inline
			// resources, so the copied content can refer to them by key.
			if( form.Resources.resourcesByType.Count > 0 )
			{
				output.WriteStartElement("Canvas.Resources");
				output.WriteStartElement("ResourceDictionary");
				form.Resources.WriteResourceMarkup(output);
				output.WriteEndElement();
				output.WriteEndElement();
			}
			
			// Flushes pending formatter output first, then switches the stream to reading and
			// rewinds it so the whole content is read.
			form.Formatter.Flush();
			form.Stream.Access = AccessMode.Read;
			form.Stream.Position = 0;
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			byte[] buffer = new byte[2048];
			int n;
			// A Decoder carries an incomplete UTF-8 sequence over to the next 2048-byte chunk, so
			// a character split across chunks still decodes. The chars array is sized for the
			// largest output of one chunk.
			System.Text.Decoder decoder = System.Text.Encoding.UTF8.GetDecoder();
			char[] chars = new char[System.Text.Encoding.UTF8.GetMaxCharCount(buffer.Length)];
			while( (n = form.Stream.Read(buffer, 0, buffer.Length)) != 0 )
			{
				builder.Append( chars, 0, decoder.GetChars(buffer, 0, n, chars, 0) );
			}
			// Written raw, so the content goes in as markup and is not escaped.
			output.WriteRaw(builder.ToString());
			
			// Closes Canvas, VisualBrush.Visual and VisualBrush, in that order.
			output.WriteEndElement();
			output.WriteEndElement();
			output.WriteEndElement();
			return true;
		}
	}
	#endregion

	#region ResourceTable
	/// <summary>
	/// Two-level store that maps a ResourceKind to a Hashtable of key to exporter. ResourceFactory
	/// reads the context names and sets the used flags while it formats gray and CMYK colors.
	/// </summary>
	internal class ResourceTable
	{
		/// <summary>
		/// rootPath prefixes every part name. When cmykContext is null, DeviceCMYK colors fall back
		/// to #AARRGGBB; cmykUsed becomes true once one is written as a context color.
		/// </summary>
		internal string rootPath, cmykContext;
		internal bool cmykUsed;
		/// <summary>
		/// Same rule as the CMYK pair, applied to DeviceGray colors.
		/// </summary>
		internal string grayContext;
		internal bool grayUsed;
		private System.Collections.Hashtable resources = new System.Collections.Hashtable();

		public ResourceTable(string documentPath)
		{
			this.rootPath = documentPath;
		}

		/// <summary>
		/// Returns null when the kind has no table yet or the key is absent.
		/// </summary>
		public IDocumentExporter this[ResourceKind type, object key]
		{
			get
			{
				System.Collections.Hashtable table = resources[type] as System.Collections.Hashtable;
				if( table != null )
					return table[key] as IDocumentExporter;
				return null;
			}
		}

		/// <summary>
		/// Creates the per-kind table on first use. Adding a key that already exists replaces the
		/// earlier exporter.
		/// </summary>
		public void Add(object key, IDocumentExporter resource)
		{
			System.Collections.Hashtable table = resources[resource.Type] as System.Collections.Hashtable;
			if( table == null )
			{
				resources[resource.Type] = table = new System.Collections.Hashtable();
			}
			table[key] = resource;
		}

		public System.Collections.Hashtable GetResourcesOfType ( ResourceKind type )
		{
			return resources[type] as System.Collections.Hashtable;
		}

		/// <summary>
		/// Writes _rels/FixedDocument.fdoc.rels under rootPath (minus its first character). It
		/// lists each resource with a relationship type, then one document-structure relationship
		/// with the next id.
		/// </summary>
		public void WriteDocumentRelationships(ZipOutputStream outStream)
		{
			ZipEntry entry = new ZipEntry(this.rootPath.Substring(1)+"_rels/FixedDocument.fdoc.rels");
			entry.Method = Level.Store;
			outStream.PutNextEntry (entry);

			XmlTextWriter xmlOut = new XmlTextWriter(outStream, System.Text.Encoding.UTF8);

			// Indented formatting with zero indentation puts each element on its own line with no
			// leading spaces.
			xmlOut.Formatting = System.Xml.Formatting.Indented;
			xmlOut.Indentation = 0;
			xmlOut.WriteStartDocument();
			xmlOut.WriteStartElement("Relationships");
			xmlOut.WriteAttributeString("xmlns", "http://schemas.openxmlformats.org/package/2006/relationships");
			// Ids follow Hashtable enumeration order, which is unsorted. For example, two fonts
			// and one image get R0–R2, and the structure entry gets R3.
			int id = 0;
			foreach( System.Collections.Hashtable table in resources.Values )
				foreach( IDocumentExporter resource in table.Values )
					if ( resource.Extension2!=null )
					{
						xmlOut.WriteStartElement("Relationship");
						xmlOut.WriteAttributeString("Target", resource.FileName);
						xmlOut.WriteAttributeString("Id","R"+id);
						xmlOut.WriteAttributeString("Type",resource.Extension2);
						xmlOut.WriteEndElement();
						id ++;
					}
			xmlOut.WriteStartElement("Relationship");
			xmlOut.WriteAttributeString ("Target", "Struct/DocStruct.struct");
			xmlOut.WriteAttributeString ("Id", "R" + id);
			xmlOut.WriteAttributeString ("Type", "http://schemas.microsoft.com/xps/2005/06/documentstructure");
			xmlOut.WriteEndElement ();
			id++;
			xmlOut.WriteEndElement();
			xmlOut.WriteEndDocument();
			// Flushed but not closed, because closing an XmlTextWriter also closes outStream,
			// which later entries still need.
			xmlOut.Flush();
			
			outStream.CloseEntry();
		}

		/// <summary>
		/// Writes a part for each resource with a relationship type; inline brushes have a null
		/// Extension2 and are skipped.
		/// </summary>
		public void WriteResourceParts(ZipOutputStream outStream)
		{
			foreach( System.Collections.Hashtable table in resources.Values )
				foreach( IDocumentExporter resource in table.Values )
					if ( resource.Extension2!=null )
						resource.WriteArchive(outStream);
		}
	}
	#endregion

	#region GradientBrushResource
	/// <summary>
	/// Inline linear or radial gradient brush. Its stop colors are formatted through the
	/// ResourceFactory that created it, using the same transforms and digit count.
	/// </summary>
	internal class GradientBrushResource : IDocumentExporter
	{
		private string path;
		private GradientBrush color;
		private AffineTransform application;
		private int fractionDigits;
		private AffineTransform restoreState;
		private ResourceFactory source;

		public GradientBrushResource(GradientBrush color, AffineTransform application, int fractionDigits, ResourceFactory source, AffineTransform restoreState)
		{
			this.color = color;
			this.application = application;
			this.fractionDigits = fractionDigits;
			this.source = source;
			this.restoreState = restoreState.Clone();
		}

		public ResourceKind Type
		{
			get
			{
				return ResourceKind.Color;
			}
		}

		public string Extension2
		{
			get
			{
				return null;
			}
		}

		public string FileName
		{
			get
			{
				return this.path;
			}
			set
			{
				this.path = value;
			}
		}

		public void WriteArchive(ZipOutputStream outStream)
		{
		}

		public bool WriteXml(System.Xml.XmlTextWriter output)
		{
			// If the color's profile is not a GradientPaint, nothing is written and the method
			// returns false.
			GradientBrush.GradientPaint Base = color.Profile as GradientBrush.GradientPaint;
			if( Base != null )
			{
				// The brush is linear unless either bound is a RadialBounds.
				bool bLinear = !(Base.A is RadialBounds) && !(Base.B is RadialBounds);
				if (bLinear)
				{
					output.WriteStartElement("LinearGradientBrush");
					// Points are mapped through application, then formatted with fractionDigits
					// and joined by commas.
					App.Core.Point point = application.Transform( Base.A );
					output.WriteAttributeString("StartPoint", NumberFormatter.ToString(new double[] { point.PosX, point.PosY }, fractionDigits, ","));
					App.Core.Point focus = application.Transform( Base.B );
					output.WriteAttributeString("EndPoint", NumberFormatter.ToString(new double[] { focus.PosX, focus.PosY }, fractionDigits, ","));
				}
				else
				{
					output.WriteStartElement("RadialGradientBrush");
					App.Core.Point origin = application.Transform ( Base.A );
					output.WriteAttributeString("GradientOrigin", NumberFormatter.ToString(new double[] { origin.PosX, origin.PosY }, fractionDigits, ","));
					App.Core.Point focus = application.Transform( Base.B );
					output.WriteAttributeString("Center", NumberFormatter.ToString(new double[] { focus.PosX, focus.PosY }, fractionDigits, ","));
					// Both radii come from B's Radius, so the radial brush is always circular.
					output.WriteAttributeString("RadiusX", NumberFormatter.ToString(((RadialBounds)Base.B).Radius, fractionDigits));
					output.WriteAttributeString("RadiusY", NumberFormatter.ToString(((RadialBounds)Base.B).Radius, fractionDigits));
                }
				output.WriteAttributeString("x:Key", path);
				output.WriteAttributeString("MappingMode", "Absolute");
				// Only Reflect and Repeat write a SpreadMethod; any other mode leaves the markup
				// default.
				switch( Base.Spread )
				{
					case GradientBrush.SpreadMode.Reflect:
						output.WriteAttributeString("SpreadMethod", "Reflect");
						break;
					case GradientBrush.SpreadMode.Repeat:
						output.WriteAttributeString("SpreadMethod", "Repeat");
						break;
					default:
						break;
				}

                // The brush Transform multiplies, in this order: the inverse of application, the
                // inverse of the stored restoreState, the gradient's own transform, and
                // application.
                AffineTransform invert = application.Invert();
                invert.Multiply(restoreState.Invert());
                invert.Multiply(Base.Transform);
                invert.Multiply(application);
				output.WriteAttributeString("Transform", NumberFormatter.ToString(invert.Elements, fractionDigits, ","));
				// Opacity is the brush color's A value.
				output.WriteAttributeString("Opacity", NumberFormatter.ToString(color.A, fractionDigits));

				output.WriteStartElement(bLinear ? "LinearGradientBrush.GradientStops" : "RadialGradientBrush.GradientStops");
				System.Collections.IList stops = Base.Stops();
				foreach( GradientBrush.GradientStop stop in stops )
				{
					// Identical in and out colors at one position give a single stop.
					if (stop.In != null && stop.Out != null && stop.In.Equals(stop.Out))
					{
						output.WriteStartElement("GradientStop");
						output.WriteAttributeString("Color", source[stop.In, application, fractionDigits, restoreState]);
						// Offsets always use 5 fraction digits, whatever fractionDigits is.
						output.WriteAttributeString("Offset", NumberFormatter.ToString(stop.Offset, 5));
						output.WriteEndElement();
					}
					else
					{
						// Otherwise each non-null side gets its own stop at the same offset, In
						// first, which gives a hard edge there. For example, In red and Out blue
						// at 0.5 give two stops at 0.5.
						if (stop.In != null)
						{
							output.WriteStartElement("GradientStop");
							output.WriteAttributeString("Color", source[stop.In, application, fractionDigits, restoreState]);
							output.WriteAttributeString("Offset", NumberFormatter.ToString(stop.Offset, 5));
							output.WriteEndElement();
						}
						if (stop.Out != null)
						{
							output.WriteStartElement("GradientStop");
							output.WriteAttributeString("Color", source[stop.Out, application, fractionDigits, restoreState]);
							output.WriteAttributeString("Offset", NumberFormatter.ToString(stop.Offset, 5));
							output.WriteEndElement();
						}
					}
				}
				output.WriteEndElement();
				output.WriteEndElement();
				return true;
			}
			return false;
		}
	}
	#endregion

	#region PatternBrushResource
	/// <summary>
	/// Inline tiled VisualBrush for a pattern color. The pattern's document must be a GroupElement,
	/// and its pages' content becomes the brush visual.
	/// </summary>
	internal class PatternBrushResource : IDocumentExporter
	{
		private string path;
		private PatternColorSpace color;
		private AffineTransform restoreState;
		private AffineTransform application;

		public PatternBrushResource(PatternColorSpace color, AffineTransform application, AffineTransform restoreState)
		{
			this.color = color;
			this.application = application;
			this.restoreState = restoreState.Clone();
		}

		public ResourceKind Type
		{
			get
			{
				return ResourceKind.Color;
			}
		}

		public string Extension2
		{
			get
			{
				return null;
			}
		}

		public string FileName
		{
			get
			{
				return this.path;
			}
			set
			{
				this.path = value;
			}
		}

		public void WriteArchive(ZipOutputStream outStream)
		{
		}

		public bool WriteXml(XmlTextWriter output)
		{
			GroupElement form = (color.Profile as PatternColorSpace.PatternKind).Document as GroupElement;
			output.WriteStartElement("VisualBrush");
			output.WriteAttributeString("TileMode", "Tile");
			output.WriteAttributeString("Viewbox", NumberFormatter.ToString(form.Rectangle, form.Document.Format));
			output.WriteAttributeString("Viewport", NumberFormatter.ToString(form.Rectangle, form.Document.Format));
			output.WriteAttributeString("ViewboxUnits", "Absolute");
			output.WriteAttributeString("ViewportUnits", "Absolute");
			output.WriteAttributeString("x:Key", path);
			// Opacity is the color's Alpha, written with 4 fraction digits.
			output.WriteAttributeString("Opacity", NumberFormatter.ToString(color.Alpha, 4));
			
			// Multiplies, in this order: the inverse of application, the inverse of restoreState,
			// the pattern transform, and the matrix of form.File (which must be a Form2).
			AffineTransform transform = application.Invert().Clone();
            transform.Multiply(restoreState.Invert());
            transform.Multiply((color.Profile as PatternColorSpace.PatternKind).Transform);
            transform.Multiply(((Form2)form.File).Matrix);
			output.WriteAttributeString("Transform", NumberFormatter.ToString(transform.Elements, form.Document.Format, ","));

			output.WriteStartElement("VisualBrush.Visual");
			output.WriteStartElement("Canvas");
			if( form.Resources.resourcesByType.Count > 0 )
			{
				output.WriteStartElement("Canvas.Resources");
				output.WriteStartElement("ResourceDictionary");
				form.Resources.WriteResourceMarkup(output);
				output.WriteEndElement();
				output.WriteEndElement();
			}
			
			// Each page is finished and flushed before its stream is read back. Its markup is
			// appended raw inside one shared Canvas, so every page draws into the same tile.
			foreach( Form2 page in form.Pages )
			{
				page.Finish();
				page.Formatter.Flush();
				page.Stream.Access = AccessMode.Read;
				page.Stream.Position = 0;
				System.Text.StringBuilder builder = new System.Text.StringBuilder();
				byte[] buffer = new byte[2048];
				int n;
				System.Text.Decoder decoder = System.Text.Encoding.UTF8.GetDecoder();
				char[] chars = new char[System.Text.Encoding.UTF8.GetMaxCharCount(buffer.Length)];
				while( (n = page.Stream.Read(buffer, 0, buffer.Length)) != 0 )
				{
					builder.Append( chars, 0, decoder.GetChars(buffer, 0, n, chars, 0) );
				}
				output.WriteRaw(builder.ToString());
			}

			output.WriteEndElement();
			output.WriteEndElement();
			output.WriteEndElement();
			return true;
		}
	}
	#endregion
}
