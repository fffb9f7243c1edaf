/*
 * Converts an XHTML document into an XSL-FO document, either by reading the XHTML directly or by
 * first applying an XSL stylesheet to an XML document and reading the result. Each constructor
 * does the whole job. It opens an XmlTextReader over the input, sets up an FoWriter with
 * indentation, options and sometimes a base URI, and then calls WriteDocument. WriteDocument
 * writes fo:root, maps the root element's attributes, hands head and body elements to HeadWriter
 * and BodyWriter, and then builds a bookmark tree from entries the writer collected. No
 * constructor lets an exception escape: every failure becomes an error in the recorder's Errors
 * list. The converter passes itself to each FoWriter, which gives the writer access to the shared
 * NextId counter.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace Conversion.Html {
    /// <summary>
    /// The instance is a one-shot job run by its constructor; after construction only NextId and
    /// BodyCount remain useful.
    /// </summary>
    internal class XhtmlFoConverter {
        /// <summary>
        /// Counter behind NextId. It starts at 0 for each instance and is never reset, so ids stay
        /// distinct across the whole conversion.
        /// </summary>
        private long nextId;
        /// <summary>
        /// Reset by WriteDocument, set to 1 once fo:root is opened, and raised by one for each body
        /// element.
        /// </summary>
        private int bodyCount;

        /// <summary>
        /// File-to-file conversion. The reader and writer are closed in a finally block, so both
        /// are released even when WriteDocument throws; the exception still reaches the catch
        /// blocks below.
        /// </summary>
        public XhtmlFoConverter(string inputPath, string outputPath, XhtmlOptions options, App.Core.Recorder
                     recorder) {
            try {
                XmlTextReader reader = new XmlTextReader(inputPath);
                // With no XmlResolver, external resources such as a DOCTYPE's DTD are not fetched
                // while the XHTML is read.
                reader.XmlResolver = null;
                // Passing this gives the writer access to the converter, including its NextId
                // counter.
                FoWriter writer = new FoWriter(outputPath, recorder, this);
                try {
                    writer.Formatting = Formatting.Indented;
                    writer.Options = options;
                    // new Uri rejects a relative path such as "page.html" with a
                    // UriFormatException. That exception falls into the general catch and is
                    // reported as an internal error rather than a parse error.
                    writer.BaseUri = new Uri(inputPath);
                    WriteDocument(reader, writer);
                } finally {
                    // The writer is closed before the reader, and both close even if the other
                    // step failed earlier.
                    writer.Close();
                    reader.Close();
                }
            } catch(XmlException xmlException) {
                // Malformed XHTML ends up here. So does the missing-body XmlException that
                // WriteDocument throws itself.
                recorder.Errors.Add(new App.Core.Error("Error while parsing HTML "
                                                      +"tree", "Dalronia.XHT"
                                                                +"ML", xmlException));
            } catch(Exception exception) {
                // The last resort for anything else, including I/O failures on either path.
                recorder.Errors.Add(new App.Core.Error("Internal error. Please, "
                                                      +"contact Dalronia at 'su"
                                                      +"pport@vendor.example' to"
                                                      +" report the problem", 
                                                      "Dalronia.XHTML", exception));
            }
        }

        /// <summary>
        /// Stream-to-stream conversion with an already built base URI. WriteDocument flushes the
        /// writer at its end; this constructor closes neither the reader nor the writer.
        /// </summary>
        public XhtmlFoConverter(Stream input, ref Stream output, Uri baseUri, XhtmlOptions options,
                     App.Core.Recorder recorder) {
            try {
                XmlTextReader reader = new XmlTextReader(input);
                reader.XmlResolver = null;
                FoWriter writer = new FoWriter(output, recorder, this);
                writer.Formatting = Formatting.Indented;
                writer.Options = options;
                writer.BaseUri = baseUri;
                // Any exception here leaves the output stream holding whatever had been written
                // before the failure.
                WriteDocument(reader, writer);
            } catch(XmlException xmlException) {
                recorder.Errors.Add(new App.Core.Error("Error while parsing HTML "
                                                      +"tree", "Dalronia.XHT"
                                                                +"ML", xmlException));
            } catch(Exception exception) {
                recorder.Errors.Add(new App.Core.Error("Internal error. Please, "
                                                      +"contact Dalronia at 'su"
                                                      +"pport@vendor.example' to"
                                                      +" report the problem", 
                                                      "Dalronia.XHTML", exception));
            }
        }

        /// <summary>
        /// Same as the stream overload with a base URI, except that BaseUri is never assigned and
        /// keeps whatever FoWriter starts with.
        /// </summary>
        public XhtmlFoConverter(Stream input, ref Stream output, XhtmlOptions options,
                     App.Core.Recorder recorder) {
            try {
                XmlTextReader reader = new XmlTextReader(input);
                reader.XmlResolver = null;
                FoWriter writer = new FoWriter(output, recorder, this);
                writer.Formatting = Formatting.Indented;
                writer.Options = options;
                WriteDocument(reader, writer);
            } catch(XmlException xmlException) {
                recorder.Errors.Add(new App.Core.Error("Error while parsing HTML "
                                                      +"tree", "Dalronia.XHT"
                                                                +"ML", xmlException));
            } catch(Exception exception) {
                recorder.Errors.Add(new App.Core.Error("Internal error. Please, "
                                                      +"contact Dalronia at 'su"
                                                      +"pport@vendor.example' to"
                                                      +" report the problem", 
                                                      "Dalronia.XHTML", exception));
            }
        }

        /// <summary>
        /// Accepts the base URI as a string and turns it into a Uri before converting.
        /// </summary>
        public XhtmlFoConverter(Stream input, ref Stream output, string baseUri, XhtmlOptions options,
                     App.Core.Recorder recorder) {
            // Stays null if neither attempt below succeeds; the conversion then runs with a null
            // BaseUri instead of failing.
            Uri uri = null;
            try {
                try {
                    uri = new Uri(baseUri);
                } catch {
                    try {
                        // A relative path such as "docs\page.html" makes the first attempt throw.
                        // It is then expanded against the current directory into an absolute path,
                        // which new Uri accepts.
                        baseUri = System.IO.Path.GetFullPath(baseUri);
                        uri = new Uri(baseUri);
                    } catch {
                    }
                }
                // URI problems are swallowed above, so from here on only reading and writing
                // failures reach the catch blocks.
                XmlTextReader reader = new XmlTextReader(input);
                reader.XmlResolver = null;
                FoWriter writer = new FoWriter(output, recorder, this);
                writer.Formatting = Formatting.Indented;
                writer.Options = options;
                writer.BaseUri = uri;
                WriteDocument(reader, writer);
            } catch(XsltCompileException xsltException) {
                recorder.Errors.Add(new App.Core.Error("XSL transformation faile"
                                                      +"d: incorrect XSL or XM"
                                                      +"L file", 
                                                      "Dalronia.XHTML", xsltException));
            } catch(XmlException xmlException) {
                recorder.Errors.Add(new App.Core.Error("Error while parsing HTML"
                                                      +" tree", "Dalronia.XHTML"
                                                      , xmlException));
            } catch(Exception exception) {
                recorder.Errors.Add(new App.Core.Error("Internal error. Please, "
                                                      +"contact Dalronia at 'su"
                                                      +"pport@vendor.example' to"
                                                      +" report the problem", 
                                                      "Dalronia.XHTML", exception));
            }
        }

        /// <summary>
        /// Runs the stylesheet at xslPath over the XML at xmlPath, then converts the transform's
        /// output to FO in a file.
        /// </summary>
        public XhtmlFoConverter(string xslPath, string xmlPath, string outputPath, 
                     XhtmlOptions options, App.Core.Recorder recorder) {
            try {
                XslTransform transform = new XslTransform();
                // The whole XML input is loaded into an XPathDocument before the transform starts.
                XPathDocument document = new XPathDocument(xmlPath);
                // The transform is given no XmlResolver.
                XmlUrlResolver resolver = null;
                // A stylesheet that fails to compile raises XsltCompileException, which is
                // reported by the first catch block below.
                transform.Load(xslPath);
                // The transform result is held entirely in memory, because the converter needs a
                // reader over the finished XHTML.
                MemoryStream buffer = new MemoryStream();
                transform.Transform(document, new XsltArgumentList(), buffer, resolver);
                // Rewinding is required: after Transform the position is at the end, and a reader
                // started there sees no content and fails with an XmlException.
                buffer.Position = 0;
                XmlTextReader reader = new XmlTextReader(buffer);
                reader.XmlResolver = null;
                // No BaseUri is set on this path, because the transformed document has no location
                // of its own.
                FoWriter writer = new FoWriter(outputPath, recorder, this);
                try {
                    writer.Formatting = Formatting.Indented;
                    writer.Options = options;
                    WriteDocument(reader, writer);
                } finally {
                    // Only the writer sits in the finally block; the buffer is closed after it, on
                    // the normal path.
                    writer.Close();
                }
                buffer.Close();
            } catch(XsltCompileException xsltException) {
                recorder.Errors.Add(new App.Core.Error("XSL transformation faile"
                                                      +"d: incorrect XSL or XM"
                                                      +"L file", 
                                                      "Dalronia.XHTML", xsltException));
            } catch(XmlException xmlException) {
                recorder.Errors.Add(new App.Core.Error("Error while parsing HTML"
                                                      +" tree", "Dalronia.XHTML"
                                                      , xmlException));
            } catch(Exception exception) {
                recorder.Errors.Add(new App.Core.Error("Internal error. Please, "
                                                      +"contact Dalronia at 'su"
                                                      +"pport@vendor.example' to"
                                                      +" report the problem", 
                                                      "Dalronia.XHTML", exception));
            }
        }

        /// <summary>
        /// Same pipeline as the file-output overload, but writing to a caller-supplied stream
        /// without a base URI.
        /// </summary>
        public XhtmlFoConverter(string xslPath, string xmlPath, ref Stream output,
                     XhtmlOptions options, App.Core.Recorder recorder) {
            try {
                XslTransform transform = new XslTransform();
                XPathDocument document = new XPathDocument(xmlPath);
                XmlUrlResolver resolver = null;
                transform.Load(xslPath);
                MemoryStream buffer = new MemoryStream();
                // Transform output goes to the buffer, never straight to the output stream, so a
                // failing transform writes nothing to the output.
                transform.Transform(document, new XsltArgumentList(), buffer, resolver);
                buffer.Position = 0;
                XmlTextReader reader = new XmlTextReader(buffer);
                reader.XmlResolver = null;
                FoWriter writer = new FoWriter(output, recorder, this);
                writer.Formatting = Formatting.Indented;
                writer.Options = options;
                // The buffer is read to its end here before it is closed on the next line.
                WriteDocument(reader, writer);
                buffer.Close();
            } catch(XsltCompileException xsltException) {
                recorder.Errors.Add(new App.Core.Error("XSL transformation faile"
                                                      +"d: incorrect XSL or XM"
                                                      +"L file", 
                                                      "Dalronia.XHTML", xsltException));
            } catch(XmlException xmlException) {
                recorder.Errors.Add(new App.Core.Error("Error while parsing HTML" 
                                                      +" tree", "Dalronia.XHTML" 
                                                      , xmlException));
            } catch(Exception exception) {
                recorder.Errors.Add(new App.Core.Error("Internal error. Please, "
                                                      +"contact Dalronia at 'su"
                                                      +"pport@vendor.example' to"
                                                      +" report the problem", 
                                                      "Dalronia.XHTML", exception));
            }
        }

        /// <summary>
        /// Same as the stream overload above, plus a base URI applied through the BaseUri property.
        /// </summary>
        public XhtmlFoConverter(string xslPath, string xmlPath, ref Stream output, Uri baseUri,
                     XhtmlOptions options, App.Core.Recorder recorder) {
            try {
                XslTransform transform = new XslTransform();
                XPathDocument document = new XPathDocument(xmlPath);
                XmlUrlResolver resolver = null;
                transform.Load(xslPath);
                MemoryStream buffer = new MemoryStream();
                transform.Transform(document, new XsltArgumentList(), buffer, resolver);
                buffer.Position = 0;
                XmlTextReader reader = new XmlTextReader(buffer);
                reader.XmlResolver = null;
                FoWriter writer = new FoWriter(output, recorder, this);
                writer.Formatting = Formatting.Indented;
                writer.Options = options;
                // Set before WriteDocument so that everything written during the conversion sees
                // the base URI.
                writer.BaseUri = baseUri;
                WriteDocument(reader, writer);
                buffer.Close();
            } catch(XsltCompileException xsltException) {
                recorder.Errors.Add(new App.Core.Error("XSL transformation faile"
                                                      +"d: incorrect XSL or XM"
                                                      +"L file", 
                                                      "Dalronia.XHTML", xsltException));
            } catch(XmlException xmlException) {
                recorder.Errors.Add(new App.Core.Error("Error while parsing HTML" 
                                                      +" tree", "Dalronia.XHTML" 
                                                      , xmlException));
            } catch(Exception exception) {
                recorder.Errors.Add(new App.Core.Error("Internal error. Please, "
                                                      +"contact Dalronia at 'su"
                                                      +"pport@vendor.example' to"
                                                      +" report the problem", 
                                                      "Dalronia.XHTML", exception));
            }
        }

        /// <summary>
        /// Both the stylesheet and the XML come from streams, so there is no file location to
        /// resolve relative references against.
        /// </summary>
        public XhtmlFoConverter(Stream xslStream, Stream xmlStream, ref Stream output, XhtmlOptions options,
                     App.Core.Recorder recorder) {
            try {
                XslTransform transform = new XslTransform();
                // The XML stream is consumed here, before the stylesheet stream is read.
                XPathDocument document = new XPathDocument(xmlStream);
                XmlUrlResolver resolver = null;
                // The stylesheet is loaded through an XmlTextReader with a null resolver and a
                // newly created Evidence object.
                transform.Load(new XmlTextReader(xslStream), resolver, 
                           new System.Security.Policy.Evidence());
                MemoryStream buffer = new MemoryStream();
                transform.Transform(document, new XsltArgumentList(), buffer, resolver);
                // Rewound for the same reason as in the file overloads: the reader must start at
                // the beginning of the transform result.
                buffer.Position = 0;
                XmlTextReader reader = new XmlTextReader(buffer);
                reader.XmlResolver = null;
                FoWriter writer = new FoWriter(output, recorder, this);
                writer.Formatting = Formatting.Indented;
                writer.Options = options;
                WriteDocument(reader, writer);
                buffer.Close();
            } catch(XsltCompileException xsltException) {
                recorder.Errors.Add(new App.Core.Error("XSL transformation faile"
                                                      +"d: incorrect XSL or XM"
                                                      +"L file", 
                                                      "Dalronia.XHTML", xsltException));
            } catch(XmlException xmlException) {
                recorder.Errors.Add(new App.Core.Error("Error while parsing HTML" 
                                                      +" tree", "Dalronia.XHTML" 
                                                      , xmlException));
            } catch(Exception exception) {
                recorder.Errors.Add(new App.Core.Error("Internal error. Please, "
                                                      +"contact Dalronia at 'su"
                                                      +"pport@vendor.example' to"
                                                      +" report the problem", 
                                                      "Dalronia.XHTML", exception));
            }
        }

        /// <summary>
        /// Stream-based transform with a string base URI, normalised with the same two-step attempt
        /// as the other string overload.
        /// </summary>
        public XhtmlFoConverter(Stream xslStream, Stream xmlStream, ref Stream output,
                     string baseUri, XhtmlOptions options, App.Core.Recorder recorder) {
            Uri uri = null;
            try {
                try {
                    uri = new Uri(baseUri);
                } catch {
                    // If the string is not an absolute URI, it is retried as a file path made
                    // absolute against the current directory.
                    try {
                        baseUri = System.IO.Path.GetFullPath(baseUri);
                        uri = new Uri(baseUri);
                    } catch {
                    }
                }
                XslTransform transform = new XslTransform();
                XPathDocument document = new XPathDocument(xmlStream);
                XmlUrlResolver resolver = null;
                transform.Load(new XmlTextReader(xslStream), resolver, 
                           new System.Security.Policy.Evidence());
                MemoryStream buffer = new MemoryStream();
                transform.Transform(document, new XsltArgumentList(), buffer, resolver);
                buffer.Position = 0;
                XmlTextReader reader = new XmlTextReader(buffer);
                reader.XmlResolver = null;
                // On this path the base URI goes through an FoWriter constructor overload instead
                // of the BaseUri property; a null uri is passed through as it is.
                FoWriter writer = new FoWriter(output, uri, recorder, this);
                writer.Formatting = Formatting.Indented;
                writer.Options = options;
                WriteDocument(reader, writer);
                buffer.Close();
            } catch(XsltCompileException xsltException) {
                recorder.Errors.Add(new App.Core.Error("XSL transformation faile"
                                                      +"d: incorrect XSL or XM"
                                                      +"L file", 
                                                      "Dalronia.XHTML", xsltException));
            } catch(XmlException xmlException) {
                recorder.Errors.Add(new App.Core.Error("Error while parsing HTML" 
                                                      +" tree", "Dalronia.XHTML" 
                                                      , xmlException));
            } catch(Exception exception) {
                recorder.Errors.Add(new App.Core.Error("Internal error. Please, "
                                                      +"contact Dalronia at 'su"
                                                      +"pport@vendor.example' to"
                                                      +" report the problem", 
                                                      "Dalronia.XHTML", exception));
            }
        }

        /// <summary>
        /// Stream-based transform with a prebuilt Uri, which is handed to the FoWriter constructor.
        /// </summary>
        public XhtmlFoConverter(Stream xslStream, Stream xmlStream, ref Stream output, Uri baseUri,
                     XhtmlOptions options, App.Core.Recorder recorder) {
            try {
                XslTransform transform = new XslTransform();
                XPathDocument document = new XPathDocument(xmlStream);
                XmlUrlResolver resolver = null;
                transform.Load(new XmlTextReader(xslStream), resolver, 
                           new System.Security.Policy.Evidence());
                MemoryStream buffer = new MemoryStream();
                transform.Transform(document, new XsltArgumentList(), buffer, resolver);
                buffer.Position = 0;
                XmlTextReader reader = new XmlTextReader(buffer);
                reader.XmlResolver = null;
                // The writer receives baseUri at construction, so it is in place before any output
                // is produced.
                FoWriter writer = new FoWriter(output, baseUri, recorder, this);
                writer.Formatting = Formatting.Indented;
                writer.Options = options;
                WriteDocument(reader, writer);
                buffer.Close();
            } catch(XsltCompileException xsltException) {
                recorder.Errors.Add(new App.Core.Error("XSL transformation faile"
                                                      +"d: incorrect XSL or XM"
                                                      +"L file", 
                                                      "Dalronia.XHTML", xsltException));
            } catch(XmlException xmlException) {
                recorder.Errors.Add(new App.Core.Error("Error while parsing HTML" 
                                                      +" tree", "Dalronia.XHTML" 
                                                      , xmlException));
            } catch(Exception exception) {
                recorder.Errors.Add(new App.Core.Error("Internal error. Please, "
                                                      +"contact Dalronia at 'su"
                                                      +"pport@vendor.example' to"
                                                      +" report the problem", 
                                                      "Dalronia.XHTML", exception));
            }
        }

        /// <summary>
        /// Returns the current value as text and then advances it: the first call returns "0", the
        /// next "1", and so on.
        /// </summary>
        public string NextId() {
            return Convert.ToString(nextId++);
        }
        /// <summary>
        /// Writes one complete fo:root from the reader. On success fo:root is closed and the writer
        /// is flushed; if no body was found, it throws.
        /// </summary>
        protected void WriteDocument(XmlReader reader, FoWriter writer) {
            // Reset first so that a stale count can never hide a missing body.
            bodyCount = 0;
            writer.WriteStartElement("fo:root");
            // The count now starts at 1 for fo:root, so a value still equal to 1 at the end means
            // no body element was seen.
            bodyCount++;
            // MoveToContent skips the XML declaration, comments and whitespace. The loop below
            // covers a document whose first content node is not an element.
            reader.MoveToContent();
            if(reader.NodeType != XmlNodeType.Element) {
                // The reader stops on the first element, normally html, or at the end of the
                // input.
                while(reader.Read() && reader.NodeType != XmlNodeType.Element) {
                }
            }
            // Only three root attributes carry over, and all others are dropped. For example,
            // lang="en-US" becomes xml:lang="en US", dir becomes direction, and xml:lang becomes
            // language.
            while(reader.MoveToNextAttribute()) {
                string attributeName;
                string attributeValue = reader.Value;
                // Attributes are handled in document order, so if both lang and xml:lang appear,
                // both mapped attributes are written.
                if((attributeName = reader.Name) != null) {
                    if(attributeName == "lang") {
                        attributeValue = attributeValue.Replace("-", " ");
                        writer.WriteAttributeString("xml:lang", attributeValue);
                    } else if(attributeName == "dir") {
                        writer.WriteAttributeString("direction", attributeValue);
                    } else if(attributeName == "xml:lang") {
                        writer.WriteAttributeString("language", attributeValue);
                    }
                }
            }
            // The namespace declarations are written as plain attributes on fo:root, after the
            // mapped ones.
            writer.WriteAttributeString("xmlns:fo", 
                                       "http://www.w3.org/1999/XSL/Format");
            writer.WriteAttributeString("xmlns:svg", 
                                       "http://www.w3.org/2000/svg");
            writer.WriteAttributeString("xmlns:m", 
                                       "http://www.w3.org/1998/Math/MathML"
                                       );
            writer.WriteAttributeString("xmlns:dalronia", 
                                       "http://vendor.example/xml2pdf/"
                                       +"extensions");
            // Returns from the attributes to the element itself, so that the next Read moves into
            // the root's children.
            reader.MoveToElement();
            // Stops at an end tag whose local name is exactly "html", or at the end of the input.
            // This test is case-sensitive, so an end tag named HTML does not stop the loop.
            while(reader.Read() && (reader.NodeType != XmlNodeType.EndElement
                                   || !reader.LocalName.Equals("html"))) {
                // Names are lowercased before matching, so HEAD and Body are recognised. Every
                // other node, including text, is skipped here.
                switch(reader.LocalName.ToLower()) {
                case "head": {
                    HeadWriter.Write(reader, writer);
                    break;
                }
                case "body": {
                    // Two body elements leave bodyCount at 3; BodyCount therefore always reads one
                    // more than the number of bodies.
                    bodyCount++;
                    BodyWriter.WriteBody(reader, writer);
                    break;
                }
                }
            }
            // bookmarks
            StringWriter bookmarkText = new StringWriter();
            // The bookmark tree is built in a separate buffer. If building it fails, nothing
            // partial reaches the main output, and it can be added later as a whole.
            FoWriter bookmarkWriter = new FoWriter(bookmarkText, writer.Recorder);
            bool bookmarksValid = true;
            try {
                bookmarkWriter.WriteStartElement("fo:bookmark-tree");
                // These counts of opened and closed fo:bookmark elements let the still-open ones
                // be closed at the end.
                int openCount = 0;
                int closeCount = 0;
                for(int i = 0; i < writer.BookmarkEntries.Count; i++) {
                    // The first entry has nothing before it to close, so it is simply opened and
                    // its title written.
                    if(i == 0) {
                        BookmarkEntry temp_entry = (BookmarkEntry)writer.BookmarkEntries[i];
                        bookmarkWriter.WriteStartElement("fo:bookmark");
                        bookmarkWriter.WriteAttributeString("internal-destination", 
                                                   temp_entry.Destination);
                        bookmarkWriter.WriteStartElement("fo:bookmark-title");
                        bookmarkWriter.WriteString(temp_entry.Title);
                        bookmarkWriter.WriteEndElement(); // bookmark-title
                        openCount++;
                    } else { // i != 0
                        BookmarkEntry current_entry = (BookmarkEntry)writer.BookmarkEntries[i];
                        int curr_level = current_entry.Level;
                        // 1000 is the starting minimum. An earlier entry counts only if it is
                        // shallower than every entry scanned so far, which follows the chain of
                        // bookmarks that are still open.
                        int min_level = 1000;
                        int closeTags = 0;
                        bool greater_than_current = true;
                        // Example with levels 1,2,3,2 at the last entry: the level 3 entry is
                        // deeper, so it is closed and min_level becomes 3. The level 2 entry is
                        // equal, so it is closed and the scan stops. With two closes, the new
                        // level 2 entry sits under level 1.
                        for(int j = i - 1; j >= 0; j--) {
                            BookmarkEntry temp_entry = (BookmarkEntry)writer.BookmarkEntries[j];
                            int temp_level = temp_entry.Level;
                            if(temp_level < min_level) {
                                if(greater_than_current) {
                                    // A shallower entry is the new bookmark's parent, so it stays
                                    // open and the scan stops counting.
                                    if(temp_level < curr_level) {
                                        greater_than_current = false;
                                    }
                                    if(temp_level > curr_level)
                                        closeTags++; // tags to close
                                    if(temp_level == curr_level) {
                                        // An entry at the same level is a sibling. It is closed,
                                        // and everything before it lies outside this branch.
                                        closeTags++;
                                        greater_than_current = false;
                                    }
                                    min_level = temp_level;
                                }
                            }
                        }
                        // Every close comes before the new bookmark is opened, so the writer's
                        // element stack matches the nesting the scan worked out.
                        for(int j = 0; j < closeTags; j++) {
                            bookmarkWriter.WriteEndElement();
                            closeCount++;
                        }
                        // The new bookmark is left open so that later deeper entries can nest
                        // inside it.
                        bookmarkWriter.WriteStartElement("fo:bookmark");
                        bookmarkWriter.WriteAttributeString("internal-destination", 
                                                   current_entry.Destination);
                        bookmarkWriter.WriteStartElement("fo:bookmark-title");
                        bookmarkWriter.WriteString(current_entry.Title);
                        bookmarkWriter.WriteEndElement(); // bookmark-title
                        openCount++;
                    }
                }
                // Whatever is still open gets closed now. In the 1,2,3,2 example, four bookmarks
                // were opened and two closed, so two more end tags are written here.
                for(int i = 0; i < openCount - closeCount; i++) {
                    bookmarkWriter.WriteEndElement();
                }
                bookmarkWriter.WriteEndElement(); // bookmark-tree
            } catch(Exception) {
                bookmarksValid = false;
            }

            // Checked only after the whole input and the bookmarks have been processed. The
            // constructors report this XmlException as a parse error.
            if(bodyCount == 1) {
                throw new XmlException("Invalid XHTML document. Cannot find"
                                       +" the tag <body>");
            }
            // The tree is added only when options ask for it, it was built without error, and at
            // least one entry exists.
            if(writer.Options.Bookmarks) {
                if(bookmarksValid && writer.BookmarkEntries.Count > 0) {
                    // Written verbatim as raw text inside fo:root, after all head and body output.
                    writer.WriteRaw(bookmarkText.ToString());
                }
            }
            // Closes fo:root. The flush pushes the output through, which matters for stream
            // outputs that are not closed here.
            writer.WriteEndElement();
            writer.Flush();
        }

        /// <summary>
        /// 0 before any conversion. After a run it is the number of body elements plus one.
        /// </summary>
        public int BodyCount {
            get {
                return bodyCount;
            }
        }
    }
}
