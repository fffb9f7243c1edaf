/*
 * Exposes an array as a typed collection of NameValuePair items on top of WrapperCollection, whose
 * constructor gets the values 2 and 1. Items are wrapped through Resources both when the base
 * calls CreateItem and when the indexer reads. Indexer writes store the pair's underlying object,
 * and adding and removing pass to the base methods.
 */
namespace App.Markers {
    internal class NameValuePairCollection : WrapperCollection {
        public NameValuePairCollection(PdfObject obj) : base(obj, 2, 1) {
        }

        public string Name {
            get {
                // Element 0 of the whole array must be a PdfName, or Value throws
                // NullReferenceException.
                return ((Target as PdfArray)[0] as PdfName).Value;
            }
        }

        internal override object CreateItem(PdfObject obj) {
            return App.Markers.Resources.Get(obj, typeof(NameValuePair));
        }

        public NameValuePair this[int index] {
            get {
                return App.Markers.Resources.Get(Items[index], typeof(NameValuePair)) as NameValuePair;
            }

            set {
                // value.Target must be a PdfItem, or the cast throws InvalidCastException; a null
                // value throws NullReferenceException.
                Items[index] = (PdfItem)value.Target;
            }
        }

        public void Add(NameValuePair value) {
            AddItem(value);
        }

        public void Remove(NameValuePair value) {
            RemoveItem(value);
        }

        public void RemoveAt(int index) {
            RemoveItemAt(index);
        }
    }
}
