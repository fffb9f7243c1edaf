namespace App.Markers
{
	/// <summary>
	/// The blend modes of a graphics state: one name, or an array of names of which the first one
	/// the reader knows is used. Index is the one in use.
	/// </summary>
	internal class BlendModeArray
	{
		private PdfArray array;
		private int index;

		/// <summary>
		/// With single set, a lone name is read as a one-item array.
		/// </summary>
		public BlendModeArray(PdfDictionary dictionary, string key, bool single)
		{
			PdfItem entry = dictionary[key];
			array = entry as PdfArray;
			if (array == null)
			{
				array = PdfFactory.CreateArray();
				if (single && entry != null)
					array.Add((PdfItem)entry.Clone());
			}
		}

		public PdfArray Array
		{
			get { return array; }
		}

		public int Index
		{
			get { return index; }
			set { index = value; }
		}
	}
}
