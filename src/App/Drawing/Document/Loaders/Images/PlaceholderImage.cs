/*
 * Stands in for a source that no handler could load. It has one page with a fixed 100 by 100 box
 * and no page element, and it paints a black frame with a red cross inside whatever bounds it is
 * asked to fill.
 */
using App.Core;
using App.Drawing.Document.Layout;
using Reader.Drawing.Colors;

namespace App.Drawing.Document.Loaders.Images
{
		/// <summary>
		/// Unknown image (when cannot create other image type)
		/// Draws a crossed-out frame in place of the image.
		/// </summary>
		internal class PlaceholderImage : Image
		{
        /// <summary>
        /// Initializes a new instance of the <see cref="PlaceholderImage"/> class.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="source">The data description.</param>
        public PlaceholderImage( DocumentModel document, 
            XmlSource source )
            : base( document,
                source )
            {
                pages.Add( new Image.Page( this, 0
                    ) );
            }

                protected override void ReadPageGeometry( 
                    out DocumentObject element, 
                    out BoundingBox bounds, 
                    out PageAttributes scale,
                    out PageOptions margins,
                    out IVisibilityRule visibility, 
                    Image.Page page 
                )
            {
                element = null;
                // A fixed size is used because there is no content to measure.
                bounds = new BoundingBox( 0d, 0d, 100d, 100d );
                scale = new PageAttributes();
                margins = new PageOptions();
                visibility = null;
            }

            /// <summary>
            /// Draws directly and does not call the base method, so no element is ever placed.
            /// </summary>
            protected override bool PaintPage( Image.Page page, DocumentObject element, BoundingBox bounds, DrawingContext context, Recorder recorder )
            {
                // For a 100 by 100 box, dx and dy are 20. Each stroke of the cross starts and ends
                // 24 units inside the edges, for example from (X1+24, Y1+24) to (X2-24, Y2-24),
                // and is drawn with a line width of 10.
                double dx = bounds.Width / 5d;
                double dy = bounds.Height / 5d;
                context.Begin()
                    .SetColor( new RgbColor( 0d, 0d, 0d ) ).SetLineWidth( 1d ).Rectangle( bounds ).Stroke( PageOptions2.Printable )
                    .SetColor( new RgbColor( 1d, 0d, 0d ) ).SetLineWidth( dx / 2d )
                    .MoveTo( bounds.X1 + 1.2 * dx, bounds.Y1 + 1.2 * dy ).LineTo( bounds.X2 - 1.2 * dx, bounds.Y2 - 1.2 * dy ).Stroke( PageOptions2.Printable )
                    .MoveTo( bounds.X1 + 1.2 * dx, bounds.Y2 - 1.2 * dy ).LineTo( bounds.X2 - 1.2 * dx, bounds.Y1 + 1.2 * dy ).Stroke( PageOptions2.Printable )
                    .End();
                return true;
            }
            }
}
