using System.IO;

namespace App.Markers
{
	/// <summary>
	/// A PDF document: the catalog with its page tree, the document information and the table of
	/// indirect objects.
	/// </summary>
	internal abstract class Document
	{
		public abstract IObjectTable Objects { get; }

		public abstract Catalog Catalog { get; }

		public abstract PdfDictionary Info { get; }

		public abstract ISecurityHandler SecurityHandler { get; }

		private Resources resources;

		/// <summary>
		/// The views of this document's resources (colour spaces, functions).
		/// </summary>
		public Resources Resources
		{
			get
			{
				if (resources == null)
					resources = new Resources(this);
				return resources;
			}
		}

		/// <summary>
		/// Appends a page of the given media box to the page tree.
		/// </summary>
		public abstract Page AddPage(App.Core.BoundingBox mediaBox);

		public abstract Page this[PdfReference page] { get; }

		/// <summary>
		/// The page views, by the reference of their page objects.
		/// </summary>
		public Document Pages
		{
			get { return this; }
		}

		public abstract void Save(Stream stream, DocumentSecurity security);
	}
}
