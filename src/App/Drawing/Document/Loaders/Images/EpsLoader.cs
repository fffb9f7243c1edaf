/*
 * Produces preview images for EPS and PostScript sources and never converts them, since
 * SupportsWrite is false and Open returns null. CanOpen claims a source only when asked with
 * SourceFormat.None, going by MIME type or by file extension. CreateThumbnail reads the
 * %%BoundingBox comment from a text header. For files that start with a four-byte binary
 * signature, it also reads offsets from the binary header to find a second text section and an
 * embedded preview, which it wraps in a PreviewImage carrying the bounding box. Any failure yields
 * null, so the registry can try other handlers.
 */
using System;
using System.IO;
using System.Collections;
using App.Core;

namespace App.Drawing.Document.Loaders.Images
{
		/// <summary>
		/// Loader for EPS and PostScript files.
		/// </summary>
		internal class EpsLoader : IDocumentHandler
		{
        /// <summary>
        /// Initializes a new instance of the <see cref="EpsLoader"/> class.
        /// </summary>
		public EpsLoader()
		{
			// Keys are MIME types, or prefixes of MIME types, that CanOpen accepts.
			knownMimeTypes = new System.Collections.Hashtable();
		}

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
		{
			get
			{
				return "EPS";
			}
		}

        /// <summary>
        /// Compared case-insensitively with the file's extension, including the leading dot that
        /// FileInfo.Extension returns.
        /// </summary>
        string[] extensions = new string[] { ".ps", ".eps" };
		/// <summary>
		/// Gets the extensions.
		/// </summary>
		/// <value>The extensions.</value>
		public string[] Extensions
		{
			get
			{
				return extensions;
			}
		}

		/// <summary>
		/// Configures the loader.
		/// </summary>
		/// <param name="config">The configuration.</param>
		/// <param name="createTemporaryFile">if set to <c>true</c> [create temporary file].</param>
		/// <param name="extension">The extension.</param>
		public void Configure(ConfigNode config, bool createTemporaryFile, string extension )
		{
		}

		/// <summary>
		/// Checks whether the source can be opened.
		/// </summary>
		/// <param name="source">The data description.</param>
		/// <param name="format">Type of the open.</param>
		/// <param name="recorder">The recorder.</param>
		/// <returns></returns>
		public bool CanOpen(XmlSource source, SourceFormat format, Recorder recorder )
		{
			SourceFormat openType = format;
			// Only the None probe can succeed; probes with Xml or Stream always return false.
			if ( openType == SourceFormat.None )
			{
				string mt = source.MimeType;
				if ( mt != null )
				{
					if ( knownMimeTypes.ContainsKey( mt ) )
						return true;
					else
					{
						// A prefix match, so a key also accepts longer MIME types that begin with
						// it, such as ones with parameters.
						foreach( string s in knownMimeTypes.Keys )
						{
							if ( mt.StartsWith( s ) )
								return true;
						}
					}
				}
				if ( source is XmlSource.FileConfigSource )
				{
                    // Only file-backed sources are checked by extension. For example, "Figure.EPS"
                    // gives ".EPS", which matches ".eps".
                    string ext = new FileInfo(((XmlSource.FileConfigSource)source).FilePath).Extension;
					foreach( string s in extensions )
					{
						if ( s.ToLower().Equals( ext.ToLower() ) )
							return true;
					}
                }
			}
			return false;
		}

        /// <summary>
        /// Gets a value indicating whether this loader can convert documents.
        /// </summary>
        /// <value>Always <c>false</c>.</value>
        public bool SupportsWrite
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Opens the specified data description.
		/// </summary>
		/// <param name="source">The data description.</param>
		/// <param name="document">The document.</param>
		/// <param name="recorder">The recorder.</param>
		/// <param name="config">The configuration.</param>
		/// <param name="callback">The page callback.</param>
		/// <returns></returns>
		public IDocumentItem Open(XmlSource source, DocumentModel document, Recorder recorder, ConfigNode config, PageBase callback )
		{
			return null;
		}

        /// <summary>
        /// Gets a value indicating whether this loader creates images.
        /// </summary>
        /// <value>Always <c>true</c>.</value>
        public bool SupportsPreview
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Skips spaces, reads an optional '-' and then decimal digits, and stops at the first
		/// other character without consuming it. Returns 0 when no digit follows. For " -12 34" it
		/// returns -12 and leaves " 34" to be read.
		/// </summary>
		int ReadNumber(System.IO.TextReader reader)
		{
			while ( reader.Peek() == (int)' ' )
				reader.Read();
			int value = 0;
			bool neg = false;
			if ( reader.Peek() == (int)'-' )
			{
				neg = true;
				reader.Read();
			}
			while ( reader.Peek() >= (int)'0' && reader.Peek() <= (int)'9' )
				value = value * 10 + reader.Read() - (int)'0';
			if ( neg )
				value = -value;
			return value;
		}

		/// <summary>
		/// Creates the image of the specified data description.
		/// </summary>
		/// <param name="source">The data description.</param>
		/// <param name="document">The document.</param>
		/// <returns></returns>
		public Image CreateThumbnail(XmlSource source, DocumentModel document )
		{
			try
			{
				BoundingBox boundingBox = null;
				Stream doc = source.OpenStream( document.Recorder );
				// Reads from the start, whatever position the stream was left at.
				doc.Seek( 0, SeekOrigin.Begin );
				byte[] bb = new byte[4];
				doc.Read( bb, 0, 2 );

				// A text header that starts with "%!" is scanned from its second line for as long
				// as lines start with "%%". The first "%%BoundingBox: " line gives four integers;
				// for example, "0 0 612 792" becomes a box from (0,0) to (612,792).
				if ( bb[0] == (byte)'%' && bb[1] == (byte)'!' )
				{
					doc.Seek( 0, SeekOrigin.Begin );
					StreamReader reader = new StreamReader( doc );
					reader.ReadLine();
					string line = reader.ReadLine();
					while ( line != null && line.StartsWith( "%%" ) )
					{
						if ( line.StartsWith( "%%BoundingBox: " ) )
						{
							line = line.Substring(15);
							TextReader txt = new StringReader( line );
                            boundingBox = new BoundingBox(ReadNumber(txt), ReadNumber(txt), ReadNumber(txt), ReadNumber(txt));
							break;
						}
						line = reader.ReadLine();
					}
				}
				PreviewImage img = null;
				doc.Seek( 0, SeekOrigin.Begin );
				// Files that start with this four-byte signature carry a binary header of
				// little-endian 32-bit positions and lengths, which the code below reads.
				if ( doc.Read( bb, 0, 4 ) == 4 && bb[0] == 0xC5 && bb[1] == 0xD0 && bb[2] == 0xD3 && bb[3] == 0xC6 )
				{
					doc.Seek( 4, SeekOrigin.Begin );
					if ( doc.Read( bb, 0, 4 ) == 4 )
					{
						// The bytes are little-endian, so 0x20 0x00 0x00 0x00 gives position 32. A
						// non-zero value is where a text section starts, and its header comments
						// are scanned for a bounding box just as above.
						ulong position = bb[0] + 256ul * bb[1] + 65536ul * bb[2] + 16777216ul * bb[3];
						if ( position != 0 )
						{
							doc.Read( bb, 0, 4 );
							try
							{
								doc.Seek( (long)position, SeekOrigin.Begin );
								StreamReader reader = new StreamReader( doc );
								reader.ReadLine();
								string line = reader.ReadLine();
								while ( line != null && line.StartsWith( "%%" ) )
								{
									if ( line.StartsWith( "%%BoundingBox: " ) )
									{
										line = line.Substring(15);
										TextReader txt = new StringReader( line );
                                        boundingBox = new BoundingBox(ReadNumber(txt), ReadNumber(txt), ReadNumber(txt), ReadNumber(txt));
										break;
									}
									line = reader.ReadLine();
								}
							}
							catch
							{
								// A failure here only drops the bounding box; extraction of the
								// preview still goes ahead.
								boundingBox = null;
							}
						}
					}

					// The header at offset 20 holds the position and length of a preview, which is
					// copied into memory and labelled as a TIFF preview.
					doc.Seek( 20, SeekOrigin.Begin );
					if ( doc.Read( bb, 0, 4 ) == 4 )
					{
						ulong position = bb[0] + 256ul * bb[1] + 65536ul * bb[2] + 16777216ul * bb[3];
						if ( position != 0 )
						{
							doc.Read( bb, 0, 4 );
							ulong length = bb[0] + 256ul * bb[1] + 65536ul * bb[2] + 16777216ul * bb[3];
							try
							{
								doc.Seek( (long)position, SeekOrigin.Begin );
								Stream result = new MemoryStream( (int)length );
								byte[] buffer = new byte[1024];
								ulong total = 0;
								while ( true )
								{
									// Copies at most 1024 bytes at a time until length bytes are
									// copied or the stream ends early; if it ends early, the
									// shorter preview is kept.
									int read = doc.Read( buffer, 0, Math.Min( 1024, (int)(length-total) ) );
									if ( read <= 0 )
										break;
									result.Write( buffer, 0, read );
									total += (ulong)read;
									if ( total == length )
										break;
                                }
                                img = new PreviewImage(document, new XmlSource.DocumentStream(result, true, source.ParentSource, "Tiff preview"));
							}
							catch
							{
								img = null;
							}
						}
					}
					// If offset 20 gave no preview, offset 12 is tried the same way and the result
					// is labelled as a WMF preview.
					if ( img == null )
					{
						doc.Seek( 12, SeekOrigin.Begin );
						if ( doc.Read( bb, 0, 4 ) == 4 )
						{
							ulong position = bb[0] + 256ul * bb[1] + 65536ul * bb[2] + 16777216ul * bb[3];
							if ( position != 0 )
							{
								doc.Read( bb, 0, 4 );
								ulong length = bb[0] + 256ul * bb[1] + 65536ul * bb[2] + 16777216ul * bb[3];
								try
								{
									doc.Seek( (long)position, SeekOrigin.Begin );
									Stream result = new MemoryStream( (int)length );
									byte[] buffer = new byte[1024];
									ulong total = 0;
									while ( true )
									{
										int read = doc.Read( buffer, 0, Math.Min( 1024, (int)(length-total) ) );
										if ( read <= 0 )
											break;
										result.Write( buffer, 0, read );
										total += (ulong)read;
										if ( total == length )
											break;
                                    }
                                    img = new PreviewImage(document, new XmlSource.DocumentStream(result, true, source.ParentSource, "WMF preview"));
								}
								catch
								{
									img = null;
								}
							}
						}
					}
				}
				// Without a binary preview, no image is returned even when a bounding box was
				// found, so a plain-text PostScript file yields null.
				if ( img != null )
                    img.Bounds = boundingBox;
				return img;
			}
			catch
			{
				// Any exception, including a source that cannot be opened, yields null so the
				// registry moves on to its next handler.
				return null;
			}
		}

        /// <summary>
        /// Gets the metadata.
        /// </summary>
        /// <value>
        /// The metadata.
        /// </value>
        public System.Collections.IDictionary Metadata
		{
			get
			{
				return null;
			}
		}

		System.Collections.Hashtable knownMimeTypes;
    }
}
