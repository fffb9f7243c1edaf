/*
 * Wraps a two-element array that holds a name and a real number, read and written by position.
 * Reads use as casts, so a first element that is not a PdfName, or a second that is not a PdfReal,
 * makes Value throw NullReferenceException. Writes replace the element with a new object from
 * PdfFactory.
 */
namespace App.Markers {
    internal class NameValuePair : DictionaryWrapper {
        internal static DictionaryWrapper Factory(PdfObject obj) {
            return new NameValuePair(obj);
        }

        public NameValuePair(PdfObject obj) : base(obj) {
        }

        public string Name {
            get {
                return ((Target as PdfArray)[0] as PdfName).Value;
            }

            set {
                (Target as PdfArray)[0] = PdfFactory.CreateName(value);
            }
        }

        public double Number {
            get {
                return ((Target as PdfArray)[1] as PdfReal).Value;
            }

            set {
                (Target as PdfArray)[1] = PdfFactory.CreateReal(value);
            }
        }
    }
}
