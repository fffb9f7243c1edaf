using System;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Resources;
using App.Controls.Common;
using App.Controls.Common.Registration;
using App.Core;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using App.Drawing.Document.Surface;
using Conversion;

namespace App.Controls.Operations
{
	/// <summary>
	/// Runs transformation and formatting operations on documents.
	/// </summary>
	internal class DocumentOperations
	{
		private MessagesTreeViewer messagesViewer = null;
		private Form owner = null;
		///<summary>Constructor</summary>
		///<param name="owner">The form that is the owner of this control</param>
		///<param name="messagesViewer">The tree view display control</param>
		public DocumentOperations(Form owner, MessagesTreeViewer messagesViewer)
		{
			// The license key is loaded before any worker is created, so every operation this
			// instance starts runs after it.
			Converter.LoadLicense("n00F8.n00F9");
			this.owner = owner;
			this.messagesViewer = messagesViewer;
		}

		DocumentInfo options = new DocumentInfo();
		
		public DocumentInfo Options
		{
			get { return options; }
			set { options = value; }
		}

		String outputFormat;

		ResultListItem lastResult;

		/// <summary>
		/// The log row of the last operation that ran to its end (an aborted one leaves the
		/// previous row).
		/// </summary>
		public ResultListItem LastResult
		{
			get { return lastResult; }
		}

		public String OutputFormat
		{
			get { return outputFormat; }
			set { outputFormat =  value; }
		}

		/// <summary>
		/// Applies a stylesheet to an xml document
		/// </summary>
		/// <param name="format">The format used to look up the transformation when no stylesheet is given</param>
		/// <param name="sourceUri">The uri of the xml document</param>
		/// <param name="stylesheetUri">The stylesheet uri</param>
		/// <param name="outputPath">The file where the transformation result of the operation is stored.</param>
		/// <returns>The status of the operation</returns>
		public DocumentOperations.OperationStatus Transform(String format, String sourceUri, String stylesheetUri, String outputPath)
		{
			TransformWorker transformation = new TransformWorker(
                format,
                sourceUri, 
                stylesheetUri, 
                outputPath,
                OutputFormat,
                null);
		
			// The elapsed time covers the whole dialog, including the thread start and the timer's
			// polling delay, not only the transformation.
			long ticks = System.DateTime.Now.Ticks;

            ProgressDialog progressDialog = new ProgressDialog("Transforming...",new ThreadStart(transformation.Execute),owner);
			progressDialog.ShowProgress();

			// On abort the message tree is left untouched and no result node is built; the caller
			// only sees Aborted.
			if(progressDialog.DialogResult == DialogResult.Abort)
			{
                return DocumentOperations.OperationStatus.Aborted;
			}

			// Ticks are 100 ns units, so a difference of 25,000,000 shows as 2.5 sec in the result
			// node.
			ticks = System.DateTime.Now.Ticks - ticks;
            // Failure is decided only by a captured exception; messages recorded by the recorder
            // do not make the status Failed.
            DocumentOperations.OperationStatus status = transformation.Error == null ? DocumentOperations.OperationStatus.Success : DocumentOperations.OperationStatus.Failed;

			// The viewer shows only the latest operation, so earlier results are cleared before
			// the new node is added.
			messagesViewer.Nodes.Clear();
			
			TreeNode tn = TreeBuilder.CreateResultNode(
                transformation.Owner, 
                status, 
                DocumentOperations.OperationStage.Transformation,
				ticks,
                transformation.Error,
                false,
                sourceUri);

			tn.Expand();
			messagesViewer.Nodes.Add(tn);
			lastResult = TreeBuilder.CreateResultItem(transformation.Owner, status, transformation.Error, DocumentOperations.OperationStage.Transformation, ticks, sourceUri, outputPath);
			return status;
		}
		///<summary>Formattes a file</summary>
        ///<param name="sourceUri">The uri of the file to process</param>
        ///<param name="stylesheetUri">The uri of the stylesheet applied to the file</param>
        ///<param name="outputPath">The file where the result of the conversion is stored</param>
        ///<param name="format">Controls if the file is formatted (converted to PDF) or generated (converted to another file type)</param>
        ///<param name="exportType">The type of file to export the file to</param>
        ///<param name="cacheRecords">Controls if the formatting records should be cached for performance</param>
        public DocumentOperations.OperationStatus Format(String sourceUri, String stylesheetUri, String outputPath, String format, String exportType, bool cacheRecords)
		{
            // This recorder is created here, rather than inside the worker, so the result tree can
            // read it after the worker finishes.
            Recorder recorder = new Recorder("Formatting File " + System.IO.Path.GetFileName(sourceUri));
			FormatWorker formatting = new FormatWorker(
                format,
				sourceUri,
				stylesheetUri, 
				outputPath,
                exportType,
                OutputFormat, 
                options, 
                cacheRecords, 
                recorder);
			
			long ticks = System.DateTime.Now.Ticks;

			ProgressForm progressDialog = new ProgressForm("Formatting...",formatting,owner);
			progressDialog.ShowProgress();

			if(progressDialog.DialogResult == DialogResult.Abort)
			{
				return DocumentOperations.OperationStatus.Aborted;
			}

			ticks = System.DateTime.Now.Ticks - ticks;
			
            DocumentOperations.OperationStatus status = formatting.Error == null ? DocumentOperations.OperationStatus.Success : DocumentOperations.OperationStatus.Failed;

			messagesViewer.Nodes.Clear();
			
			TreeNode tn = TreeBuilder.CreateResultNode(
                recorder, 
                status,
				DocumentOperations.OperationStage.Formatting,
				ticks, 
                formatting.Error,
                false,
                sourceUri);

			tn.Expand();
			messagesViewer.Nodes.Add(tn);
			lastResult = TreeBuilder.CreateResultItem(recorder, status, formatting.Error, DocumentOperations.OperationStage.Formatting, ticks, sourceUri, outputPath);
			
			return status;
		}

        ///<summary>Formattes an in line file</summary>
        ///<param name="sourceUri">The uri of the file to process</param>
        ///<param name="stylesheetUri">The uri of the stylesheet applied to the file</param>
        ///<param name="format">Controls if the file is formatted (converted to PDF) or generated (converted to another file type)</param>
        ///<param name="formatter">The XSLFO</param>
        ///<param name="error">Receives the error of the operation, if any</param>
        public DocumentOperations.OperationStatus FormatDocument(String sourceUri, String stylesheetUri, String format, DocumentFormatter formatter, ref Exception error)
        {
            // This overload formats into the caller's formatter, so the worker neither creates nor
            // disposes the document, and its recorder is the formatter's Owner.
            FormatWorker formatting = new FormatWorker(format, sourceUri, stylesheetUri, options, formatter);
			
            long ticks = System.DateTime.Now.Ticks;

            ProgressForm progressDialog = new ProgressForm("Formatting...",formatting,owner);
            progressDialog.ShowProgress();

            if(progressDialog.DialogResult == DialogResult.Abort)
            {
                return		DocumentOperations.OperationStatus.Aborted;
            }

            ticks = System.DateTime.Now.Ticks - ticks;
			
            DocumentOperations.OperationStatus status = formatting.Error== null ? DocumentOperations.OperationStatus.Success : DocumentOperations.OperationStatus.Failed;

			messagesViewer.Nodes.Clear();
			
			TreeNode tn = TreeBuilder.CreateResultNode(
                formatter.Owner, 
                status,
				DocumentOperations.OperationStage.Formatting,
				ticks, 
                formatting.Error,
                false,
                sourceUri);

			tn.Expand();
			messagesViewer.Nodes.Add(tn);
			lastResult = TreeBuilder.CreateResultItem(formatter.Owner, status, formatting.Error, DocumentOperations.OperationStage.Formatting, ticks, sourceUri, null);

            // The error is handed back through the ref parameter as well as the status, so the
            // caller can inspect the exception itself.
            error = formatting.Error;

			return status;
		}

		/// <summary>
		/// The kind of operation
		/// </summary>
		public enum OperationStage
		{
			///<summary>Validation</summary>
            Validation,
			///<summary>Stylesheeting</summary>
            Transformation,
			///<summary>Formatting</summary>
            Formatting,
			///<summary>Saving</summary>
            Saving
		}
		/// <summary>
		/// The result of an operation
		/// </summary>
		public enum OperationStatus
		{
			///<summary>Success</summary>
			Success,
			///<summary>Failed</summary>
			Failed,
			///<summary>Cancelled</summary>
			Aborted

		}
        /// <summary>
        /// Runs on the progress dialog's background thread; Error and Owner are read by the UI
        /// thread after the thread ends.
        /// </summary>
        private class TransformWorker : ITask
		{
            private String format;

			private String sourceUri = String.Empty; 
			
			private String stylesheetUri = String.Empty; 

			private String outputPath = String.Empty; 
			
			private String settingsName = String.Empty; 

            ///<summary>The result of the operation</summary>
            private Exception error = null;

            private Recorder recorder;

            public TransformWorker(String format, String sourceUri, String stylesheetUri, String outputPath, String settingsName, Recorder recorder)
			{
                this.format = format;
				this.sourceUri = sourceUri;
				this.stylesheetUri = stylesheetUri;
				this.outputPath = outputPath;
				this.settingsName = settingsName;
                // A null recorder is replaced so that Owner never returns null for the progress
                // form's polling.
                if ((this.recorder = recorder) == null)
                {
                    this.recorder = new Recorder();
                }
			}
			
			///<summary>Performs the operation</summary>
			public void Execute()
			{
                XmlSource source = null;

                try
                {
                    source = XmlSource.Parse(sourceUri, null);
                    // Parse is given the stylesheet uri; a null result falls back to the
                    // transformation registered for the format. The source owns the stylesheet, so
                    // the transform that uses it up also closes its file.
                    source.SetInner(XmlSource.Parse(stylesheetUri, null), true);

                    if (source.InnerSource != null)
                    {
                        // a custom stylesheet is in use
                        using (Stream xmlStream = source.OpenStream(recorder))
                        {
                            // A document that cannot be read has its warning in the recorder
                            if (xmlStream == null)
                                throw new FileNotFoundException("The document " + sourceUri + " could not be read.");

                            // FileMode.Create truncates an existing output file, so a failed
                            // transform can leave a partial or empty file.
                            using (Stream ws = new FileStream(outputPath, FileMode.Create, FileAccess.Write))
                            {
                                // The result is copied in 4096-byte chunks, so a large output is
                                // never held in one buffer.
                                byte[] buffer = new byte[4096];

                                int bytesRead;
                                while ((bytesRead = xmlStream.Read(buffer, 0, buffer.Length)) > 0)
                                    ws.Write(buffer, 0, bytesRead);
                            }
                        }
                    }
                    else
                    {
                        IDocumentHandler producer = ImageLoaderRegistry.Instance.FindLoader(format);

                        if (producer != null && producer.Metadata != null)
                        {
                            // The transformation is looked up under the metadata key "transform
                            // FO" and must be a PredicateCallback.
                            PredicateCallback t = producer.Metadata["transform FO"] as PredicateCallback;

                            if (t != null)
                            {
                                using (Stream ws = new FileStream(outputPath, FileMode.Create, FileAccess.Write))
                                {
                                    // The callback receives its arguments positionally: source,
                                    // output stream, settings, recorder.
                                    if (t(new object[] {
                                        source,
                                        ws,
                                        DocumentSettings.Create(settingsName),
                                        recorder }))
                                        return;
                                    throw new InvalidOperationException("The document " + sourceUri + " could not be transformed to XSL-FO.");
                                }
                            }
                        }
                        throw new InvalidOperationException("No stylesheet is given and " + (format == null || format.Length == 0 ? "no input type is chosen." : "the input type " + format + " has no transformation of its own."));
                    }
                }
                catch (Exception ex)
				{
					// The error is kept for the caller, which reports the run as Failed; it does not
					// leave the worker thread.
					this.error = ex;
				}
				finally
				{
                    // The stylesheet is disposed separately because disposing the source is not
                    // relied on to release it.
                    if (source != null)
                    {
                        if (source.InnerSource != null)
                        {
                            source.InnerSource.Dispose();
                        }
                        source.Dispose();
                    }
                }
            }
		    
            ///<summary>The results of the transformation</summary>
            public Exception Error
			{
                get { return this.error; }
			}


           public Recorder Owner
            {
                get {return this.recorder;}
            }


		}
        /// <summary>
        /// Runs on the progress form's thread. Created decides ownership: only a document this
        /// worker built is saved or completed, and disposed.
        /// </summary>
        private class FormatWorker : ITask
        {
            private String format;
			
			private String sourceUri = String.Empty; 
			
			private String stylesheetUri = String.Empty; 
			
			private String outputPath = String.Empty; 
			
			private String exportType = String.Empty; 
			
			private String settingsName = String.Empty; 
			
			private DocumentInfo options;
            
            private bool cacheRecords = false;

			///<summary>The result of the operation</summary>
			private Exception error = null;

			private Recorder recorder;
			
			private DocumentModel document;

            public FormatWorker(
                String format,
                String sourceUri, 
                String stylesheetUri, 
                String outputPath, 
                String exportType,
                String settingsName, 
                DocumentInfo options, 
                bool cacheRecords, 
                Recorder recorder)
			{
                this.format = format;
				this.sourceUri = sourceUri;
				this.stylesheetUri = stylesheetUri;
				this.outputPath = outputPath;
				this.exportType = exportType;
				this.settingsName = settingsName;
				this.options = options;
				this.cacheRecords = cacheRecords;
				if ((this.recorder = recorder) == null)
				{
					this.recorder = new Recorder();
				}
			}
			
			public FormatWorker(String format, String sourceUri, String stylesheetUri, DocumentInfo options, DocumentModel document)
			{
                this.format = format;
				this.sourceUri = sourceUri;
				this.stylesheetUri = stylesheetUri;
				this.options = options;
				this.document = document;
				// The document's recorder is shared so progress and messages land in the caller's
				// recorder.
				this.recorder = document.Owner;
			}
			
			///<summary>Performs the operation</summary>
			public void Execute()
			{
                XmlSource source = null;
                bool created = false;

                try
                {
                    // A document is built only when none was supplied, using the export type and
                    // the document from the named settings.
                    if (document == null)
                    {
                        created = true;
                        document = DocumentPipeline.Create(
                            exportType,
                            recorder,
                            DocumentSettings.Create(settingsName).GetDocument());
                    }

                    source = XmlSource.Parse(sourceUri, null);
                    source.SetInner(XmlSource.Parse(stylesheetUri, null), true);

                    // A document that cannot be read has its warning in the recorder; nothing is
                    // placed when no loader reads it
                    if (source == null || source.GetStream(recorder) == null)
                        throw new FileNotFoundException("The document " + sourceUri + " could not be read.");
                    if (document.Process(
                        source, 
                        new PageFactory(document,null),
                        format) == null)
                        throw new InvalidOperationException("The document " + sourceUri + " could not be loaded" + (format == null || format.Length == 0 ? "." : " as " + format + "."));

                    // With caching off the result is saved directly; with caching on the formatter
                    // is only completed, and outputPath is not written here.
                    if (cacheRecords == false && created == true)
                    {
                        document.Save(outputPath, options, cacheRecords);
                    }
                    else if (created)
                    {
                        DocumentFormatter formatter = document as DocumentFormatter;

                        if (formatter != null)
                        {
                            formatter.Complete();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Unlike TransformWorker, the exception is swallowed here and reported only
                    // through Error.
                    this.error = ex;
                }
                finally
                {
                    if (source != null)
                    {
                        if (source.InnerSource != null)
                        {
                            source.InnerSource.Dispose();
                        }
                        source.Dispose();
                    }

                    if (document != null)
                    {
                        // A document passed in by the caller is never disposed here; its lifetime
                        // stays with the caller.
                        if (created)
                        {
                            document.Dispose();
                        }
                    }
                }
            }
		    
			///<summary>The results of the transformation</summary>
			public Exception Error
			{
				get { return this.error; }
			}


			public Recorder Owner
			{
				get {return this.recorder;}
			}

        }



	}
}
