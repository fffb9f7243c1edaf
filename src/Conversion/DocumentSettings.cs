/*
 * Exposes one Core.Legacy.ConversionOptions through flat properties. Each property reads and
 * writes straight through to a part of Document (Page, FontOptions, Image, PdfOptions,
 * WordOptions, XhtmlOptions) and keeps no value of its own. The Create overloads build the options
 * empty, from a path or from a stream, and Save writes them to a path. DocumentWriter hands
 * Document to the renderer it builds and copies the Events handlers when they are present.
 */
namespace Conversion {
	[System.Runtime.InteropServices.Guid("8A862605-C16A-4603-BE24-20B37B03122E")]
	[System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
	internal partial class DocumentSettings {
		/// <summary>
		/// GetDocument returns this same object, so changes made through it and through these
		/// properties land on the same options.
		/// </summary>
		internal Core.Legacy.ConversionOptions Document;
		/// <summary>
		/// No constructor here sets this field; a DocumentWriter built with these settings copies
		/// its four handlers only when it is non-null.
		/// </summary>
		internal Core.Legacy.DocumentEvents Events;


		internal DocumentSettings(Core.Legacy.ConversionOptions document) {
			this.Document = document;
		}

		/// <summary>
		/// Each overload wraps newly made options, so two settings objects never share options
		/// through Create.
		/// </summary>
		public static DocumentSettings Create() { return new DocumentSettings(new Core.Legacy.ConversionOptions()); }
		public static DocumentSettings Create(string path) { return new DocumentSettings(new Core.Legacy.ConversionOptions(path)); }
		public static DocumentSettings Create(System.IO.Stream stream) { return new DocumentSettings(new Core.Legacy.ConversionOptions(stream)); }
		public void Save(string path) { Document.Save(path); }

		public Core.Legacy.ConversionOptions GetDocument() {
			return this.Document;
		}

		/// <summary>
		/// The page's width.
		/// </summary>
		public double PageWidth {
			get { return Document.Page.Width; }
			set { Document.Page.Width = value; }
		}

		/// <summary>
		/// The page's height.
		/// </summary>
		public double PageHeight {
			get { return Document.Page.Height; }
			set { Document.Page.Height = value; }
		}

		/// <summary>
		/// The page's left margin.
		/// </summary>
		public double PageMarginLeft {
			// The margin properties read and write the page's Crop values, so setting a margin
			// changes the page's crop.
			get { return Document.Page.CropLeft; }
			set { Document.Page.CropLeft = value; }
		}

		/// <summary>
		/// The page's top margin.
		/// </summary>
		public double PageMarginTop {
			get { return Document.Page.CropTop; }
			set { Document.Page.CropTop = value; }
		}

		/// <summary>
		/// The page's right margin.
		/// </summary>
		public double PageMarginRight {
			get { return Document.Page.CropRight; }
			set { Document.Page.CropRight = value; }
		}

		/// <summary>
		/// The page's bottom margin.
		/// </summary>
		public double PageMarginBottom {
			get { return Document.Page.CropBottom; }
			set { Document.Page.CropBottom = value; }
		}

		public string FontFamily {
			// The getter returns ToString of the object that Create made, not the string that was
			// set.
			get { return Document.FontOptions.FontFamily.ToString(); }
			set { Document.FontOptions.FontFamily = App.Drawing.Charting.FontFamily.Create(value); }
		}

		public double FontSize {
			get { return Document.FontOptions.FontSize; }
			set { Document.FontOptions.FontSize = value; }
		}

		public bool ImageEnabled {
			// ImageEnabled is tied to DownsampleImages, and ImageQuality to MaxResolution.
			get { return Document.Image.DownsampleImages; }
			set { Document.Image.DownsampleImages = value; }
		}

		public int ImageQuality {
			get { return Document.Image.MaxResolution; }
			set { Document.Image.MaxResolution = value; }
		}

		public bool EmbedFonts {
			get { return Document.PdfOptions.EmbedSystemFonts; }
			set { Document.PdfOptions.EmbedSystemFonts = value; }
		}

		public bool CompressStreams {
			get { return Document.PdfOptions.CompressStreams; }
			set { Document.PdfOptions.CompressStreams = value; }
		}

		public bool PrintEnabled {
			// These flags live in PdfOptions and are separate from the DocumentInfo flags that
			// DocumentPermissions changes; the writer passes the two to the renderer separately.
			get { return Document.PdfOptions.PrintEnabled; }
			set { Document.PdfOptions.PrintEnabled = value; }
		}

		public bool CopyEnabled {
			get { return Document.PdfOptions.CopyEnabled; }
			set { Document.PdfOptions.CopyEnabled = value; }
		}

		public bool EditEnabled {
			get { return Document.PdfOptions.EditEnabled; }
			set { Document.PdfOptions.EditEnabled = value; }
		}

        public string PdfVersion {
			// Both directions go through ConformanceLevelConverter, so a string it can't parse
			// does not become a stored value.
			get { return Drawing.Document.Pdf.ConformanceLevelConverter.ToString(Document.PdfOptions.PdfConformance); }
			set { Document.PdfOptions.PdfConformance = Drawing.Document.Pdf.ConformanceLevelConverter.Parse(value); }
		}

		public string Title {
			get { return Document.PdfOptions.Title; }
			set { Document.PdfOptions.Title = value; }
		}

		public string Author {
			get { return Document.PdfOptions.Author; }
			set { Document.PdfOptions.Author = value; }
		}

		public bool OpenAfterSave {
			// DocumentWriter.Save reads this only after a successful save to a path; then it
			// starts the saved file and turns any failure into a warning.
			get { return Document.PdfOptions.OpenAfterSave; }
			set { Document.PdfOptions.OpenAfterSave = value; }
		}

		public bool LinksEnabled {
			get { return Document.WordOptions.LinksEnabled; }
			set { Document.WordOptions.LinksEnabled = value; }
		}

		public bool OutlinesEnabled {
			// Tied to AddBookmarks in WordOptions, which is separate from the XhtmlOptions flag
			// behind Bookmarks.
			get { return Document.WordOptions.AddBookmarks; }
			set { Document.WordOptions.AddBookmarks = value; }
		}

		public double Scale {
			get { return Document.WordOptions.Scale; }
			set { Document.WordOptions.Scale = value; }
		}

		public bool Rotate {
			get { return Document.WordOptions.Rotate; }
			set { Document.WordOptions.Rotate = value; }
		}

		public bool Bookmarks {
			get { return Document.XhtmlOptions.Bookmarks; }
			set { Document.XhtmlOptions.Bookmarks = value; }
		}
	}
}
