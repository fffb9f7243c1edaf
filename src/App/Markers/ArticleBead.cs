/*
 * Wraps a bead dictionary of an article thread and gives typed access to its links: the owning
 * thread under T, the next and previous beads under N and V, the page under P and a rectangle
 * under R. Each linked object is resolved lazily on first read and cached in a field, so later
 * reads return the same wrapper. Setters update both the cache and the dictionary entry. Thread,
 * Next and Previous first ask Resources for a wrapper of the linked dictionary and build a new one
 * only when none comes back.
 */
using System;

namespace App.Markers {
    internal class ArticleBead : DictionaryWrapper {
        private Page page;
        private ArticleThread thread;
        private ArticleBead next;
        private ArticleBead previous;
        private ArrayRectangle rectangle;

        public static DictionaryWrapper Factory(PdfObject obj) {
            return new ArticleBead(obj);
        }

        public ArticleBead(PdfObject obj) : base(obj) {
        }

        /// <summary>
        /// A fixed value; the dictionary's own Type entry is not read.
        /// </summary>
        public string Type {
            get {
                return "Bead";
            }
        }

        public ArticleThread Thread {
            get {
                if (thread != null) {
                    return thread;
                }
                // A missing or non-dictionary T entry gives null here, and the getter returns null
                // without caching it, so a later read looks again.
                PdfDictionary dictionary = Dictionary["T"] as PdfDictionary;
                if (dictionary == null) {
                    return thread;
                }
                thread = App.Markers.Resources.Get(dictionary, typeof(ArticleThread)) as ArticleThread;
                if (thread == null) {
                    thread = new ArticleThread(dictionary);
                }
                return thread;
            }

            // Replaces the cached thread and stores its dictionary under T; a null value throws
            // when its Dictionary is read.
            set {
                thread = value;
                Dictionary["T"] = thread.Dictionary;
            }
        }

        public ArticleBead Next {
            get {
                if (next != null) {
                    return next;
                }
                PdfDictionary dictionary = Dictionary["N"] as PdfDictionary;
                if (dictionary == null) {
                    return next;
                }
                next = App.Markers.Resources.Get(dictionary, typeof(ArticleBead)) as ArticleBead;
                if (next == null) {
                    next = new ArticleBead(dictionary);
                }
                return next;
            }

            // Writes only this bead's N entry; the other bead's V entry is not changed, so the
            // reverse link has to be set separately.
            set {
                next = value;
                Dictionary["N"] = next.Dictionary;
            }
        }

        public ArticleBead Previous {
            get {
                if (previous != null) {
                    return previous;
                }
                PdfDictionary dictionary = Dictionary["V"] as PdfDictionary;
                if (dictionary == null) {
                    return previous;
                }
                previous = App.Markers.Resources.Get(dictionary, typeof(ArticleBead)) as ArticleBead;
                if (previous == null) {
                    previous = new ArticleBead(dictionary);
                }
                return previous;
            }

            set {
                previous = value;
                Dictionary["V"] = previous.Dictionary;
            }
        }

        public Page Page {
            get {
                if (page != null) {
                    return page;
                }
                // The entry must be a PdfReference that belongs to a document; otherwise null is
                // returned and nothing is cached.
                PdfReference reference = Dictionary["P", false] as PdfReference;
                if (reference == null || reference.Document == null) {
                    return null;
                }
                // The document's page collection is indexed by the reference itself to find the
                // matching Page.
                page = reference.Document.Pages[reference];
                return page;
            }

            set {
                page = value;
                Dictionary["P"] = page.Dictionary;
            }
        }

        public App.Core.BoundingBox Rectangle {
            get {
                if (rectangle == null) {
                    // The four fallback numbers come from this dictionary's MediaBox array; when
                    // it is absent they all stay 0.
                    PdfArray mediaBox = Dictionary["MediaBox"] as PdfArray;
                    double[] values = new double[4];
                    if (mediaBox != null) {
                        PdfFactory.ReadNumbers(mediaBox, 0, 4, values, 0);
                    }
                    // Built once and cached, tied to the R key of this dictionary together with
                    // those four fallback numbers.
                    rectangle = new ArrayRectangle(Dictionary, "R", values);
                }
                return rectangle;
            }

            set {
                // Assigning does not replace the cached object: the getter creates it if needed,
                // and CopyFrom writes value's numbers into it.
                Rectangle.CopyFrom(value);
            }
        }
    }
}
