namespace App.Markers
{
	/// <summary>
	/// Numbers kept in a PDF array, or in an array entry of a dictionary, read and written through
	/// the buffer's indexer. A missing dictionary entry reads as the defaults and is created on the
	/// first write; a scalar entry holds one number instead of an array.
	/// </summary>
	internal class NumericArray : App.Core.VertexBuffer
	{
		private PdfArray array;
		private PdfDictionary dictionary;
		private string key;
		private bool scalar;

		public NumericArray(PdfArray array, int count) : base(count)
		{
			this.array = array;
		}

		public NumericArray(PdfDictionary dictionary, string key, bool scalar, double[] defaults) : base(defaults.Length)
		{
			this.dictionary = dictionary;
			this.key = key;
			this.scalar = scalar;
			defaults.CopyTo(Buffer, 0);
		}

		private PdfArray Stored
		{
			get { return array != null ? array : dictionary[key] as PdfArray; }
		}

		public override double this[int index]
		{
			get
			{
				PdfArray stored = Stored;
				PdfNumber number = stored != null ? (index < stored.Count ? stored[index] as PdfNumber : null) : (scalar ? dictionary[key] as PdfNumber : null);
				return number == null ? Buffer[index] : number.DoubleValue;
			}
			set
			{
				for (int i = 0; i < Count; i++)
					Buffer[i] = this[i];
				Buffer[index] = value;
				if (scalar && Count == 1 && array == null)
				{
					dictionary[key] = PdfFactory.CreateNumber(value);
					return;
				}
				PdfArray stored = Stored;
				if (stored == null || stored.Count < Count)
				{
					stored = PdfFactory.CreateArray(false, Buffer);
					if (array == null)
						dictionary[key] = stored;
					else
					{
						array.Clear();
						foreach (PdfItem item in stored)
							array.Add(item);
					}
					return;
				}
				stored[index] = PdfFactory.CreateNumber(value);
			}
		}
	}
}
