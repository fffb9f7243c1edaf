/*
 * Wraps a 64-bit PDF integer. Setting Value marks the object modified, and the numeric views
 * convert it.
 */
using App.Markers;

namespace Document.Objects
{
	internal sealed class PdfIntegerObject : PdfValue, PdfInteger
	{
		private long value;

		public PdfIntegerObject(long value)
		{
			this.value = value;
		}

		public override PdfObjectType Kind
		{
			get { return PdfObjectType.Integer; }
		}

		public new long Value
		{
			get { return value; }
			set { this.value = value; IsModified = true; }
		}

		public double DoubleValue
		{
			get { return value; }
		}

		public int IntValue
		{
			// In an unchecked context the cast keeps only the low 32 bits, so 4294967297 gives 1.
			get { return (int)value; }
		}

		public long LongValue
		{
			get { return value; }
		}

		public override object Clone()
		{
			return new PdfIntegerObject(value);
		}
	}
}
