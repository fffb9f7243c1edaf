/*
 * Builds calibrated gray color spaces as a two-element array, the name CalGray followed by a
 * parameter dictionary, and wraps that array through Resources. Every Create overload funnels into
 * Create(indirect, whitePoint), which writes the white point and can make the array indirect. The
 * longer overloads then set gamma and black point through the inherited setters, which copy into
 * existing arrays. Gamma is a single value defaulting to 1, and the space has one component.
 */
using App.Core;

namespace App.Markers {
    internal class CalGrayColorSpace : CieColorSpace {
        /// <summary>
        /// A direct object with white point 1, 1, 1.
        /// </summary>
        public static CalGrayColorSpace Create() {
            return Create(false);
        }

        public static CalGrayColorSpace Create(bool indirect) {
            return Create(indirect, new double[] {
                1,
                1,
                1
            });
        }

        public static CalGrayColorSpace Create(bool indirect, double[] whitePoint) {
            PdfArray array = PdfFactory.CreateArray(2);
            array[0] = PdfValues.GetName("CalGray");
            PdfDictionary dictionary;
            array[1] = dictionary = PdfFactory.CreateDictionary();
            dictionary["WhitePoint"] = PdfValues.FromArray(whitePoint);
            // The as cast gives null if Resources returns anything other than a CalGrayColorSpace.
            CalGrayColorSpace colorSpace = App.Markers.Resources.Get(array, typeof(CalGrayColorSpace)) as CalGrayColorSpace;
            if (indirect) {
                PdfFactory.MakeIndirect(array);
            }
            return colorSpace;
        }

        public static CalGrayColorSpace Create(bool indirect, double[] whitePoint, double[] blackPoint) {
            CalGrayColorSpace result = Create(indirect, whitePoint);
            // The setter goes through CopyFrom, so blackPoint must have as many elements as the
            // current BlackPoint, or ArithmeticException is thrown.
            result.BlackPoint = blackPoint;
            return result;
        }

        public static CalGrayColorSpace Create(bool indirect, double[] whitePoint, double[] blackPoint, double gamma) {
            // Gamma is set before BlackPoint, so a rejected gamma leaves the black point unset.
            CalGrayColorSpace result = Create(indirect, whitePoint);
            // gamma converts implicitly to a one-element buffer, so the Gamma array must also hold
            // one element, or CopyFrom throws.
            result.Gamma = gamma;
            result.BlackPoint = blackPoint;
            return result;
        }

        internal CalGrayColorSpace(PdfObject obj) : base(obj) {
        }

        public override VertexBuffer Gamma {
            get {
                if (gamma == null) {
                    // Created on first read, with the single default 1; the true argument differs
                    // from the false used by the three-value gamma arrays.
                    gamma = new NumericArray(Dictionary, "Gamma", true, new double[] {
                        1
                    });
                }
                return gamma;
            }

            set {
                base.Gamma = value;
            }
        }

        public override int ComponentCount {
            get {
                return 1;
            }
        }

        public override string Family {
            get {
                return "CalGray";
            }
        }
    }
}
