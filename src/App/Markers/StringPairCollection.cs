/*
 * Exposes an array as a typed collection of StringPair items on top of WrapperCollection,
 * constructed with the value 2. Items are wrapped through Resources on read and when the base
 * calls CreateItem. Writes store the pair's underlying object, which must be a PdfItem, and adding
 * and removing pass to the base methods.
 */
namespace App.Markers {
    internal class StringPairCollection : WrapperCollection {
        public StringPairCollection(PdfObject obj) : base(obj, 2) {
        }

        internal override object CreateItem(PdfObject obj) {
            return App.Markers.Resources.Get(obj, typeof(StringPair));
        }

        public StringPair this[int index] {
            get {
                return App.Markers.Resources.Get(Items[index], typeof(StringPair)) as StringPair;
            }

            set {
                Items[index] = (PdfItem)value.Target;
            }
        }

        public void Add(StringPair value) {
            AddItem(value);
        }

        public void Remove(StringPair value) {
            RemoveItem(value);
        }

        public void RemoveAt(int index) {
            RemoveItemAt(index);
        }
    }
}
