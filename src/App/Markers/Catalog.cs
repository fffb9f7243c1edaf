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

		public PdfItem this[string key]
		{
			get { return Dictionary[key]; }
			set { Dictionary[key] = value; }
		}

		public CommentCollection Comments
		{
			get { return comments; }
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
