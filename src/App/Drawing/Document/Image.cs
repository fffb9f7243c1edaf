using System;
using System.Collections;
using App.Core;
using App.Drawing.Document.Layout;

namespace App.Drawing.Document
{
		/// <summary>
		/// Base class for images. Holds the pages of an image and contains functions for image rendering
		/// </summary>
        internal abstract class Image : IDocumentItem, IDisposable
		{
				/// <summary>
				/// Page class holds one page of image
				/// </summary>
				public class Page : IDocumentView
				{
						/// <summary>
						/// Base constructor to inherite in descendants
						/// </summary>
						/// <param name="image">Image to create page in</param>
						/// <param name="index">Page index in image</param>
						public Page( Image image, int index )
						{
							this.image = image;
							this.index = index;
							this.pages = new ArrayList();
							// Called from the constructor, so the subclass's ReadPageGeometry runs
							// before the subclass has finished its own setup. It must only read
							// state that exists at that point, such as pageGraphics in
							// ConvertedDocumentImage.
							image.ReadPageGeometry( out this.viewport, out this.origin, out this.scale, out this.margins, out this.visibility, this );
						}

						/// <summary>
						/// Paints image on canvas
						/// </summary>
						/// <param name="element">Element to paint in</param>
						/// <param name="bounds">Rectangle to paint in</param>
						/// <param name="context">Drawing context</param>
						/// <param name="recorder">Recorder</param>
						/// <returns>true if image was successfully rendered. If not, false.</returns>
						public virtual bool Paint( DocumentObject element, BoundingBox bounds, DrawingContext context, Recorder recorder )
						{
							// Dispatches to the owning image, so subclasses change rendering by
							// overriding PaintPage, not Page.
							return image.PaintPage( this, element, bounds, context, recorder );
						}

						Image image;
						public IDocumentItem Content
						{
							get
							{
								return image;
							}
						}

						DocumentObject viewport;
						public DocumentObject Viewport
						{
							get { return viewport; }
							set { viewport = value; }
						}

						BoundingBox origin;
						public BoundingBox Origin
						{
							get { return origin; }
							set { origin = value; }
						}

						/// <summary>
						/// Always empty and created per page; nothing in these classes adds to it.
						/// </summary>
						ArrayList pages;
						public IList Pages
						{
							get { return pages; }
						}					

                        PageAttributes scale;
                        public PageAttributes Scale
                        {
                            get
                            {
                                return scale;
                            }
                        }

						PageOptions margins;
						public PageOptions Margins
						{
							get { return margins; }
						}

						IVisibilityRule visibility;
						public IVisibilityRule Visibility
						{
							get { return visibility; }
						}

						int index;
						public int Index
						{
							get { return index; }
						}

						public virtual bool Apply( bool flipLandscape )
						{
							return true;
						}
				}

				protected ArrayList pages;
				XmlSource source;
				DocumentModel document;
				protected OutlineTree outline;
				Hashtable properties = new Hashtable();

				protected Image( DocumentModel document, XmlSource source )
				{
					this.document = document;
					this.source = source;
					this.pages = new ArrayList();
				}

				/// <summary>
				/// Default rendering maps the page's viewport object into the target box;
				/// subclasses that have no viewport must override this.
				/// </summary>
				protected virtual bool PaintPage( Image.Page page, DocumentObject element, BoundingBox bounds, DrawingContext context, Recorder recorder )
				{
					element.Place( page.Viewport, bounds, context.Mapping );
					return true;
				}

				protected abstract void ReadPageGeometry( out DocumentObject element, out BoundingBox bounds, out PageAttributes scale, out PageOptions margins, out IVisibilityRule visibility, Image.Page page );

				public Image.Page this[ int index ]
				{
					get
					{
						// Items that are not Image.Page come back as null instead of throwing; an
						// index out of range still throws.
						return pages[ index ] as Image.Page;
					}
				}	

				public DocumentModel Document
				{
					get { return document; }
				}

				public XmlSource Owner
				{
					get { return source; }
				}

				string name;
				/// <summary>
				/// Gets or sets the name.
				/// </summary>
				/// <value>The name.</value>
				public string Name
				{
					get { return name; }
					set { name = value; }
				}

				/// <summary>
				/// Gets the pages.
				/// </summary>
				/// <value>The pages.</value>
				public IList Children
				{
					get { return pages; }
				}

				/// <summary>
				/// Gets the properties.
				/// </summary>
				/// <value>The properties.</value>
				public IDictionary Properties
				{
					get { return properties; }
				}

				Hashtable cache;
				/// <summary>
				/// Gets the cache.
				/// </summary>
				/// <value>The cache.</value>
				public virtual Hashtable Cache
				{
					get
					{
						if ( cache != null )
							return cache;
						// Created on first access; subclasses may forward this to another object
						// instead.
						return cache = new Hashtable();
					}
				}

				ArrayList history;
				/// <summary>
				/// Gets the history.
				/// </summary>
				/// <value>The history.</value>
				public virtual ArrayList History
				{
					get
					{
						if ( history != null )
							return history;
						return history = new ArrayList();
					}
				}

				/// <summary>
				/// Gets the outline.
				/// </summary>
				/// <value>The outline.</value>
				public virtual OutlineTree Layout
				{
					get { return outline; }
				}

				#region IDisposable Members

                /// <summary>
                /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
                /// </summary>
                public virtual void Dispose()
				{
					// The image owns its source and releases it. Sources handed to an Image must
					// not be disposed again by the caller.
					if ( source != null )
					{
						source.Dispose();
					}
				}

				#endregion
		}
}
