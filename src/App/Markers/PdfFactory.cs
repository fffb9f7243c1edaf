using System.IO;

namespace App.Markers
{
	/// <summary>
	/// Static entry points for building PDF objects. They go through the current object factory
	/// (Document.Objects.PdfFactory), which is set up on first use.
	/// </summary>
	internal sealed class PdfFactory
	{
		private PdfFactory()
		{
		}

		private static global::Document.Objects.PdfFactory Current
		{
			get
			{
				if (global::Document.Objects.PdfFactory.Instance == null)
					global::Document.Objects.PureManagedFactory.Initialize();
				return global::Document.Objects.PdfFactory.Instance;
			}
		}

		public static PdfDictionary CreateDictionary()
		{
			return Current.NewDictionary();
		}

		public static PdfArray CreateArray()
		{
			return Current.NewArray(0);
		}

		/// <summary>
		/// The array holds count nulls, so its items can be set by index.
		/// </summary>
		public static PdfArray CreateArray(int count)
		{
			PdfArray array = Current.NewArray(count);
			for (int i = 0; i < count; i++)
				array.Add(CreateNull());
			return array;
		}

		public static PdfArray CreateArray(bool indirect, double[] values)
		{
			PdfArray array = CreateArray();
			foreach (double value in values)
				array.Add(CreateNumber(value));
			return array;
		}

		public static PdfName CreateName(string value)
		{
			return Current.NewName(value);
		}

		public static PdfString CreateString(string value)
		{
			return Current.NewString(value);
		}

		public static PdfString CreateUnicodeString(string value)
		{
			return Current.NewUnicodeString(value);
		}

		public static PdfInteger CreateInteger(long value)
		{
			return Current.NewInteger(value);
		}

		public static PdfReal CreateReal(double value)
		{
			return Current.NewReal(value);
		}

		/// <summary>
		/// Whole numbers become integers, others reals.
		/// </summary>
		public static PdfNumber CreateNumber(double value)
		{
			if (value == System.Math.Floor(value) && System.Math.Abs(value) < int.MaxValue)
				return CreateInteger((long)value);
			return CreateReal(value);
		}

		public static PdfBoolean CreateBoolean(bool value)
		{
			return Current.NewBoolean(value);
		}

		public static PdfNull CreateNull()
		{
			return Current.NewNull();
		}

		/// <summary>
		/// The data is read to the end now, so the caller may close its stream.
		/// </summary>
		public static PdfStream CreateStream(Stream stream)
		{
			MemoryStream copy = new MemoryStream();
			byte[] buffer = new byte[4096];
			int n;
			while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
				copy.Write(buffer, 0, n);
			byte[] data = copy.ToArray();
			return Current.NewStream(data, null, false);
		}

		/// <summary>
		/// An empty object of the given PdfObjectType: false, 0, an empty string, name, array,
		/// dictionary or stream, or null.
		/// </summary>
		public static PdfObject CreateObject(int kind)
		{
			switch ((PdfObjectType)kind)
			{
				case PdfObjectType.Boolean: return CreateBoolean(false);
				case PdfObjectType.Integer: return CreateInteger(0);
				case PdfObjectType.Real: return CreateReal(0);
				case PdfObjectType.String: return CreateString("");
				case PdfObjectType.Name: return CreateName("");
				case PdfObjectType.Array: return CreateArray();
				case PdfObjectType.Dictionary: return CreateDictionary();
				case PdfObjectType.Stream: return CreateStream(new MemoryStream());
			}
			return CreateNull();
		}

		public static PdfArray CreateNameArray(bool indirect, string[] names)
		{
			PdfArray array = CreateArray();
			foreach (string name in names)
				array.Add(CreateName(name));
			if (indirect)
				MakeIndirect(array);
			return array;
		}

		/// <summary>
		/// Puts the object under an indirect object of its own, outside any document; it joins
		/// a document when something there refers to it.
		/// </summary>
		public static PdfReference MakeIndirect(PdfObject obj)
		{
			if (obj.IsIndirect || (obj.Parent != null && obj.Parent.IsIndirect))
				return obj.Reference;
			global::Document.Objects.IndirectObject reference = new global::Document.Objects.IndirectObject();
			reference.Content = obj;
			return reference;
		}

		/// <summary>
		/// Managed objects need no release; the calls that hand an object back are kept for the
		/// callers that make them.
		/// </summary>
		public static void Release(PdfItem item)
		{
		}

		public static void ReleaseObject(PdfItem item)
		{
		}

		public static void Attach(PdfItem item)
		{
		}

		/// <summary>
		/// Copies count numbers of a PDF array, from start, into values from offset. Items that
		/// are not numbers copy as 0.
		/// </summary>
		public static void CopyNumbers(PdfArray array, int start, int count, double[] values, int offset)
		{
			for (int i = 0; i < count; i++)
			{
				PdfNumber number = array[start + i] as PdfNumber;
				values[offset + i] = number == null ? 0 : number.DoubleValue;
			}
		}

		public static void ReadNumbers(PdfArray array, int start, int count, double[] values, int offset)
		{
			CopyNumbers(array, start, count, values, offset);
		}

		public static Document CreateDocument()
		{
			return Current.NewDocument();
		}
	}
}
