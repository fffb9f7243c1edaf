using System.IO;

namespace App.Markers
{
	/// <summary>
	/// A page object of the page tree, with its content streams and annotations.
	/// </summary>
	internal class Page : PdfWrapper
	{
		private ContentList contents;

		public Page(PdfDictionary dictionary) : base(dictionary)
		{
			contents = new ContentList(this);
		}

		public Document Document
		{
			get { return Dictionary.Document; }
		}

		public App.Core.BoundingBox MediaBox
		{
			get
			{
				PdfArray box = (PdfArray)Dictionary["MediaBox"];
				return new App.Core.BoundingBox(((PdfNumber)box[0]).DoubleValue, ((PdfNumber)box[1]).DoubleValue, ((PdfNumber)box[2]).DoubleValue, ((PdfNumber)box[3]).DoubleValue);
			}
			set { Dictionary["MediaBox"] = PdfFactory.CreateArray(false, new double[] {value.Left, value.Bottom, value.Right, value.Top}); }
		}

		/// <summary>
		/// The page's /Annots, created on first use.
		/// </summary>
		public PdfArray Annotations
		{
			get
			{
				PdfArray annots = Dictionary["Annots"] as PdfArray;
				if (annots == null)
					Dictionary["Annots"] = annots = PdfFactory.CreateArray();
				return annots;
			}
		}

		public ContentList Contents
		{
			get { return contents; }
		}

		/// <summary>
		/// The page's /Contents array; each added stream becomes an indirect object.
		/// </summary>
		internal class ContentList
		{
			private Page page;

			public ContentList(Page page)
			{
				this.page = page;
			}

			public PdfStream Add(Stream data)
			{
				data.Position = 0;
				PdfStream stream = PdfFactory.CreateStream(data);
				PdfArray array = page.Dictionary["Contents"] as PdfArray;
				if (array == null)
					page.Dictionary["Contents"] = array = PdfFactory.CreateArray();
				array.Add(page.Document.Objects.Add(stream));
				return stream;
			}
		}
	}
}
