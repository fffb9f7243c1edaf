namespace App.Markers
{
	/// <summary>
	/// The document catalog: the page tree root, the named destinations and the page comments.
	/// </summary>
	internal class Catalog : PdfWrapper
	{
		private CommentCollection comments;

		public Catalog(PdfDictionary dictionary) : base(dictionary)
		{
			comments = new CommentCollection(this);
		}

		public CommentCollection Comments
		{
			get { return comments; }
		}

		/// <summary>
		/// The named destinations (/Dests), created on first use.
		/// </summary>
		public PdfDictionary Destinations
		{
			get
			{
				PdfDictionary dests = Dictionary["Dests"] as PdfDictionary;
				if (dests == null)
				{
					dests = PdfFactory.CreateDictionary();
					Dictionary["Dests"] = Dictionary.Document.Objects.Add(dests);
				}
				return dests;
			}
		}

		/// <summary>
		/// Comments become closed text annotations in a page's /Annots.
		/// </summary>
		internal class CommentCollection
		{
			private Catalog owner;

			public CommentCollection(Catalog owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Adds a note holding text at (0, 0) of the page; level Warning and Error show the
			/// note as a key icon, any other level as a comment icon.
			/// </summary>
			public PdfDictionary Add(PdfArray annotations, LogLevel level, string text, int index)
			{
				PdfDictionary note = PdfFactory.CreateDictionary();
				note["Type"] = PdfFactory.CreateName("Annot");
				note["Subtype"] = PdfFactory.CreateName("Text");
				note["Rect"] = PdfConvert.ToArray(new int[] {0, 0, 20, 20});
				note["Contents"] = PdfFactory.CreateUnicodeString(text);
				note["Name"] = PdfFactory.CreateName(level >= LogLevel.Warning ? "Key" : "Comment");
				annotations.Insert(System.Math.Min(index, annotations.Count), owner.Dictionary.Document.Objects.Add(note));
				return note;
			}
		}
	}
}
