/*
 * Wraps a double-precision PDF real. Setting Value marks the object modified.
 */
using App.Markers;

namespace Document.Objects
{
	internal sealed class PdfRealObject : PdfValue, PdfReal
	{
		private double value;

		public PdfRealObject(double value)
		{
			this.value = value;
		}

		public override PdfObjectType Kind
		{
			get { return PdfObjectType.Real; }
		}

		public new double Value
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
			// Both integer views cast toward zero, so 2.9 gives 2 and -2.9 gives -2.
			get { return (int)value; }
		}

		public long LongValue
		{
			get { return (long)value; }
		}

		public override object Clone()
		{
			return new PdfRealObject(value);
		}
	}
}
