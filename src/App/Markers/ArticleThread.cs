/*
 * Wraps an article thread dictionary, with lazy, cached access to its first bead under F and its
 * information dictionary under I. Unlike ArticleBead's links, both getters construct a new wrapper
 * directly instead of asking Resources for one. An absent entry returns null without caching, so a
 * later read tries again.
 */
using System;

namespace App.Markers {
    internal class ArticleThread : DictionaryWrapper {
        private ArticleBead firstBead;
        private ThreadInformation information;

        public static DictionaryWrapper Factory(PdfObject obj) {
            return new ArticleThread(obj);
        }

        public ArticleThread(PdfObject obj) : base(obj) {
        }

        public string Type {
            get {
                return "Thread";
            }
        }

        public ArticleBead FirstBead {
            get {
                if (firstBead != null) {
                    return firstBead;
                }
                PdfDictionary dictionary = Dictionary["F"] as PdfDictionary;
                if (dictionary != null) {
                    firstBead = new ArticleBead(dictionary);
                }
                return firstBead;
            }

            // Caches value and stores its dictionary under F; the bead's own T link is not changed
            // here. A null value throws when its Dictionary is read.
            set {
                firstBead = value;
                Dictionary["F"] = firstBead.Dictionary;
            }
        }

        public ThreadInformation Information {
            get {
                if (information != null) {
                    return information;
                }
                PdfDictionary dictionary = Dictionary["I"] as PdfDictionary;
                if (dictionary != null) {
                    information = new ThreadInformation(dictionary);
                }
                return information;
            }

            // Same pattern under I; a null value throws when its Dictionary is read.
            set {
                information = value;
                Dictionary["I"] = information.Dictionary;
            }
        }
    }
}
