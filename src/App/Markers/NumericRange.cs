/*
 * Wraps a dictionary that holds a numeric range as real-valued min and max entries.
 */
using System;
namespace App.Markers
{
    internal class NumericRange : DictionaryWrapper
    {
        public static DictionaryWrapper Factory(PdfObject obj) { return new NumericRange(obj); }
        public NumericRange(PdfObject obj) : base(obj) { }

        public double Max
        {
            get
            {
                PdfReal n = this.Dictionary["max"] as PdfReal;
                // A missing or non-real max yields NaN, so every comparison against an unset upper
                // bound is false.
                if (n == null) return Double.NaN;
                return n.Value;
            }
            set { this.Dictionary["max"] = PdfFactory.CreateReal(value); }
        }
        public double Min
        {
            get
            {
                PdfReal n = this.Dictionary["min"] as PdfReal;
                // Unlike max, a missing or non-real min defaults to 0.0.
                if (n == null) return 0.0;
                return n.Value;
            }
            set { this.Dictionary["min"] = PdfFactory.CreateReal(value); }
        }
    }
}
