/*
 * Holds a PDF name as text. Equals accepts any PdfName and compares Value with ordinal string
 * equality, and ToString returns the bare text.
 */
using App.Markers;

namespace Document.Objects
{
	/// <summary>
	/// Names compare by their text, so they can key a dictionary.
	/// </summary>
	internal sealed class PdfNameObject : PdfValue, PdfName
	{
		private string value;

		public PdfNameObject(string value)
		{
			this.value = value;
		}

		public override PdfObjectType Kind
		{
			get { return PdfObjectType.Name; }
		}

		public new string Value
		{
			get { return value; }
			// A new value changes the hash code, so a name already used as a dictionary key must
			// not be renamed.
			set { this.value = value; IsModified = true; }
		}

		public override bool Equals(object obj)
		{
			PdfName other = obj as PdfName;
			return other != null && other.Value == value;
		}

		public override int GetHashCode()
		{
			return value.GetHashCode();
		}

		public override string ToString()
		{
			return value;
		}

		public override object Clone()
		{
			return new PdfNameObject(value);
		}
	}
}
