/*
 * Builds and wraps Lab color spaces: a two-element array of the name Lab and a parameter
 * dictionary that holds the white point, with optional black point, gamma and range. Every Create
 * overload goes through Create(indirect, whitePoint) and then sets further parameters through
 * setters that copy into existing arrays, so each argument must match the length of what it fills.
 * Range holds the limits of the a and b components, -100 to 100 for both by default. AMin, AMax,
 * BMin and BMax read and write its first and second entries.
 */
using App.Core;

namespace App.Markers {
    internal class LabColorSpace : CieColorSpace {
        private DoubleRangeCollection range;

        /// <summary>
        /// A direct object with white point 1, 1, 1.
        /// </summary>
        public static LabColorSpace Create() {
            return Create(false);
        }

        public static LabColorSpace Create(bool indirect) {
            return Create(indirect, new double[] {
                1,
                1,
                1
            });
        }

        public static LabColorSpace Create(bool indirect, double[] whitePoint) {
            PdfArray array = PdfFactory.CreateArray(2);
            array[0] = PdfValues.GetName("Lab");
            PdfDictionary dictionary;
            array[1] = dictionary = PdfFactory.CreateDictionary();
            dictionary["WhitePoint"] = PdfValues.FromArray(whitePoint);
            // The as cast gives null if Resources returns anything other than a LabColorSpace.
            LabColorSpace colorSpace = App.Markers.Resources.Get(array, typeof(LabColorSpace)) as LabColorSpace;
            if (indirect) {
                PdfFactory.MakeIndirect(array);
            }
            return colorSpace;
        }

        public static LabColorSpace Create(bool indirect, double[] whitePoint, double[] blackPoint) {
            LabColorSpace result = Create(indirect, whitePoint);
            // blackPoint must match the length of the current BlackPoint, or CopyFrom throws
            // ArithmeticException.
            result.BlackPoint = blackPoint;
            return result;
        }

        public static LabColorSpace Create(bool indirect, double[] whitePoint, double[] blackPoint, double[] gamma) {
            LabColorSpace result = Create(indirect, whitePoint);
            result.Gamma = gamma;
            result.BlackPoint = blackPoint;
            return result;
        }

        public static LabColorSpace Create(bool indirect, double[] whitePoint, double[] blackPoint, double[] gamma, double[] rangeValues) {
            // Parameters are set in the order gamma, black point, range; a mismatched gamma or
            // black point throws ArithmeticException at that step, and the parameters after it are
            // not set.
            LabColorSpace result = Create(indirect, whitePoint);
            result.Gamma = gamma;
            result.BlackPoint = blackPoint;
            // Copies the raw numbers into the range's underlying storage instead of going through
            // the Range setter.
            result.Range.Storage.CopyFrom(rangeValues);
            return result;
        }

        internal LabColorSpace(PdfObject obj) : base(obj) {
        }

        public override VertexBuffer Gamma {
            get {
                if (gamma == null) {
                    // Three gamma values, 1 each by default, created on first read.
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

        public DoubleRangeCollection Range {
            get {
                if (range == null) {
                    // Created on first read from the Range entry, with defaults -100, 100, -100,
                    // 100.
                    range = new DoubleRangeCollection(new NumericArray(Dictionary, "Range", false, new double[] {
                        -100,
                        100,
                        -100,
                        100
                    }));
                }
                return range;
            }

            set {
                // Copies into the existing collection instead of replacing it.
                Range.CopyFrom(value);
            }
        }

        public double AMin {
            get {
                // Range entry 0 holds the a-component limits; BMin and BMax below use entry 1.
                return Range[0].Min;
            }

            set {
                Range[0].Min = value;
            }
        }

        public double AMax {
            get {
                return Range[0].Max;
            }

            set {
                Range[0].Max = value;
            }
        }

        public double BMin {
            get {
                return Range[1].Min;
            }

            set {
                Range[1].Min = value;
            }
        }

        public double BMax {
            get {
                return Range[1].Max;
            }

            set {
                Range[1].Max = value;
            }
        }

        /// <summary>
        /// Three components: L, a and b.
        /// </summary>
        public override int ComponentCount {
            get {
                return 3;
            }
        }

        public override string Family {
            get {
                return "Lab";
            }
        }
    }
}
