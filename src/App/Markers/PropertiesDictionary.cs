namespace App.Markers {
    ///<summary>Represents an object-level representation of a PDF properties dictionary</summary>
    internal class PropertiesDictionary : DictionaryWrapper {
        ///<summary>Initializes a new instance of the PropertiesDictionary class using supplied PdfObject</summary>
        ///<param name="obj">PdfObject to associate with</param>
        public PropertiesDictionary(PdfObject obj) : base(obj) {
        }

        ///<summary>Factory method used to create wrappers for existing objects</summary>
        internal static DictionaryWrapper Factory(PdfObject obj) {
            // A new wrapper is created on every call.
            return new PropertiesDictionary(obj);
        }

        ///<summary>Convenience key used to access the object in PDF dictionary</summary>
        internal static readonly string DictKeyName = "Properties";
    }
}
