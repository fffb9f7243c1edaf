namespace App.Markers
{
	/// <summary>
	/// The colorant names of a DeviceN space, as strings over its name array.
	/// </summary>
	internal class ColorantNameCollection
	{
		private PdfArray names;
		private int count;

		public ColorantNameCollection(PdfArray names, int count)
		{
			this.names = names;
			this.count = count;
		}

		public int Count
		{
			get { return count; }
		}

		public string this[int index]
		{
			get { return ((PdfName)names[index]).Value; }
			set { names[index] = PdfFactory.CreateName(value); }
		}

		/// <summary>
		/// Replaces all names with the given ones.
		/// </summary>
		public void SetNamesList(ColorantNameCollection values)
		{
			names.Clear();
			for (int i = 0; i < values.Count; i++)
				names.Add(PdfFactory.CreateName(values[i]));
			count = values.Count;
		}
	}
}
