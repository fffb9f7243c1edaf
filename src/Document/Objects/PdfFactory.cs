/*
 * Keeps one process-wide factory in a static field, along with static Settings, Filters and
 * Options tables that every caller shares. Instance only reads that field, while CurrentFactory
 * can also replace it, so the factory assigned last serves all later calls. Each internal New
 * method forwards to a protected abstract Create method, so a concrete subclass decides which
 * object types get built.
 */
using System;
using System.Collections;
using App.Markers;

namespace Document.Objects
{
	/// <summary>
	/// The object factory behind App.Markers.PdfFactory. The constructor of a concrete factory makes
	/// it the current one; Filters lists the security handlers known for opening documents.
	/// </summary>
	internal abstract class PdfFactory
	{
		/// <summary>
		/// Stays null until it is assigned, so a factory must be set before Instance is used.
		/// </summary>
		private static PdfFactory instance;
		private static Hashtable settings = new Hashtable();
		private static ArrayList filters = new ArrayList();
		/// <summary>
		/// No Hashtable is created here, unlike the two fields above, so Options reads null until
		/// something sets it.
		/// </summary>
		private static Hashtable options;

		public static PdfFactory Instance
		{
			get { return instance; }
		}

		public static PdfFactory CurrentFactory
		{
			get { return instance; }
			set { instance = value; }
		}

		public static Hashtable Settings
		{
			get { return settings; }
		}

		public static ArrayList Filters
		{
			get { return filters; }
		}

		public static Hashtable Options
		{
			get { return options; }
			set { options = value; }
		}

		protected abstract PlatformKind Platform { get; }
		protected abstract App.Markers.Document CreateDocument(string path, OpenMode mode, System.IO.FileShare share, string password, DocumentSecurity security, ErrorHandler errorHandler);
		protected abstract App.Markers.Document CreateDocument(System.IO.Stream stream, OpenMode mode, System.IO.FileShare share, string password, DocumentSecurity security, ErrorHandler errorHandler);
		protected abstract PdfBoolean CreateBoolean(Boolean value);
		protected abstract PdfInteger CreateInteger(long value);
		protected abstract PdfReal CreateReal(double value);
		protected abstract PdfString CreateString(string value);
		protected abstract PdfString CreateUnicodeString(string text);
		protected abstract PdfName CreateNameObject(string value);
		protected abstract PdfArray CreateReference(int capacity);
		protected abstract PdfDictionary CreateDictionary();
		protected abstract PdfNull CreateNull();
		protected abstract PdfReference CreateIndirect();
		protected abstract PdfStream CreateStream(System.IO.Stream stream, long offset, long length, PdfDictionary dictionary, Boolean encoded);
		protected abstract PdfStream CreateStream(byte[] data, int offset, int length, Boolean copy, PdfDictionary dictionary, Boolean encoded);

		/// <summary>
		/// The cast picks the Stream overload, because a bare null would fit both it and the string
		/// path overload. The document is opened in Create mode with no share, password, security
		/// or error handler.
		/// </summary>
		internal App.Markers.Document NewDocument() { return CreateDocument((System.IO.Stream)null, OpenMode.Create, System.IO.FileShare.None, null, null, null); }
		internal PdfBoolean NewBoolean(bool value) { return CreateBoolean(value); }
		internal PdfInteger NewInteger(long value) { return CreateInteger(value); }
		internal PdfReal NewReal(double value) { return CreateReal(value); }
		internal PdfString NewString(string value) { return CreateString(value); }
		internal PdfString NewUnicodeString(string value) { return CreateUnicodeString(value); }
		internal PdfName NewName(string value) { return CreateNameObject(value); }
		internal PdfArray NewArray(int capacity) { return CreateReference(capacity); }
		internal PdfDictionary NewDictionary() { return CreateDictionary(); }
		internal PdfNull NewNull() { return CreateNull(); }
		/// <summary>
		/// Covers the whole array from offset 0, with copy passed as false. data.Length is read
		/// first, so null data throws before the factory is reached.
		/// </summary>
		internal PdfStream NewStream(byte[] data, PdfDictionary dictionary, bool encoded) { return CreateStream(data, 0, data.Length, false, dictionary, encoded); }
	}
}
