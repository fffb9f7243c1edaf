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

		public static Document CreateDocument()
		{
			return Current.NewDocument();
		}
	}
}
