/*
 * A PDF true or false value; setting Value marks it modified, and Clone gives a new object with
 * the same value.
 */
using App.Markers;

namespace Document.Objects
{
	internal sealed class PdfBooleanObject : PdfValue, PdfBoolean
	{
		private bool value;

		public PdfBooleanObject(bool value)
		{
			this.value = value;
		}

		public override PdfObjectType Kind
		{
			get { return PdfObjectType.Boolean; }
		}

		public new bool Value
		{
			get { return value; }
			set { this.value = value; IsModified = true; }
		}

		public override object Clone()
		{
			return new PdfBooleanObject(value);
		}
	}
}
