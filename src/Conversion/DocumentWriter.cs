namespace Conversion {
	[System.Runtime.InteropServices.Guid("D400BD29-7A03-4b5a-9E44-EDEAF317B22D")]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	internal class DocumentWriter : System.IDisposable {
		private System.IO.Stream stream;
		private bool closeStream;
		private DocumentSettings settings;
		private string path;
		    
	    /// <summary>
		/// The format of document to transform into.
		/// </summary>
		internal DestinationFormat Format;
		
		internal App.Drawing.Document.DocumentModel Renderer;
		
		/// <summary>
		/// The information to specify encryption and access permissions for the PDF document.
		/// </summary>
		private App.Core.DocumentInfo documentInfo;
		
		/// <summary>
		/// Control what user can do and what not with the PDF document.
		/// </summary>
		private DocumentPermissions permissions;

		private PageStartedHandler pageStarted;
		private PageFinishedHandler pageFinished;
		private WarningHandler warning;
		private ProgressHandler progress;

		private static void CheckEdition(int format) {
		}


		/// <summary>
		/// Creates a new PDF or surface renderer.
		/// </summary>
		/// <param name="stream">An instance of a System.IO.Stream that would receive the output document. The stream must be writeable.</param>
		/// <param name="closeStream">True to close the stream automatically after saving the document, false to leave it open.</param>
		/// <param name="format">The format of document to transform into.</param>
		internal DocumentWriter(System.IO.Stream stream, string path, bool closeStream, DestinationFormat format, DocumentSettings settings) {
			// All fields are stored before the renderer is built, because the default branch of
			// the switch below relies on stream and closeStream when it rejects the format.
			this.stream = stream;
			this.closeStream = closeStream;
			this.Format = format;
			this.settings = settings;
			this.path = path;
			CheckEdition((int)format);

			// Create encryption and permissions handler.
			documentInfo = new App.Core.DocumentInfo();
			// Permissions share the same DocumentInfo that Save hands to the renderer, so rights
			// set through Permissions reach the written document.
			permissions = new DocumentPermissions(documentInfo, format);

			// Create a document of the specified type.
			switch (format) {
				case DestinationFormat.Pdf2:
					Renderer = new Drawing.Document.Pdf.PdfRenderer(new App.Core.Recorder(), settings.Document, new App.Drawing.Document.RenderContext());
					break;
				case DestinationFormat.Rtf:
					Renderer = new App.Drawing.Document.Xps.XpsRenderer(new Reader.Drawing.XpsDrawingContext((App.Drawing.FontSettings.DrawingHost)null, new App.Core.Recorder(), (App.Core.ConfigNode)settings.Document), new App.Drawing.Document.RenderContext());
					break;
				case DestinationFormat.Html2:
					Renderer = new App.Drawing.Document.PostScript.PsRenderer(new App.Core.Recorder(), settings.Document, new App.Drawing.Document.RenderContext());
					break;
				case DestinationFormat.Tiff2:
					Renderer = new App.Drawing.Document.Surface.DocumentFormatter(new Reader.Drawing.XpsDrawingContext((App.Drawing.FontSettings.DrawingHost)null, new App.Core.Recorder(), (App.Core.ConfigNode)settings.Document), new App.Drawing.Document.RenderContext(), "TIFF - Tag Image File Format");
					break;
				case DestinationFormat.Alt:
					Renderer = new Core.Drawing.Document.Alt.AltDocument(new Reader.Drawing.XpsDrawingContext((App.Drawing.FontSettings.DrawingHost)null, new App.Core.Recorder(), (App.Core.ConfigNode)settings.Document), new App.Drawing.Document.RenderContext());
					((Core.Drawing.Document.Alt.AltDocument)Renderer).SetWriter("alt");
					break;
				default:
					// An unsupported format still closes an owned stream before throwing.
					// Otherwise the FileStream opened by a path-based Create would stay open,
					// because the caller never gets a writer to dispose; the empty file it made
					// goes too.
					if (closeStream) {
						stream.Close();
						DeleteOutput();
					}
					throw new System.ArgumentException("Unknown destination format.");
			}

			// Default handlers from the settings are merged into the private delegates here. They
			// are attached to the renderer only for the duration of Save.
			if (settings.Events != null) {
				pageStarted += settings.Events.PageStarted;
				pageFinished += settings.Events.PageFinished;
				progress += settings.Events.Progress;
				warning += settings.Events.ReportWarning;
			}
		}

		/// <summary>
		/// Creates a new PDF or surface renderer.
		/// </summary>
		/// <param name="format">The format of document to transform into.</param>
		internal DocumentWriter(DestinationFormat format, DocumentSettings settings) {
			// This constructor has no output stream, so it is meant for in-memory page images
			// only. ImagePages is the only format it accepts.
			this.Format = format;
			this.settings = settings;

			// Create encryption and permissions handler.
			documentInfo = new App.Core.DocumentInfo();
			permissions = new DocumentPermissions(documentInfo, format);
			CheckEdition((int)format);

			// Create a document of the specified type.
			switch (format) {
				case DestinationFormat.ImagePages:
					Renderer = new App.Drawing.Document.Surface.DocumentFormatter(new Reader.Drawing.XpsDrawingContext((App.Drawing.FontSettings.DrawingHost)null, new App.Core.Recorder(), (App.Core.ConfigNode)settings.Document), new App.Drawing.Document.RenderContext());
					break;
				default:
					if (closeStream) {
						stream.Close();
					}
					throw new System.ArgumentException("Unknown destination format.");
			}

			if (settings.Events != null) {
				pageStarted += settings.Events.PageStarted;
				pageFinished += settings.Events.PageFinished;
				progress += settings.Events.Progress;
				warning += settings.Events.ReportWarning;
			}
		}

		/// <summary>
		/// Creates a new PDF or surface renderer.
		/// </summary>
		/// <param name="path">The path to a PDF or surface file to create - if the file exists it will be overwritten.</param>
		/// <param name="format">The format of document to transform into.</param>
		public static DocumentWriter Create(string path, DestinationFormat format, DocumentSettings settings) { return new DocumentWriter(new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write), path, true, format, settings); }
		/// <summary>
		/// Creates a new PDF or surface renderer.
		/// </summary>
		/// <param name="stream">An instance of a System.IO.Stream that would receive the output document. The stream must be writeable.</param>
		/// <param name="closeStream">True to close the stream automatically after saving the document, false to leave it open.</param>
		/// <param name="format">The format of document to transform into.</param>
		public static DocumentWriter Create(System.IO.Stream stream, bool closeStream, DestinationFormat format, DocumentSettings settings) { return new DocumentWriter(stream, null, closeStream, format, settings); }
		/// <summary>
		/// Creates a new PDF or surface renderer.
		/// </summary>
		/// <param name="stream">An instance of a System.IO.Stream that would receive the output document. The stream must be writeable.</param>
		/// <param name="closeStream">True to close the stream automatically after saving the document, false to leave it open.</param>
		/// <param name="format">The format of document to transform into.</param>
		public static DocumentWriter Create(System.IO.Stream stream, bool closeStream, DestinationFormat format) { return new DocumentWriter(stream, null, closeStream, format, DocumentSettings.Create()); }
		/// <summary>
		/// Creates a new PDF or surface renderer.
		/// </summary>
		/// <param name="stream">An instance of a System.IO.Stream that would receive the output document. The stream must be writeable.</param>
		/// <param name="format">The format of document to transform into.</param>
		public static DocumentWriter Create(System.IO.Stream stream, DestinationFormat format) { return new DocumentWriter(stream, null, false, format, DocumentSettings.Create()); }

		/// <summary>
		/// Creates a new PDF renderer.
		/// </summary>
		/// <param name="path">The path to a PDF file to create - if the file exists it will be overwritten.</param>
		public static DocumentWriter CreatePdf(string path, DocumentSettings settings) { return new DocumentWriter(new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write), path, true, DestinationFormat.Pdf2, settings); }
		/// <summary>
		/// Creates a new PDF renderer.
		/// </summary>
		/// <param name="path">The path to a PDF file to create - if the file exists it will be overwritten.</param>
		public static DocumentWriter CreatePdf(string path) { return new DocumentWriter(new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write), path, true, DestinationFormat.Pdf2, DocumentSettings.Create()); }
		/// <summary>
		/// Creates a new PDF renderer.
		/// </summary>
		/// <param name="stream">An instance of a System.IO.Stream that would receive the output document. The stream must be writeable.</param>
		/// <param name="closeStream">True to close the stream automatically after saving the document, false to leave it open.</param>
		public static DocumentWriter CreatePdf(System.IO.Stream stream, bool closeStream, DocumentSettings settings) { return new DocumentWriter(stream, null, closeStream, DestinationFormat.Pdf2, settings); }
		/// <summary>
		/// Creates a new PDF renderer.
		/// </summary>
		/// <param name="stream">An instance of a System.IO.Stream that would receive the output document. The stream must be writeable.</param>
		public static DocumentWriter CreatePdf(System.IO.Stream stream) { return new DocumentWriter(stream, null, false, DestinationFormat.Pdf2, DocumentSettings.Create()); }

		/// <summary>
		/// Creates a new RTF renderer.
		/// </summary>
		/// <param name="path">The path to a RTF file to create - if the file exists it will be overwritten.</param>
		public static DocumentWriter CreateRtf(string path, DocumentSettings settings) { return new DocumentWriter(new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write), path, true, DestinationFormat.Rtf, settings); }
		/// <summary>
		/// Creates a new RTF renderer.
		/// </summary>
		/// <param name="path">The path to a RTF file to create - if the file exists it will be overwritten.</param>
		public static DocumentWriter CreateRtf(string path) { return new DocumentWriter(new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write), path, true, DestinationFormat.Rtf, DocumentSettings.Create()); }
		/// <summary>
		/// Creates a new RTF renderer.
		/// </summary>
		/// <param name="stream">An instance of a System.IO.Stream that would receive the output document. The stream must be writeable.</param>
		/// <param name="closeStream">True to close the stream automatically after saving the document, false to leave it open.</param>
		public static DocumentWriter CreateRtf(System.IO.Stream stream, bool closeStream, DocumentSettings settings) { return new DocumentWriter(stream, null, closeStream, DestinationFormat.Rtf, settings); }
		/// <summary>
		/// Creates a new RTF renderer.
		/// </summary>
		/// <param name="stream">An instance of a System.IO.Stream that would receive the output document. The stream must be writeable.</param>
		public static DocumentWriter CreateRtf(System.IO.Stream stream) { return new DocumentWriter(stream, null, false, DestinationFormat.Rtf, DocumentSettings.Create()); }

		/// <summary>
		/// Creates a new HTML renderer.
		/// </summary>
		/// <param name="path">The path to a HTML file to create - if the file exists it will be overwritten.</param>
		public static DocumentWriter CreateHtml(string path, DocumentSettings settings) { return new DocumentWriter(new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write), path, true, DestinationFormat.Html2, settings); }
		/// <summary>
		/// Creates a new HTML renderer.
		/// </summary>
		/// <param name="path">The path to a HTML file to create - if the file exists it will be overwritten.</param>
		public static DocumentWriter CreateHtml(string path) { return new DocumentWriter(new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write), path, true, DestinationFormat.Html2, DocumentSettings.Create()); }
		/// <summary>
		/// Creates a new HTML renderer.
		/// </summary>
		/// <param name="stream">An instance of a System.IO.Stream that would receive the output document. The stream must be writeable.</param>
		/// <param name="closeStream">True to close the stream automatically after saving the document, false to leave it open.</param>
		public static DocumentWriter CreateHtml(System.IO.Stream stream, bool closeStream, DocumentSettings settings) { return new DocumentWriter(stream, null, closeStream, DestinationFormat.Html2, settings); }
		/// <summary>
		/// Creates a new HTML renderer.
		/// </summary>
		/// <param name="stream">An instance of a System.IO.Stream that would receive the output document. The stream must be writeable.</param>
		public static DocumentWriter CreateHtml(System.IO.Stream stream) { return new DocumentWriter(stream, null, false, DestinationFormat.Html2, DocumentSettings.Create()); }

		/// <summary>
		/// Creates a new TIFF renderer.
		/// </summary>
		/// <param name="path">The path to a TIFF file to create - if the file exists it will be overwritten.</param>
		public static DocumentWriter CreateTiff(string path, DocumentSettings settings) { return new DocumentWriter(new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write), path, true, DestinationFormat.Tiff2, settings); }
		/// <summary>
		/// Creates a new TIFF renderer.
		/// </summary>
		/// <param name="path">The path to a TIFF file to create - if the file exists it will be overwritten.</param>
		public static DocumentWriter CreateTiff(string path) { return new DocumentWriter(new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write), path, true, DestinationFormat.Tiff2, DocumentSettings.Create()); }
		/// <summary>
		/// Creates a new TIFF renderer.
		/// </summary>
		/// <param name="stream">An instance of a System.IO.Stream that would receive the output document. The stream must be writeable.</param>
		/// <param name="closeStream">True to close the stream automatically after saving the document, false to leave it open.</param>
		public static DocumentWriter CreateTiff(System.IO.Stream stream, bool closeStream, DocumentSettings settings) { return new DocumentWriter(stream, null, closeStream, DestinationFormat.Tiff2, settings); }
		/// <summary>
		/// Creates a new TIFF renderer.
		/// </summary>
		/// <param name="stream">An instance of a System.IO.Stream that would receive the output document. The stream must be writeable.</param>
		public static DocumentWriter CreateTiff(System.IO.Stream stream) { return new DocumentWriter(stream, null, false, DestinationFormat.Tiff2, DocumentSettings.Create()); }

		/// <summary>
		/// Creates a new surface (image and print) renderer.
		/// </summary>
		public static DocumentWriter CreateImagePages() { return new DocumentWriter(DestinationFormat.ImagePages, DocumentSettings.Create()); }
		/// <summary>
		/// Creates a new surface (image and print) renderer.
		/// </summary>
		public static DocumentWriter CreateImagePages(DocumentSettings settings) { return new DocumentWriter(DestinationFormat.ImagePages, settings); }

		/// <summary>
		/// Forwards each non-null handler to the renderer's Recorder. It must be paired with
		/// UnsubscribeEvents so that repeated saves do not attach the same handlers twice.
		/// </summary>
		internal void SubscribeEvents() { 
			if (progress != null) {
				Renderer.Recorder.Progress += new App.Core.Recorder.ProgressHandler(progress.Invoke); 
			}
			if (warning != null) {
				Renderer.Recorder.Messages.ReportAdded += new App.Core.Recorder.ReportLog.ReportAddedHandler(warning.Invoke); 
			}
			if (pageStarted != null) {
				Renderer.Recorder.NodeStarted += new App.Core.Recorder.NodeStartedHandler(pageStarted.Invoke); 
			}
			if (pageFinished != null) {
				Renderer.Recorder.NodeClosed += new App.Core.Recorder.NodeClosedHandler(pageFinished.Invoke); 
			}
		}

		/// <summary>
		/// Builds new delegates over the same Invoke targets. Removal matches because delegate
		/// equality compares target and method.
		/// </summary>
		internal void UnsubscribeEvents() { 
			if (progress != null) {
				Renderer.Recorder.Progress -= new App.Core.Recorder.ProgressHandler(progress.Invoke); 
			}
			if (warning != null) {
				Renderer.Recorder.Messages.ReportAdded -= new App.Core.Recorder.ReportLog.ReportAddedHandler(warning.Invoke); 
			}
			if (pageStarted != null) {
				Renderer.Recorder.NodeStarted -= new App.Core.Recorder.NodeStartedHandler(pageStarted.Invoke); 
			}
			if (pageFinished != null) {
				Renderer.Recorder.NodeClosed -= new App.Core.Recorder.NodeClosedHandler(pageFinished.Invoke); 
			}
		}

		/// <summary>
		/// Sets the resolution at which this surface-based document will be saved
		/// </summary>
		/// <param name="dpi">The required resolution, in dpi.</param>
		public void SetResolution(float dpi) {
			// Accepts a resolution above 10 and up to 600 dpi. For example, 10 is rejected and 600
			// is accepted.
			if (dpi <= 10 || dpi > 600) {
				throw new System.ArgumentOutOfRangeException("dpi");
			}
			// Only the TIFF renderer is a DocumentFormatter with a Resolution property here. Other
			// formats throw.
			if (Format == DestinationFormat.Tiff2) {
				((App.Drawing.Document.Surface.DocumentFormatter)Renderer).Resolution = dpi;
				return;
			}
			throw new System.InvalidOperationException(string.Format("Can not set resolution for {0} documents.", Format));
		}

		/// <summary>
		/// Saves a specific page of this surface-based document to a GDI+ drawing surface.
		/// </summary>
		/// <param name="pageNr">The 0-based index of the page to store in the image.</param>
		/// <param name="bmp">An instance of a GDI+ drawing surface object to store the page image.</param>
		/// <param name="bounds">The required size of the page on the bitmap - it is stretched or shrinked proportionally.</param>
		public void RenderPage(int pageNr, System.Drawing.Image bmp, System.Drawing.RectangleF bounds) {
			// Only the ImagePages renderer produces SurfacePage children, and the cast below
			// depends on that.
			if (Format != DestinationFormat.ImagePages) {
				throw new System.InvalidOperationException(string.Format("Can not save GDI+ pages for {0} documents.", Format));
			}

			// Page indices are 0-based and must be below Children.Count. An empty document
			// therefore rejects every index.
			if (pageNr < 0 || pageNr >= Renderer.Children.Count) {
				throw new System.ArgumentOutOfRangeException("pageNr");
			}

			// The Graphics object is created over the caller's image and disposed here. The image
			// itself stays owned by the caller.
			using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp)) {
				App.Drawing.Document.Surface.SurfacePage p = (App.Drawing.Document.Surface.SurfacePage)Renderer.Children[pageNr];

				// Maps the page bounds onto the target rectangle. Passing Bottom as the second and
				// Top as the fourth coordinate sets the vertical orientation of the mapping.
				g.Transform = (System.Drawing.Drawing2D.Matrix)Reader.Drawing.AffineTransform.BetweenRects(p.Bounds, new App.Core.BoundingBox((double)bounds.Left, (double)bounds.Bottom, (double)bounds.Right, (double)bounds.Top));
				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
				// The page draws with a clone of the transform, so changes it makes to the
				// Graphics transform do not alter the matrix it was given.
				p.Draw(g, (Reader.Drawing.AffineTransform)g.Transform.Clone(), new App.Drawing.Document.RenderOptions());
			}
		}

		/// <summary>
		/// Saves a specific page of this surface-based document to a GDI+ drawing surface.
		/// </summary>
		/// <param name="pageNr">The 0-based index of the page to store in the image.</param>
		/// <param name="gfx">An instance of a GDI+ drawing surface object to store the page image.</param>
		/// <param name="bounds">The required size of the page on the bitmap - it is stretched or shrinked proportionally.</param>
		public void RenderPage(int pageNr, System.Drawing.Graphics gfx, System.Drawing.RectangleF bounds) {
			if (Format != DestinationFormat.ImagePages) {
				throw new System.InvalidOperationException(string.Format("Can not save GDI+ pages for {0} documents.", Format));
			}

			if (pageNr < 0 || pageNr >= Renderer.Children.Count) {
				throw new System.ArgumentOutOfRangeException("pageNr");
			}

			App.Drawing.Document.Surface.SurfacePage p = (App.Drawing.Document.Surface.SurfacePage)Renderer.Children[pageNr];

			// Unlike the Image overload, this one changes the caller's Graphics transform and
			// quality settings and leaves them changed.
			gfx.Transform = (System.Drawing.Drawing2D.Matrix)Reader.Drawing.AffineTransform.BetweenRects(p.Bounds, new App.Core.BoundingBox((double)bounds.Left, (double)bounds.Bottom, (double)bounds.Right, (double)bounds.Top));
			gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			gfx.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
			p.Draw(gfx, (Reader.Drawing.AffineTransform)gfx.Transform.Clone(), new App.Drawing.Document.RenderOptions());
		}
        
        /// <summary>
        /// Renders one page to a new bitmap and writes it to a file. The path and dpi are checked
        /// before the format and the page index.
        /// </summary>
        public void SavePageAsImage(int pageNr, string path, System.Drawing.Imaging.ImageFormat imageFormat, float dpi) {
            if (path == null) {
                throw new System.ArgumentNullException("path");
            }
            if (path.Length == 0) {
                throw new System.ArgumentException("Output path is empty.");
            }
            
            if (dpi <= 10 || dpi > 600) {
                throw new System.ArgumentOutOfRangeException("dpi");
            }

            if (Format != DestinationFormat.ImagePages) {
                throw new System.InvalidOperationException(string.Format("Can not save GDI+ pages for {0} documents.", Format));
            }
            
            if (pageNr < 0 || pageNr >= Renderer.Children.Count) {
                throw new System.ArgumentOutOfRangeException("pageNr");
            }

            App.Drawing.Document.Surface.SurfacePage p = (App.Drawing.Document.Surface.SurfacePage)Renderer.Children[pageNr];

            // Page bounds are in points, at 72 per inch. For example, a 612 x 792 page at 150 dpi
            // gives a 1275 x 1650 bitmap. The size is truncated by the int cast.
            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap((int)(p.Bounds.Width * dpi / 72), (int)(p.Bounds.Height * dpi / 72), System.Drawing.Imaging.PixelFormat.Format24bppRgb)) {
                // Stores the dpi in the image metadata so the saved file reports the resolution it
                // was rendered at.
                bmp.SetResolution(dpi, dpi);
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp)) {
                    // A 24bpp bitmap has no alpha channel, so it is filled white first. Areas the
                    // page does not paint then come out white.
                    g.FillRectangle(System.Drawing.Brushes.White, 0, 0, bmp.Width, bmp.Height);

                    // The target box is the whole bitmap in pixels, so the page fills the image
                    // exactly; its top and bottom are swapped, as the bitmap's rows go downwards.
                    g.Transform = (System.Drawing.Drawing2D.Matrix)Reader.Drawing.AffineTransform.BetweenRects(p.Bounds, new App.Core.BoundingBox(0, (double)bmp.Height, (double)bmp.Width, 0));
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                    p.Draw(g, (Reader.Drawing.AffineTransform)g.Transform.Clone(), new App.Drawing.Document.RenderOptions());
                }
                
                // The image is saved after the Graphics object is disposed, so all drawing is
                // flushed into the bitmap.
                bmp.Save(path, imageFormat);
            }
        }

        /// <summary>
        /// The accessors are synchronized, so adding and removing handlers from several threads do
        /// not lose updates to the delegate field.
        /// </summary>
        public event PageStartedHandler PageStarted{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { pageStarted += value;} 
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { pageStarted -= value;}
		}

        public event PageFinishedHandler PageFinished{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { pageFinished += value;} 
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { pageFinished -= value;}
		}

        public event WarningHandler Warning{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { warning += value;} 
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { warning -= value;}
		}

        public event ProgressHandler Progress{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { progress += value;} 
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { progress -= value;}
		}

		/// <summary>
		/// Returns the number of pages in this document.
		/// </summary>
		public int PageCount {
			get {
				return Renderer.Children.Count;
			}
		}

		/// <summary>
		/// Returns the bounds of a page in this document.
		/// </summary>
		/// <param name="pageNr">The 0-based index of the page to measure.</param>
		public System.Drawing.RectangleF GetPageBounds(int pageNr) {
			if (pageNr < 0 || pageNr >= Renderer.Children.Count) {
				throw new System.ArgumentOutOfRangeException("pageNr");
			}

			return (System.Drawing.RectangleF)Renderer.Children[pageNr].Bounds;
		}

        /// <summary>
        /// Transforms the document to the required output format and saves it to the specified destination.
        /// </summary>
        public ConversionResult Save() {
			// After a save, or for the stream-less ImagePages writer, stream is null. A second
			// Save then returns a failed result instead of throwing.
			if (stream == null) {
				return new ConversionResult((System.Exception)new System.InvalidOperationException("Can not save to destination stream."));
			}

			// Handlers are attached only for this save and detached before returning, whether or
			// not writing succeeded.
			SubscribeEvents();

			Converter.LoadLicense(App.Core.Security.CurrentKey);

			System.Exception ea = null;
			// Records the message count before writing, so the result can separate messages
			// produced by this save.
			int errCount = Renderer.Recorder.Messages.Count;

			System.DateTime start = System.DateTime.Now;
			try {
				// The shared DocumentInfo carries the passwords and permissions into the output.
				Renderer.WriteDocument(stream, "", documentInfo, false);
				if (closeStream) {
					stream.Close();
				}
				// Clearing the stream marks this writer as saved, so neither Dispose nor a later
				// Save touches it again.
				stream = null;
			} catch (System.Exception exception) {
				ea = exception;
				// On failure an owned stream is closed before the partial file is deleted, because
				// an open handle would block the deletion.
				if (closeStream) {
					stream.Close();
				}
				stream = null;
				// Only path-based writers delete their output. Any error during cleanup is
				// swallowed, so the original exception is the one reported.
				if (path != null) {
					try {
						System.IO.File.SetAttributes(path, System.IO.FileAttributes.Normal);
						System.IO.File.Delete(path);
					} catch {
					}
				}
			}
			UnsubscribeEvents();
			// The saved file is opened with the system's handler for it; where it can not be, the
			// result warns of it, and the file stays saved.
			if (ea == null && path != null && settings.Document.PdfOptions.OpenAfterSave) {
				try {
					System.Diagnostics.Process.Start(path);
				} catch (System.Exception exception) {
					Renderer.Recorder.Warnings.Add(new App.Core.Warning("The saved file can not be opened: " + exception.Message, "Conversion", path));
				}
			}
			// Exceptions are returned in the result, not thrown.
			return new ConversionResult(System.DateTime.Now - start, Renderer.Recorder, errCount, ea);
		}

		/// <summary>
		/// The user password of the PDF document.
		/// </summary>
		public string UserPassword {
			get { return documentInfo.UserPassword; }
			set {
				// Only PDF stores passwords. Other formats accept null or empty values and throw
				// on anything else.
				switch (Format) {
					case DestinationFormat.Pdf2:
						documentInfo.UserPassword = value;
						break;
					default:
						if (value != null && value.Length > 0) {
							throw new System.InvalidOperationException(string.Format("{0} destinations don't support encryption.", Format));
						}
						break;
				}
			}
		}

		/// <summary>
		/// The owner password of the PDF document.
		/// </summary>
		public string OwnerPassword {
			get { return documentInfo.OwnerPassword; }
			set {
				switch (Format) {
					case DestinationFormat.Pdf2:
						documentInfo.OwnerPassword = value;
						break;
					default:
						if (value != null && value.Length > 0) {
							throw new System.InvalidOperationException(string.Format("{0} destinations don't support encryption.", Format));
						}
						break;
				}
			}
		}

		/// <summary>
		/// If this document will be saved in a destination format which supports access permissions, this property allows control of what access rights the user will have to the document once he opens it. 
		/// </summary>
		public DocumentPermissions Permissions {
			get { return permissions; }
		}

		/// <summary>
		/// Closes the stream only if it is still held and owned. The renderer is always disposed.
		/// </summary>
		/// <summary>
		/// A writer disposed before it saved leaves no file behind, as a failed Save leaves none.
		/// </summary>
		void System.IDisposable.Dispose() {
			if (stream != null && closeStream) {
				stream.Close();
				DeleteOutput();
			}
			Renderer.Dispose();
		}

		private void DeleteOutput() {
			if (path != null) {
				try {
					System.IO.File.Delete(path);
				} catch {
				}
			}
		}

		public void Close() {
			((System.IDisposable)this).Dispose();
		}
	}
}
