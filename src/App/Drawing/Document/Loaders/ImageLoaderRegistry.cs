/*
 * Keeps one shared, ordered list of IDocumentHandler loaders and uses it to turn an XmlSource into
 * either an Image for placing on a page or a converted document item, plus helpers that build
 * open-file filters and name lists. Image loading first asks handlers that make previews, calling
 * CanOpen with SourceFormat.None, then Xml, then Stream, and finally lets each preview handler try
 * without asking. If that fails, writable handlers that make no previews are wrapped in
 * ConvertedDocumentImage, and a PlaceholderImage is the last resort. Document conversion uses the
 * same four-pass order over writable handlers and can be narrowed to one handler name. Within a
 * pass, registration order decides which handler wins.
 */
using System;
using System.IO;
using System.Collections;
using App.Core;
using App.Drawing.Document.Loaders.Images;

namespace App.Drawing.Document.Loaders
{
		/// <summary>
		/// ImageLoaderRegistry holds all registered document loaders
		/// </summary>
		internal class ImageLoaderRegistry
		{
				/// <summary>
				/// Shared registry returned by Instance. SetInstance can replace it, and later
				/// Instance calls then return the replacement as it is, without registering any
				/// loader on it.
				/// </summary>
				static ImageLoaderRegistry instance;
				/// <summary>
				/// Handlers in registration order. Every search below walks this list from front to
				/// back, so when two handlers claim the same source, the one registered earlier is
				/// used.
				/// </summary>
				protected ArrayList loaders = new ArrayList();

				public static ImageLoaderRegistry Instance
				{
					get
					{
						// Built on first access with the preview handler as its only loader; any
						// other loaders must come through AddLoader afterwards.
						if ( instance == null )
						{
							instance = new ImageLoaderRegistry();
							instance.AddLoader( new PreviewImage.Handler() );
						}

						return instance;
					}
				}

                /// <summary>
                /// Gets the registered loaders.
                /// </summary>
                /// <value>The loaders.</value>
                public ArrayList Loaders
				{
					get { return loaders; }
				}

				/// <summary>
				/// Adds the specified loader.
				/// </summary>
				/// <param name="loader">New loader.</param>
				public	virtual void AddLoader( IDocumentHandler loader )
				{
					// There is no duplicate check, so a handler added twice is asked twice in each
					// pass.
					loaders.Add( loader );
				}

				/// <summary>
				/// Creates an image from the specified source.
				/// </summary>
				/// <param name="source">The source.</param>
				/// <param name="document">The document.</param>
				/// <returns>Image.</returns>
				public virtual Image LoadImage( XmlSource source, DocumentModel document )
				{
					Image image = null;
					Stream stream = null;
					try
					{
						// The stream only tests that the source can be read; the handlers below
						// are given the source, not this stream.
						stream = source.OpenStream( document.Recorder );
					}
					catch
					{
						// An exception here yields a placeholder without recording a warning,
						// unlike the null-stream case below.
						return new PlaceholderImage( document, source );
					}
					if ( stream == null )
					{
						// This warning goes to document.Resources.Recorder, while the later
						// warnings in this method go to document.Recorder.
						document.Resources.Recorder.Warnings.Add( new App.Core.Warning( "Cannot open image file.", "PDFP", source.FilePath ) );
						return new PlaceholderImage( document, source );
					}
					// Pass 1 uses preview handlers that claim the source with SourceFormat.None. A
					// handler that claims the source but returns null lets the loop move on to the
					// next handler.
					foreach( IDocumentHandler imageType in loaders )
					{
						if ( imageType.SupportsPreview && imageType.CanOpen( source, SourceFormat.None, document.Recorder ) )
						{
							image = imageType.CreateThumbnail( source, document );
							if ( image != null ) break;
						}
					}
					// Passes 2 and 3 repeat the same search, asking CanOpen about SourceFormat.Xml
					// and then SourceFormat.Stream.
					if ( image == null )
					{
						foreach( IDocumentHandler imageType in loaders )
						{
							if ( imageType.SupportsPreview && imageType.CanOpen( source, SourceFormat.Xml, document.Recorder ) )
							{
								image = imageType.CreateThumbnail( source, document );
								if ( image != null ) break;
							}						
						}
					}
					if ( image == null )
					{
						foreach( IDocumentHandler imageType in loaders )
						{
							if ( imageType.SupportsPreview && imageType.CanOpen( source, SourceFormat.Stream, document.Recorder ) )
							{
								image = imageType.CreateThumbnail( source, document );
								if ( image != null ) break;
							}						
						}
					}
					// Pass 4 skips CanOpen and lets every preview handler try in turn, so
					// CreateThumbnail must cope with sources it does not recognise; a null result
					// moves on to the next handler.
					if ( image == null )
					{
						foreach( IDocumentHandler imageType in loaders )
						{
							if ( imageType.SupportsPreview )
							{
								image = imageType.CreateThumbnail( source, document );
								if ( image != null ) break;
							}						
						}
					}

					#region Converters
					// Converted pages use the configured page size as their default bounds. For
					// example, a page of 595 by 842 gives a box from (0,0) to (595,842). This
					// lookup runs even when a preview was already found.
					PageSettings page = document.Config.GetChild( "page" ) as PageSettings;
					BoundingBox crc = new BoundingBox( 0d, 0d, page.Width, page.Height );
					if ( image == null )
					{
						// The converter passes use handlers that write documents but make no
						// previews, again in None, Xml, Stream order. An exception thrown while
						// constructing the converted image is swallowed and the search goes on.
						foreach( IDocumentHandler imageType in loaders )
						{
							if ( !imageType.SupportsPreview && imageType.SupportsWrite && imageType.CanOpen( source, SourceFormat.None, document.Recorder ) )
							{
								try
								{
									image = new ConvertedDocumentImage( document, source, imageType, crc );
									document.Recorder.Warnings.Add( new App.Core.Warning( "Document is converted to image", "PDFP", source.FilePath ) );
								}
								catch
								{
									image = null;
								}
							}							
						}
					}
					if ( image == null )
					{
						foreach( IDocumentHandler imageType in loaders )
						{
							if ( !imageType.SupportsPreview && imageType.SupportsWrite && imageType.CanOpen( source, SourceFormat.Xml, document.Recorder ) )
							{
								try
								{
									image = new ConvertedDocumentImage( document, source, imageType, crc );
									document.Recorder.Warnings.Add( new App.Core.Warning( "Document is converted to image", "PDFP", source.FilePath ) );
								}
								catch
								{
									image = null;
								}
							}							
						}
					}
					if ( image == null )
					{
						foreach( IDocumentHandler imageType in loaders )
						{
							if ( !imageType.SupportsPreview && imageType.SupportsWrite && imageType.CanOpen( source, SourceFormat.Stream, document.Recorder ) )
							{
								try
								{
									image = new ConvertedDocumentImage( document, source, imageType, crc );
									document.Recorder.Warnings.Add( new App.Core.Warning( "Document is converted to image", "PDFP", source.FilePath ) );
								}
								catch
								{
									image = null;
								}
							}							
						}
					}
					#endregion


                    // If nothing matched, the failure is recorded and a drawable placeholder is
                    // still returned, so every return path of this method gives a non-null image.
                    if (image == null)
                    {
                        document.Recorder.Warnings.Add(new App.Core.Warning("Cannot open image. File is incorrect or has unsupported format.", "PDFP", source.FilePath));
                        image = new PlaceholderImage(document, source);
						
                    }

                    return image;
                }

				/// <summary>
				/// Creates an image from the specified source.
				/// </summary>
				/// <param name="source">The source.</param>
				/// <param name="document">The document.</param>
				/// <param name="additionalLoaders">The additional loaders.</param>
				/// <returns>Image.</returns>
				public virtual Image LoadImage( XmlSource source,
					DocumentModel document, 
					ICollection additionalLoaders 
				)
				{
					Image image = null;
					Stream stream = null;
					try
					{
						// This is the same readability check as in the other overload; the
						// combined loader list is built only after it passes.
						stream = source.OpenStream( document.Recorder );
					}
					catch
					{
						return new PlaceholderImage( document, source );
					}
					// Registered handlers come first and the extra ones are appended, so a
					// registered handler wins over an extra one in the same pass. The registry's
					// own list is not changed.
					ArrayList list = new ArrayList( loaders );
					if ( additionalLoaders != null )
						list.AddRange( additionalLoaders );
					if ( stream == null )
					{
						document.Resources.Recorder.Warnings.Add( new App.Core.Warning( "Cannot open image file.", "PDFP", source.FilePath ) );
						return new PlaceholderImage( document, source );
					}
					// From here on the search is the same as in the other overload, only run over
					// the combined list.
					foreach( IDocumentHandler imageType in list )
					{
						if ( imageType.SupportsPreview && imageType.CanOpen( source, SourceFormat.None, document.Recorder ) )
						{
							image = imageType.CreateThumbnail( source, document );
							if ( image != null ) break;
						}
					}
					if ( image == null )
					{
						foreach( IDocumentHandler imageType in list )
						{
							if ( imageType.SupportsPreview && imageType.CanOpen( source, SourceFormat.Xml, document.Recorder ) )
							{
								image = imageType.CreateThumbnail( source, document );
								if ( image != null ) break;
							}						
						}
					}
					if ( image == null )
					{
						foreach( IDocumentHandler imageType in list )
						{
							if ( imageType.SupportsPreview && imageType.CanOpen( source, SourceFormat.Stream, document.Recorder ) )
							{
								image = imageType.CreateThumbnail( source, document );
								if ( image != null ) break;
							}						
						}
					}
					if ( image == null )
					{
						foreach( IDocumentHandler imageType in list )
						{
							if ( imageType.SupportsPreview )
							{
								image = imageType.CreateThumbnail( source, document );
								if ( image != null ) break;
							}						
						}
					}

					#region Converters
					PageSettings page = document.Config.GetChild( "page" ) as PageSettings;
					BoundingBox crc = new BoundingBox( 0d, 0d, page.Width, page.Height );
					if ( image == null )
					{
						foreach( IDocumentHandler imageType in list )
						{
							if ( !imageType.SupportsPreview && imageType.SupportsWrite && imageType.CanOpen( source, SourceFormat.None, document.Recorder ) )
							{
								try
								{
									image = new ConvertedDocumentImage( document, source, imageType, crc );
									document.Recorder.Warnings.Add( new App.Core.Warning( "Document is converted to image", "PDFP", source.FilePath ) );
								}
								catch
								{
									image = null;
								}
							}							
						}
					}
					if ( image == null )
					{
						foreach( IDocumentHandler imageType in list )
						{
							if ( !imageType.SupportsPreview && imageType.SupportsWrite && imageType.CanOpen( source, SourceFormat.Xml, document.Recorder ) )
							{
								try
								{
									image = new ConvertedDocumentImage( document, source, imageType, crc );
									document.Recorder.Warnings.Add( new App.Core.Warning( "Document is converted to image", "PDFP", source.FilePath ) );
								}
								catch
								{
									image = null;
								}
							}							
						}
					}
					if ( image == null )
					{
						foreach( IDocumentHandler imageType in list )
						{
							if ( !imageType.SupportsPreview && imageType.SupportsWrite && imageType.CanOpen( source, SourceFormat.Stream, document.Recorder ) )
							{
								try
								{
									image = new ConvertedDocumentImage( document, source, imageType, crc );
									document.Recorder.Warnings.Add( new App.Core.Warning( "Document is converted to image", "PDFP", source.FilePath ) );
								}
								catch
								{
									image = null;
								}
							}							
						}
					}
					#endregion


                    if (image == null)
                    {
                        document.Recorder.Warnings.Add(new App.Core.Warning("Cannot open image. File is incorrect or has unsupported format.", "PDFP", source.FilePath));
                        image = new PlaceholderImage(document, source);
                    }

                    return image;
                }


				/// <summary>
				/// Converts the source into a document item.
				/// </summary>
				/// <param name="source">The source.</param>
				/// <param name="document">The document.</param>
				/// <param name="callback">The page callback.</param>
				/// <returns>The converted document item.</returns>
				public IDocumentItem Open(XmlSource source, DocumentModel document, PageBase callback, IEnumerable additionalLoaders) { return ConvertDocument(source, document, callback, additionalLoaders); }
				/// <summary>
				/// Both Open overloads forward their arguments unchanged to the matching
				/// ConvertDocument overload.
				/// </summary>
				public IDocumentItem Open(XmlSource source, DocumentModel document, PageBase callback, IEnumerable additionalLoaders, string loaderName) { return ConvertDocument(source, document, callback, additionalLoaders, loaderName); }
				public virtual IDocumentItem ConvertDocument(XmlSource source, DocumentModel document, PageBase callback)
				{
					// Uses only the registered handlers and applies no name filter.
					return ConvertFirstMatch(source, document, callback, loaders, null);
				}

				/// <summary>
				/// Converts the source into a document item.
				/// </summary>
				/// <param name="source">The source.</param>
				/// <param name="document">The document.</param>
				/// <param name="callback">The page callback.</param>
				/// <param name="additionalLoaders">The additional loaders.</param>
				/// <returns>The converted document item.</returns>
				public virtual IDocumentItem ConvertDocument(XmlSource source, DocumentModel document, PageBase callback,
					IEnumerable  additionalLoaders 
				)
				{
					// Extra handlers are appended after the registered ones. Each one must be an
					// IDocumentHandler, or the foreach cast throws InvalidCastException.
					ArrayList list = new ArrayList( loaders );
					if ( additionalLoaders != null )
					{
                        foreach( IDocumentHandler it in additionalLoaders )
							list.Add( it );
					}
					return ConvertFirstMatch(source, document, callback, list, null);
				}

				/// <summary>
				/// Converts the source into a document item.
				/// </summary>
				/// <param name="source">The source.</param>
				/// <param name="document">The document.</param>
				/// <param name="callback">The page callback.</param>
				/// <param name="additionalLoaders">The additional loaders.</param>
				/// <param name="loaderName">Name of the loader to use.</param>
				/// <returns>The converted document item.</returns>
				public virtual IDocumentItem ConvertDocument(XmlSource source, DocumentModel document, PageBase callback,
					IEnumerable  additionalLoaders,
					string  loaderName 
				)
				{
					ArrayList list = new ArrayList( loaders );
					if ( additionalLoaders != null )
					{
                        foreach( IDocumentHandler it in additionalLoaders )
							list.Add( it );
					}
					// A null or empty loaderName makes ConvertFirstMatch accept any writable
					// handler.
					return ConvertFirstMatch(source, document, callback, list, loaderName);
				}

				/// <summary>
				/// Converts the source with the first matching loader.
				/// </summary>
				/// <param name="source">The source.</param>
				/// <param name="document">The document.</param>
				/// <param name="callback">The page callback.</param>
				/// <param name="candidates">The loaders to try.</param>
				/// <param name="loaderName">Name of the loader to use.</param>
				/// <returns>The converted document item.</returns>
				protected virtual IDocumentItem ConvertFirstMatch(XmlSource source, DocumentModel document, PageBase callback,
					ArrayList  candidates,
					string  loaderName 
				)
				{
					IDocumentItem result = null;
					// Each pass admits a handler only if it passes the name filter and has
					// SupportsWrite, then asks CanOpen with None, Xml and Stream in turn. The
					// first non-null result from Open ends the search.
					foreach(IDocumentHandler imageType in candidates)
					{
						if ( ( loaderName == null || loaderName.Length == 0 || imageType.Name == loaderName ) && imageType.SupportsWrite && imageType.CanOpen( source, SourceFormat.None, document.Recorder ) )
						{
							result = imageType.Open(source, document, document.Recorder, document.Config, callback);
							if ( result != null )
								break;
						}
					}

					if ( result == null )
					{
						foreach(IDocumentHandler imageType in candidates)
						{
							if ( ( loaderName == null || loaderName.Length == 0 || imageType.Name == loaderName ) && imageType.SupportsWrite && imageType.CanOpen( source, SourceFormat.Xml, document.Recorder ) )
							{
								result = imageType.Open(source, document, document.Recorder, document.Config, callback);
								if ( result != null )
									break;
							}						
						}
					}

					if ( result == null )
					{
						foreach(IDocumentHandler imageType in candidates)
						{
							if ( ( loaderName == null || loaderName.Length == 0 || imageType.Name == loaderName ) && imageType.SupportsWrite && imageType.CanOpen( source, SourceFormat.Stream, document.Recorder ) )
							{
								result = imageType.Open(source, document, document.Recorder, document.Config, callback);
								if ( result != null )
									break;
							}						
						}
					}

					// The last pass calls Open on every admitted handler without asking CanOpen,
					// so a handler chosen by name is still tried even if it does not claim the
					// source.
					if ( result == null )
					{
						foreach(IDocumentHandler imageType in candidates)
						{
							if ( ( loaderName == null || loaderName.Length == 0 || imageType.Name == loaderName ) && imageType.SupportsWrite )
							{
								result = imageType.Open(source, document, document.Recorder, document.Config, callback);
								if ( result != null )
									break;
							}						
						}
					}

					// Returns null when no handler produced an item; unlike LoadImage, there is no
					// placeholder here.
					return result;
				}


				/// <summary>
				/// Gets the name of the loader that can open the data.
				/// </summary>
				/// <param name="data">The data.</param>
				/// <returns>System.String.</returns>
				public string FindLoaderName(XmlSource data)
				{
					// A null source returns null without asking any handler.
					if ( data != null )
					{
						foreach(IDocumentHandler imageType in Loaders)
						{
							// Each probe gets a new Recorder, so warnings raised while probing
							// stay out of the document's recorder.
							if ( imageType.SupportsWrite && imageType.CanOpen( data, SourceFormat.None, new Recorder() ) )
							{
								return imageType.Name;
							}						
						}
						// A PlainDocumentSource is matched only with SourceFormat.None; other
						// sources also get the Xml pass and then the Stream pass.
						if ( !( data is XmlSource.PlainDocumentSource ) )
						{
							foreach(IDocumentHandler imageType in Loaders)
							{
								if ( imageType.SupportsWrite && imageType.CanOpen( data, SourceFormat.Xml, new Recorder() ) )
								{
									return imageType.Name;
								}						
							}
							foreach(IDocumentHandler imageType in Loaders)
							{
								if ( imageType.SupportsWrite && imageType.CanOpen( data, SourceFormat.Stream, new Recorder() ) )
								{
									return imageType.Name;
								}						
							}
						}
					}
					return null;
				}


                /// <summary>
                /// Gets the file filters.
                /// </summary>
                /// <returns>System.String.</returns>
                public string BuildOpenFileFilter()
                {
                    // Builds one combined entry plus one entry per writable handler. For a handler
                    // named X with ".a" and ".b", the result is "All Documents
                    // (*.xml;*.a;*.b)|*.xml;*.a;*.b|X Documents (*.a;*.b)|*.a;*.b|XML Documents
                    // (*.xml)|*.xml|All files (*.*)|*.*".
                    ArrayList filterArrayList = new ArrayList();
                    System.Text.StringBuilder globalFilterBuilder = new System.Text.StringBuilder( "*.xml;" );
                    Hashtable extensionList = new Hashtable();
                    foreach (IDocumentHandler imageType in Loaders)
                    {
                        if (imageType.SupportsWrite)
                        {
                            System.Text.StringBuilder localFilterBuilder = new System.Text.StringBuilder();
                            foreach (string ext in imageType.Extensions)
                            {
                                localFilterBuilder.AppendFormat("*{0};", ext);
                                // Each extension enters the combined pattern once, even when
                                // several handlers list it; the Hashtable lookup is
                                // case-sensitive.
                                if (!extensionList.Contains(ext))
                                {
                                    globalFilterBuilder.AppendFormat("*{0};", ext);
                                    extensionList.Add(ext, true);
                                }
                            }
                            // Drops the trailing ';' left by the loop, so "*.a;*.b;" becomes
                            // "*.a;*.b".
                            localFilterBuilder.Length--;
                            filterArrayList.Add(string.Format("{0} Documents ({1})|{1}", imageType.Name, localFilterBuilder));
                        }
                    }
                    filterArrayList.Add("XML Documents (*.xml)|*.xml");
                    // The fixed XML entry is sorted together with the handler entries, so those
                    // entries come out in alphabetical order of their text.
                    filterArrayList.Sort();
                    // Drops the last ';' from the combined pattern, which always holds at least
                    // "*.xml;".
                    globalFilterBuilder.Length--;
                    System.Text.StringBuilder resultBuilder = new System.Text.StringBuilder();
                    resultBuilder.AppendFormat("All Documents ({0})|{0}", globalFilterBuilder);
                    foreach (string itm in filterArrayList)
                    {
                        resultBuilder.AppendFormat("|{0}", itm);
                    }
                    // The result is a list of description|pattern pairs joined by '|', starting
                    // with the combined entry and ending with the all-files entry.
                    resultBuilder.Append("|All files (*.*)|*.*");
                    return resultBuilder.ToString();
                }

                /// <summary>
                /// Gets the file filter.
                /// </summary>
                /// <param name="typeName">Name of the type.</param>
                /// <returns>System.String.</returns>
                public string BuildFilterFor(string typeName)
                {
                    // Unlike the other helpers, this match does not require SupportsWrite, and the
                    // description has no pattern in brackets. A handler named X with ".a" and ".b"
                    // gives "X Documents|*.a;*.b".
                    foreach (IDocumentHandler imageType in Loaders)
                    {
                        if (imageType.Name == typeName)
                        {
                            System.Text.StringBuilder fileFilterBuilder = new System.Text.StringBuilder();
                            fileFilterBuilder.AppendFormat("{0} Documents|", imageType.Name);
                            foreach (string ext in imageType.Extensions)
                            {
                                fileFilterBuilder.AppendFormat("*{0};", ext);
                            }
                            fileFilterBuilder.Length--;
                            return fileFilterBuilder.ToString();
                        }
                    }
                    // Returns an empty string, not null, when no handler has that name; the name
                    // comparison is case-sensitive.
                    return string.Empty;
                }

                /// <summary>
                /// Gets the type names.
                /// </summary>
                /// <returns>ArrayList.</returns>
                public ArrayList GetLoaderNames()
                {
                    // Lists only writable handlers, sorted with the default comparer; these are
                    // the same names FindLoader can return a handler for.
                    ArrayList namesArrayList = new ArrayList();
                    foreach (IDocumentHandler imageType in Loaders)
                    {
                        if (imageType.SupportsWrite)
                        {
                            namesArrayList.Add(imageType.Name);
                        }
                    }
                    namesArrayList.Sort();
                    return namesArrayList;
                }

                /// <summary>
                /// Gets the loader.
                /// </summary>
                /// <param name="typeName">The name.</param>
                /// <returns>The loader, or null.</returns>
                public IDocumentHandler FindLoader(string typeName)
                {
                    foreach (IDocumentHandler imageType in loaders)
                    {
                        // A name that belongs only to a handler without SupportsWrite gives null
                        // here.
                        if ( imageType.SupportsWrite && imageType.Name == typeName )
                            return imageType;
                    }
                    return null;
                }

                public static void SetInstance(ImageLoaderRegistry registry)
                {
                        // Replaces the shared registry. Passing null makes the next Instance
                        // access build a new default registry.
                        instance = registry;
                }
		}
}
