/*
 * Builds calibrated RGB color spaces as a two-element array, the name CalRGB followed by a
 * parameter dictionary, and wraps that array through Resources. Every Create overload funnels into
 * Create(indirect, whitePoint), which writes the white point and can make the array indirect. The
 * longer overloads then set gamma and black point through inherited setters that copy into
 * existing arrays, so each argument must match the length of the array it fills. Gamma has three
 * values defaulting to 1, and the space has three components.
 */
using App.Core;

namespace App.Markers {
    internal class CalRgbColorSpace : CieColorSpace {
        /// <summary>
        /// A direct object with white point 1, 1, 1.
        /// </summary>
        public static CalRgbColorSpace Create() {
            return Create(false);
        }

        public static CalRgbColorSpace Create(bool indirect) {
            return Create(indirect, new double[] {
                1,
                1,
                1
            });
        }

        public static CalRgbColorSpace Create(bool indirect, double[] whitePoint) {
            PdfArray array = PdfFactory.CreateArray(2);
            array[0] = PdfValues.GetName("CalRGB");
            PdfDictionary dictionary;
            array[1] = dictionary = PdfFactory.CreateDictionary();
            dictionary["WhitePoint"] = PdfValues.FromArray(whitePoint);
            // The as cast gives null if Resources returns anything other than a CalRgbColorSpace.
            CalRgbColorSpace colorSpace = App.Markers.Resources.Get(array, typeof(CalRgbColorSpace)) as CalRgbColorSpace;
            if (indirect) {
                PdfFactory.MakeIndirect(array);
            }
            return colorSpace;
        }

        public static CalRgbColorSpace Create(bool indirect, double[] whitePoint, double[] blackPoint) {
            CalRgbColorSpace result = Create(indirect, whitePoint);
            // blackPoint must have as many elements as the current BlackPoint, since CopyFrom
            // throws ArithmeticException on a length mismatch.
            result.BlackPoint = blackPoint;
            return result;
        }

        public static CalRgbColorSpace Create(bool indirect, double[] whitePoint, double[] blackPoint, double[] gamma) {
            CalRgbColorSpace result = Create(indirect, whitePoint);
            // gamma must match the length of the current Gamma array, or CopyFrom throws; because
            // it is set first, a rejected gamma leaves the black point unset.
            result.Gamma = gamma;
            result.BlackPoint = blackPoint;
            return result;
        }

        internal CalRgbColorSpace(PdfObject obj) : base (obj) {
        }

        public override VertexBuffer Gamma {
            get {
                // Created on first read with defaults 1, 1, 1.
                if (gamma == null) {
                    gamma = new NumericArray(Dictionary, "Gamma", false, new double[] {
                        1,
                        1,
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
                return 3;
            }
        }

        public override string Family {
            get {
                return "CalRGB";
            }
        }
    }
}
