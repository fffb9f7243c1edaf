/*
 * Wraps a name dictionary whose entries are name trees and exposes each tree through a lazily
 * cached property: AP, JavaScript, Pages, Templates, IDS, EmbeddedFiles, URLS,
 * AlternatePresentations and Renditions. Every getter returns null while no backing dictionary
 * exists. Once the dictionary exists, a getter reuses a cached NameTree, or builds and caches one
 * when its key is present. Every setter first creates the backing dictionary if needed, then
 * caches the given tree and stores that tree's dictionary under the key, so a later get returns
 * the same instance. Named destinations are handled separately by a NamedDestinations object built
 * at construction.
 */
namespace App.Markers
{
    internal class NameDictionaryWrapper
    {
        /// <summary>
        /// Backing dictionary; it stays null until the first property setter runs, because the
        /// constructor does not assign it.
        /// </summary>
        PdfDictionary names;
        public PdfDictionary Names { get { return this.names; } }
        Document document;
        /// <summary>
        /// Records the document and builds the destinations wrapper; none of the name-tree
        /// properties read anything from the document.
        /// </summary>
        internal NameDictionaryWrapper(Document document)
        {
            this.document = document;
            // Destinations work through the document catalog rather than through the names field,
            // so they are available even while that field is null.
            this.destinations = new NamedDestinations(document);
        }
        NamedDestinations destinations;
        public NamedDestinations Destinations { get { return this.destinations; } }
        /// <summary>
        /// Cache for the AP tree; every property below repeats this pattern with its own field and
        /// key.
        /// </summary>
        NameTree appearances;
        public NameTree AP
        {
            get
            {
                // With no backing dictionary there is nothing to look up, so null is returned
                // before the cache is even checked.
                if (this.names == null) return null;
                // A cached tree wins, even if the AP entry has since been removed or replaced
                // directly in the dictionary.
                if (this.appearances != null) return this.appearances;
                PdfObject _as = this.names["AP"] as PdfObject;
                // The tree is built only when the key holds a PdfObject; otherwise the cache stays
                // null and the next get looks again.
                if (_as != null)
                    this.appearances = new NameTree(this.names, "AP", -1);
                return this.appearances;
            }
            set
            {
                // Creating the dictionary here is what lets the getters start returning trees
                // after the first assignment.
                if (this.names == null) this.names = PdfFactory.CreateDictionary();
                // Caching before the write means a following get returns this exact instance
                // instead of building a new tree.
                this.appearances = value;
                // A null value throws here when its Dictionary is read, after the cache has
                // already been set.
                this.names["AP"] = value.Dictionary;
            }
        }
        NameTree javaScript;
        public NameTree JavaScript
        {
            get
            {
                if (this.names == null) return null;
                if (this.javaScript != null) return this.javaScript;
                PdfObject _as = this.names["JavaScript"] as PdfObject;
                if (_as != null)
                    this.javaScript = new NameTree(this.names, "JavaScript", -1);
                return this.javaScript;
            }
            set
            {
                if (this.names == null) this.names = PdfFactory.CreateDictionary();
                this.javaScript = value;
                this.names["JavaScript"] = value.Dictionary;
            }
        }
        NameTree pages;
        public NameTree Pages
        {
            get
            {
                if (this.names == null) return null;
                if (this.pages != null) return this.pages;
                PdfObject _as = this.names["Pages"] as PdfObject;
                if (_as != null)
                    this.pages = new NameTree(this.names, "Pages", -1);
                return this.pages;
            }
            set
            {
                if (this.names == null) this.names = PdfFactory.CreateDictionary();
                this.pages = value;
                this.names["Pages"] = value.Dictionary;
            }
        }
        NameTree templates;
        public NameTree Templates
        {
            get
            {
                if (this.names == null) return null;
                if (this.templates != null) return this.templates;
                PdfObject _as = this.names["Templates"] as PdfObject;
                if (_as != null)
                    this.templates = new NameTree(this.names, "Templates", -1);
                return this.templates;
            }
            set
            {
                if (this.names == null) this.names = PdfFactory.CreateDictionary();
                this.templates = value;
                this.names["Templates"] = value.Dictionary;
            }
        }
        NameTree ids;
        /// <summary>
        /// The key is the uppercase IDS, not the property's spelling.
        /// </summary>
        public NameTree Ids
        {
            get
            {
                if (this.names == null) return null;
                if (this.ids != null) return this.ids;
                PdfObject _as = this.names["IDS"] as PdfObject;
                if (_as != null)
                    this.ids = new NameTree(this.names, "IDS", -1);
                return this.ids;
            }
            set
            {
                if (this.names == null) this.names = PdfFactory.CreateDictionary();
                this.ids = value;
                this.names["IDS"] = value.Dictionary;
            }
        }
        NameTree embeddedFiles;
        public NameTree EmbeddedFiles
        {
            get
            {
                if (this.names == null) return null;
                if (this.embeddedFiles != null) return this.embeddedFiles;
                PdfObject _as = this.names["EmbeddedFiles"] as PdfObject;
                if (_as != null)
                    this.embeddedFiles = new NameTree(this.names, "EmbeddedFiles", -1);
                return this.embeddedFiles;
            }
            set
            {
                if (this.names == null) this.names = PdfFactory.CreateDictionary();
                this.embeddedFiles = value;
                this.names["EmbeddedFiles"] = value.Dictionary;
            }
        }
        NameTree urls;
        /// <summary>
        /// Stored under the uppercase URLS key.
        /// </summary>
        public NameTree Urls
        {
            get
            {
                if (this.names == null) return null;
                if (this.urls != null) return this.urls;
                PdfObject _as = this.names["URLS"] as PdfObject;
                if (_as != null)
                    this.urls = new NameTree(this.names, "URLS", -1);
                return this.urls;
            }
            set
            {
                if (this.names == null) this.names = PdfFactory.CreateDictionary();
                this.urls = value;
                this.names["URLS"] = value.Dictionary;
            }
        }
        NameTree alternatePresentations;
        public NameTree AlternatePresentations
        {
            get
            {
                if (this.names == null) return null;
                if (this.alternatePresentations != null) return this.alternatePresentations;
                PdfObject _as = this.names["AlternatePresentations"] as PdfObject;
                if (_as != null)
                    this.alternatePresentations = new NameTree(this.names, "AlternatePresentations", -1);
                return this.alternatePresentations;
            }
            set
            {
                if (this.names == null) this.names = PdfFactory.CreateDictionary();
                this.alternatePresentations = value;
                this.names["AlternatePresentations"] = value.Dictionary;
            }
        }
        NameTree renditions;
        /// <summary>
        /// Same get and set rules as AP, under the Renditions key.
        /// </summary>
        public NameTree Renditions
        {
            get
            {
                if (this.names == null) return null;
                if (this.renditions != null) return this.renditions;
                PdfObject _as = this.names["Renditions"] as PdfObject;
                if (_as != null)
                    this.renditions = new NameTree(this.names, "Renditions", -1);
                return this.renditions;
            }
            set
            {
                if (this.names == null) this.names = PdfFactory.CreateDictionary();
                this.renditions = value;
                this.names["Renditions"] = value.Dictionary;
            }
        }
    }
}
