namespace App.Markers
{
	/// <summary>
	/// The dash lengths of a line dash pattern [[dashes] phase], read and written in place.
	/// </summary>
	internal class DashArray : NumericArray
	{
		private PdfArray pattern;

		public DashArray(PdfArray pattern) : base((PdfArray)pattern[0], ((PdfArray)pattern[0]).Count)
		{
			this.pattern = pattern;
		}

		public DashArray CopyFrom(DashArray source)
		{
			base.CopyFrom((App.Core.VertexBuffer)source);
			return this;
		}

		public double Phase
		{
			get
			{
				PdfNumber phase = pattern.Count > 1 ? pattern[1] as PdfNumber : null;
				return phase == null ? 0 : phase.DoubleValue;
			}
			set { pattern[1] = PdfFactory.CreateNumber(value); }
		}
	}
}
