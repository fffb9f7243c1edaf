using System;
using System.Collections;
using System.IO;
using App.Core;
using App.Drawing.Document.Layout;

namespace App.Drawing.Document.Loaders.Images
{
		/// <summary>
		/// A raster or metafile image (PNG, JPEG, GIF, BMP, TIFF, WMF, EMF) read through
		/// System.Drawing. Its one page is the picture at its resolution, 72 units to the inch.
		/// </summary>
		internal class PreviewImage : Image
		{
            private System.Drawing.Image picture;
            private BoundingBox bounds;

            public PreviewImage( DocumentModel document, XmlSource source )
                : base( document, source )
            {
                using ( Stream stream = source.OpenStream( document.Defaults ) )
                {
                    MemoryStream copy = new MemoryStream();
                    stream.CopyTo( copy );
                    picture = System.Drawing.Image.FromStream( Placeable( copy ) );
                }
                float dpiX = picture.HorizontalResolution > 0 ? picture.HorizontalResolution : 72f;
                float dpiY = picture.VerticalResolution > 0 ? picture.VerticalResolution : 72f;
                Bounds = new BoundingBox( 0d, 0d, picture.Width * 72d / dpiX, picture.Height * 72d / dpiY );
            }

            /// <summary>
            /// A placeable WMF maps its bounding box onto the box it is drawn in: its records are
            /// played in the anisotropic mode with the box as their window (as the header's units
            /// per inch give its size), unless they set their own. System.Drawing would play them
            /// in the text mode, one unit a pixel. Other pictures are left as they are.
            /// </summary>
            private static Stream Placeable( MemoryStream copy )
            {
                byte[] data = copy.ToArray();
                if ( data.Length < 40 || BitConverter.ToUInt32( data, 0 ) != 0x9AC6CDD7 )
                    return copy;
                short left = BitConverter.ToInt16( data, 6 ), top = BitConverter.ToInt16( data, 8 );
                short[] records = { 4, 0, 0x0103, 8, 5, 0, 0x020B, top, left,
                    5, 0, 0x020C, (short)( BitConverter.ToInt16( data, 12 ) - top ), (short)( BitConverter.ToInt16( data, 10 ) - left ) };
                // The records go after the 22-byte placeable header and the 18-byte header, whose
                // size in words grows by theirs.
                Array.Copy( BitConverter.GetBytes( BitConverter.ToInt32( data, 28 ) + records.Length ), 0, data, 28, 4 );
                MemoryStream result = new MemoryStream();
                result.Write( data, 0, 40 );
                foreach ( short word in records )
                    result.Write( BitConverter.GetBytes( word ), 0, 2 );
                result.Write( data, 40, data.Length - 40 );
                result.Position = 0;
                return result;
            }

            /// <summary>
            /// Setting the bounds rebuilds the page, so it shows the picture in the new box.
            /// </summary>
            public BoundingBox Bounds
            {
                get { return bounds; }
                set
                {
                    bounds = value;
                    pages.Clear();
                    pages.Add( new Image.Page( this, 0 ) );
                }
            }

            protected override void ReadPageGeometry( out DocumentObject element, out BoundingBox bounds, out PageAttributes scale, out PageOptions margins, out IVisibilityRule visibility, Image.Page page )
            {
                element = null;
                bounds = this.bounds;
                scale = new PageAttributes();
                margins = new PageOptions();
                visibility = null;
            }

            protected override bool PaintPage( Image.Page page, DocumentObject element, BoundingBox bounds, DrawingContext context, Recorder recorder )
            {
                context.DrawImage( picture, bounds );
                return true;
            }

            public override void Dispose()
            {
                picture.Dispose();
                base.Dispose();
            }

            /// <summary>
            /// Opens the picture formats for preview only; they are not documents to convert.
            /// </summary>
            internal class Handler : IDocumentHandler
            {
                private static readonly string[] extensions = { ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".tif", ".tiff", ".wmf", ".emf" };
                private Hashtable metadata = new Hashtable();

                public string Name { get { return "Images"; } }

                public string[] Extensions { get { return extensions; } }

                public void Configure( ConfigNode config, bool enabled, string path ) {}

                /// <summary>
                /// Known by MIME type (image/...) or by the extension of its location.
                /// </summary>
                public bool CanOpen( XmlSource source, SourceFormat format, Recorder recorder )
                {
                    if ( source.MimeType != null && source.MimeType.StartsWith( "image/" ) )
                        return true;
                    string path = source.Uri != null ? source.Uri.AbsolutePath : source.Text;
                    return path != null && System.Array.IndexOf( extensions, Path.GetExtension( path ).ToLowerInvariant() ) >= 0;
                }

                public bool SupportsWrite { get { return false; } }

                public IDocumentItem Open( XmlSource source, DocumentModel document, Recorder recorder, ConfigNode config, PageBase page )
                {
                    return null;
                }

                public bool SupportsPreview { get { return true; } }

                /// <summary>
                /// Null when System.Drawing cannot read the picture, as the registry expects of a
                /// loader that cannot make the image.
                /// </summary>
                public Image CreateThumbnail( XmlSource source, DocumentModel document )
                {
                    try
                    {
                        return new PreviewImage( document, source );
                    }
                    catch ( System.ArgumentException )
                    {
                        return null;
                    }
                }

                public IDictionary Metadata { get { return metadata; } }
            }
		}
}
