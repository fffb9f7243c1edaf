/*
 * Wraps a two-element array of strings, with First at index 0 and Second at index 1. An element
 * that is not a PdfString makes the getter throw NullReferenceException; setters store a new
 * string object from PdfFactory.
 */
namespace App.Markers {
    internal class StringPair : DictionaryWrapper {
        internal static DictionaryWrapper Factory(PdfObject obj) {
            return new StringPair(obj);
        }

        public StringPair(PdfObject obj) : base(obj) {
        }

        public string First {
            get {
                return (((PdfArray)Target)[0] as PdfString).Value;
            }

            set {
                ((PdfArray)Target)[0] = PdfFactory.CreateString(value);
            }
        }

        public string Second {
            get {
                return (((PdfArray)Target)[1] as PdfString).Value;
            }

            set {
                ((PdfArray)Target)[1] = PdfFactory.CreateString(value);
            }
        }
    }
}
