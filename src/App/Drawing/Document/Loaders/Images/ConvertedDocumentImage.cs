using System;
using System.Collections;
using App.Core;
using App.Drawing.Document.Layout;

namespace App.Drawing.Document.Loaders.Images
{
		/// <summary>
		/// Image made from a document converted by a loader
		/// </summary>
		internal class ConvertedDocumentImage : Image, IDisposable
		{
			public ConvertedDocumentImage( DocumentModel document, XmlSource source, IDocumentHandler handler, BoundingBox pageBounds ) : base( document, source )
			{
				// Open runs the loader, which reports each page through the callback. BeginPage
				// fills pageGraphics before the pages below are built. If Open returns null, the
				// loop below throws, and LoadImage treats that as a failed conversion.
				innerDocument = handler.Open( source, document, document.Recorder, document.Config, new ConvertedDocumentImage.GraphicsCallback( pageBounds, this ) );

				foreach( IDocumentView page in innerDocument.Children )
				{
					// Uses the inner page's Index to find the graphic, so inner indexes must line
					// up with BeginPage order (0, 1, 2 …).
					pages.Add( new Image.Page( this, page.Index ) );
				}
			}

            /// <summary>
            /// Reads the geometry of the specified page.
            /// </summary>
            /// <param name="element">The page element.</param>
            /// <param name="bounds">The bounds.</param>
            /// <param name="scale">The scale.</param>
            /// <param name="margins">The margins.</param>
            /// <param name="visibility">The visibility rule.</param>
            /// <param name="page">The page.</param>
            protected override void ReadPageGeometry( out DocumentObject element, out BoundingBox bounds, out PageAttributes scale, out PageOptions margins, out IVisibilityRule visibility, Image.Page page )
            {
				// An index with no matching graphic throws here; the graphic's own bounds become
				// the page origin.
				element = pageGraphics[ page.Index ] as DocumentObject;
				bounds = element.Bounds;
				scale = new PageAttributes();
				visibility = null;
				margins = new PageOptions();
			}

				public override Hashtable Cache
				{
					get
					{
						// Forwards to the converted document, so both objects share one cache.
						return innerDocument.Cache;
					}
				}
			
				public override ArrayList History
				{
					get
					{
						return innerDocument.History;
					}
				}

				public override OutlineTree Layout
				{
					get
					{
						return innerDocument.Layout;
					}
				}

				protected IDocumentItem innerDocument;
				protected ArrayList pageGraphics = new ArrayList();

				#region IDisposable Members

				/// <summary>
				/// Disposes the inner document, then the source through the base method, whether
				/// it is called through an Image reference or through IDisposable.
				/// </summary>
				public override void Dispose()
				{
					if ( innerDocument is IDisposable )
						((IDisposable)innerDocument).Dispose();
					base.Dispose();
				}

				#endregion

				protected class GraphicsCallback : PageBase
				{
					BoundingBox defaultBounds;
					ConvertedDocumentImage owner;

					public GraphicsCallback( BoundingBox defaultBounds, ConvertedDocumentImage owner )
					{
						this.defaultBounds = defaultBounds;
						this.owner = owner;
					}

					public override object BeginPage( BoundingBox pageBounds )
					{
						output = null;
						// A loader that reports no page size gets the document page box that
						// LoadImage passed in.
						if ( pageBounds == null )
							pageBounds = defaultBounds;
						if ( style == null )
							style = new PageOptions();
						if ( transform == null )
							transform = new PageAttributes();
						bounds = pageBounds;
						owner.pageGraphics.Add( page = owner.Document.CreatePage( pageBounds ) );
						// The returned state is the page's index in pageGraphics; ResumePage casts
						// it back to int.
						return owner.pageGraphics.Count - 1;
					}

					public override void ResumePage( object state )
					{
						output = null;
						page = owner.pageGraphics[ (int)state ] as DocumentObject;
					}

					public override void FinishPage( object state )
					{
						page = null;
						output = null;
					}
				}
			}
}
