namespace App.Markers
{
	/// <summary>
	/// A collection kept as an array under key of a dictionary, such as a field's /Kids. The array
	/// is created with the first item.
	/// </summary>
	internal abstract class PdfObjectCollection : ResourceCollectionBase
	{
		private PdfDictionary dictionary;
		private string key;

		protected PdfObjectCollection(PdfDictionary dictionary, string key, bool indirectItems) : base(null, indirectItems)
		{
			this.dictionary = dictionary;
			this.key = key;
		}

		public override PdfArray Array
		{
			get { return dictionary[key] as PdfArray; }
		}

		protected override PdfArray CreateArray()
		{
			PdfArray array = PdfFactory.CreateArray();
			dictionary[key] = array;
			return Array;
		}
	}
}
