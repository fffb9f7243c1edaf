/*
 * Stores a PDF string as a byte array. RawBytes and Bytes read and write the same field, and
 * either setter marks the object modified.
 */
using App.Markers;

namespace Document.Objects
{
	/// <summary>
	/// A byte string. Value reads the bytes as Latin-1, or as UTF-16BE after an FE FF mark.
	/// </summary>
	internal sealed class PdfStringObject : PdfValue, PdfString
	{
		private byte[] bytes;

		public PdfStringObject(string value)
		{
			Value = value;
		}

		public override PdfObjectType Kind
		{
			get { return PdfObjectType.String; }
		}

		public byte[] RawBytes
		{
			get { return bytes; }
			set { bytes = value; IsModified = true; }
		}

		public byte[] Bytes
		{
			get { return bytes; }
			set { bytes = value; IsModified = true; }
		}

		public new string Value
		{
			get
			{
				// For example, FE FF 00 41 decodes to "A".
				if (bytes.Length >= 2 && bytes[0] == 0xFE && bytes[1] == 0xFF)
					return System.Text.Encoding.BigEndianUnicode.GetString(bytes, 2, bytes.Length - 2);
				char[] chars = new char[bytes.Length];
				for (int i = 0; i < bytes.Length; i++)
					chars[i] = (char)bytes[i];
				return new string(chars);
			}
			set
			{
				// Each char is cut to its low byte: U+00E9 stays 0xE9, but U+0100 becomes 0x00.
				bytes = new byte[value.Length];
				for (int i = 0; i < value.Length; i++)
					bytes[i] = (byte)value[i];
				IsModified = true;
			}
		}

		public override object Clone()
		{
			// The empty string only sets up the object, whose bytes are then replaced by a copy,
			// so the two never share an array.
			PdfStringObject copy = new PdfStringObject("");
			copy.bytes = (byte[])bytes.Clone();
			return copy;
		}
	}
}
