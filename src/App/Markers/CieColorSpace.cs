/*
 * Common base for the calibrated and Lab color spaces, whose source is an array with the parameter
 * dictionary at index 1. It lazily binds the white point and black point to number arrays in that
 * dictionary. The gamma array is left to subclasses through an internal field that their Gamma
 * overrides fill in.
 */
namespace App.Markers {
    internal abstract class CieColorSpace : ArrayColorSpace {
        private NumericArray whitePoint;
        private NumericArray blackPoint;
        internal NumericArray gamma;

        internal CieColorSpace(PdfObject obj) : base(obj) {
        }

        public override PdfDictionary Dictionary {
            get {
                // Throws InvalidCastException if Source is not a PdfArray, and gives null if
                // element 1 is not a dictionary.
                return ((PdfArray)Source)[1] as PdfDictionary;
            }
        }

        public App.Core.VertexBuffer WhitePoint {
            get {
                if (whitePoint == null) {
                    // Defaults to 1, 1, 1 when WhitePoint is absent; the setter below copies into
                    // this array, so new values must match its length.
                    whitePoint = new NumericArray(Dictionary, "WhitePoint", false, new double[] {
                        1,
                        1,
                        1
                    });
                }
                return whitePoint;
            }

            set {
                WhitePoint.CopyFrom(value);
            }
        }

        public App.Core.VertexBuffer BlackPoint {
            get {
                if (blackPoint == null) {
                    // Defaults to three zeros when BlackPoint is absent.
                    blackPoint = new NumericArray(Dictionary, "BlackPoint", false, new double[3]);
                }
                return blackPoint;
            }

            set {
                BlackPoint.CopyFrom(value);
            }
        }

        /// <summary>
        /// The base getter returns the field as is, null until a subclass creates it. The setter
        /// calls the virtual getter, so an override creates the array before CopyFrom runs.
        /// </summary>
        public virtual App.Core.VertexBuffer Gamma {
            get {
                return gamma;
            }

            set {
                Gamma.CopyFrom(value);
            }
        }
    }
}
