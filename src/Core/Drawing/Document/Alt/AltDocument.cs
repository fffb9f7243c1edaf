/*
 * Holds the page list, the shared ResourceSet and the output writer of an alternate-format drawing
 * document. The constructor reads the output options from the drawing context and sets the
 * context's font embedding switches from them. It also hooks ShouldInclude into the context's
 * layer filter. AddPath and CreatePage create pages and groups that all draw into the one
 * ResourceSet. A writer must be chosen through SetWriter before Save, which runs the base save and
 * then lets that writer emit the whole document to the stream.
 */
using System;
using System.Collections;
using App.Core;
using Core.Drawing.Document.Alt.Graphics; using Core.Drawing.Document.Alt.Resources;

using Reader.Drawing;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using App.Drawing.FontSettings;

namespace Core.Drawing.Document.Alt
{
	/// <summary>
	/// Summary description for AltDocument.
	/// </summary>
	internal class AltDocument : DocumentModel, IDocumentItem
	{
		#region Methods

		public AltDocument (XpsDrawingContext context, RenderContext renderContext) : base (context, renderContext)
		{
			this.Resources = new ResourceSet ();
			
			// The context's resources must hold an "alt-output" child of type AltOutputOptions,
			// because the next two lines read from it.
			this.OutputOptions = context.Resources.GetChild( "alt-output" ) as AltOutputOptions;
			// Font subsets are only made when system fonts are embedded too. Both options true
			// gives Compact true, while EmbedSystemFonts false gives false whatever
			// MakeFontSubsets says.
			context.Compact = this.OutputOptions.EmbedSystemFonts && this.OutputOptions.MakeFontSubsets;			
			context.Embedded = this.OutputOptions.EmbedSystemFonts;

			context.LayerFilter += new FilterPredicate( this.ShouldInclude );
		}
		
		internal void SetWriter (DocumentWriter documentWriter)
		{
			writer = documentWriter;
		}

		/// <summary>
		/// Matching ignores case, so "PDF" and "pdf" both pick PdfWriter2. Null or empty text
		/// clears the writer, and any other text leaves the current writer in place.
		/// </summary>
		public void SetWriter (string format)
		{
			if (format == null || format.Length == 0)
				this.writer = null;
			else
				switch (format.ToLower ())
				{
					case "pdf":
						this.writer = new PdfWriter2 (this);
						break;
					
					case "alt":
						this.writer = new AltWriter(this);
						break;
				}
		}

		/// <summary>
		/// Modes other than Default and Alt leave the current writer unchanged.
		/// </summary>
		public void SetWriter (AlternateMode mode)
		{
			switch (mode)
			{
				case AlternateMode.Default:
					this.writer = new PdfWriter2 (this);
					break;

				case AlternateMode.Alt:
					this.writer = new AltWriter (this);
					break;
			}
		}
		#endregion Methods
		
		/// <summary>
		/// With EmbedSystemFontsAlways off, every layer passes; with it on, only layers whose args
		/// report IsEmbedded pass.
		/// </summary>
		public bool ShouldInclude( FilterArgs args )
		{
			return !this.OutputOptions.EmbedSystemFontsAlways || args.IsEmbedded;
		}

		public override DocumentObject CreatePage (BoundingBox size)
		{
			return new AltGroup (this, size, this.Resources );
		}

		public override LayeredPage AddPath (BoundingBox size)
		{
			// The new page's index is the list count before it is added, so pages are numbered 0,
			// 1, 2 in the order AddPath is called.
			AltPage page = new AltPage (this, paths.Count, size, this.Resources );
			paths.Add (page);
			return page;
		}

		public override void Save (System.IO.Stream stream, string fileName, DocumentInfo info, bool option)
		{
			// The base save runs first and the writer second, so a writer must already have been
			// set by a SetWriter overload or by the factory.
			base.Save (stream, fileName, info, option);

			writer.WriteDocument( stream );
		}

		public void PlaceDocument(DocumentModel source, PageBase page)
		{
			// A document can be placed only once; a second call throws.
			if (Document != null)
				throw new Exception("Document is already placed.");
			
			this.document = source;
		}
		
		#region Properties
		
		public DocumentModel Document
		{
			get {return document;}
		}
		
		public XmlSource Owner
		{
			get {return owner;}
		}

		public string Name
		{
			get {return name;}
			set {name = value;}
		}

		System.Collections.IList IDocumentItem.Children
		{
			get {return paths;}
		}
				
		public System.Collections.IDictionary Properties
		{
			get {return properties;}
		}
		
		public Hashtable Cache
		{
			get {return cache;}
		}

		public ArrayList History
		{
			get {return history;}
		}

		public OutlineTree Layout
		{
			get {return layout;}
		}
		#endregion Properties

		#region Fields

		internal AltOutputOptions OutputOptions;

		internal ResourceSet Resources;
		private DocumentWriter writer;

		private DocumentModel document;
		private XmlSource owner;
		private string name;

		private IDictionary properties;

		private Hashtable cache;
		private ArrayList history;
		private OutlineTree layout;

		#endregion Fields
	}
}
