/*
 * Gives indexed and enumerable access to named destinations held in the Dests name tree of the
 * catalog's Names dictionary.
 */
using System;
using System.Collections;
namespace App.Markers
{
    internal class NamedDestinations : IEnumerable
    {
        Document document;
        NameTree tree;
        public NamedDestinations(Document document)
        {
            this.document = document;
            this.tree = new NameTree(document.Catalog["Names"] as PdfDictionary, "Dests", int.MaxValue);
        }
        public Destination this[string name]
        {
            // Resolves the tree entry through Resources.Get; anything that is not a Destination
            // comes back as null.
            get { return Resources.Get(this.tree[name], typeof(Destination)) as Destination; }
            set
            {
                // The parent is re-read from the catalog on each set; when it is absent, a new
                // dictionary is linked to both the catalog and the tree.
                if ((this.tree.Parent = this.document.Catalog["Names"] as PdfDictionary) == null)
                    this.document.Catalog["Names"] = this.tree.Parent = PdfFactory.CreateDictionary();
                // Adds the array to the document's objects and stores the returned value under the
                // name.
                this.tree[name] = this.document.Objects.Add(value.Array);
            }
        }
        #region IEnumerable Members
        public IEnumerator GetEnumerator()
        {
            return tree.GetEnumerator();
        }
        #endregion
    }
}
