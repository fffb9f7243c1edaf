/*
 * Pairs an XML source with the output method that says how that source is read, and is built only
 * through static factories. Path factories resolve the source with XmlSource.Create. Stream
 * factories wrap the stream in a DocumentStream whose base is either the given base path or, when
 * none is given, a "temp" folder under the current directory. ApplyTransform nests a stylesheet
 * transformer's source inside this one, and Dispose or Close releases the source.
 */
using System;
using System.IO;
using System.Xml.XPath;
namespace Conversion
{
    [global::System.Runtime.InteropServices.Guid("49B391B0-8C30-4b9c-9B68-DEC5A0737DE4"),
    global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    internal class Transformer : global::System.IDisposable
    {
        /// <summary>
        /// ApplyTransform reads this field on the stylesheet transformer and nests it through
        /// SetInner; Dispose releases it.
        /// </summary>
        internal App.Core.XmlSource Source;
        /// <summary>
        /// ApplyTransform checks this on the transformer passed as stylesheet, which must have
        /// OutputMethod.Xslt.
        /// </summary>
        internal OutputMethod Method;
        internal App.Drawing.Document.IDocumentItem Output;
        // factory constructor
        private Transformer(App.Core.XmlSource source, OutputMethod method)
        {
            this.Source = source;
            this.Method = method;
        }
        /// <summary>
        /// Every public Create and Open factory ends here after building its XmlSource.
        /// </summary>
        private static Conversion.Transformer Create(App.Core.XmlSource source, OutputMethod method)
        {
            return new Conversion.Transformer(source, method);
        }

        public static Conversion.Transformer Create(string path)
        {
            return (Create((App.Core.XmlSource.Create(path)), Conversion.OutputMethod.Auto));
        }
        public static Conversion.Transformer Create(string path, Conversion.OutputMethod method)
        {
            return (Create((App.Core.XmlSource.Create(path)), method));
        }
        public static Conversion.Transformer Create(global::System.IO.Stream stream, string basePath,
                                                    OutputMethod method, bool ownsStream)
        {
            // A null or empty base path falls back to the full path of "temp", resolved against
            // the current directory; for example, a process running in C:\work gets C:\work\temp.
            if (basePath == null || basePath.Length == 0)
            {
                basePath = System.IO.Path.GetFullPath("temp");
            }
            // ownsStream goes into the DocumentStream unchanged, together with a source built from
            // the base path, so what happens to the stream on release is decided there.
            return (Create((new App.Core.XmlSource.DocumentStream(stream, ownsStream,
                                    (App.Core.XmlSource.Create(basePath)), null)), method));
        }
        /// <summary>
        /// Passes a null base path, so the "temp" fallback applies, and passes ownsStream as false.
        /// </summary>
        public static Conversion.Transformer Create(System.IO.Stream stream, Conversion.OutputMethod method)
        {
            return (Create(stream, null, method, false));
        }
        // factory methods for shorter source code
        public static Conversion.Transformer OpenXslt(string path)
        {
            return (Create(path, Conversion.OutputMethod.Xslt));
        }
        public static Conversion.Transformer OpenXml(string path)
        {
            return (Create(path, Conversion.OutputMethod.Xml));
        }
        public static Conversion.Transformer OpenText(string path)
        {
            return (Create(path, Conversion.OutputMethod.Text));
        }
        public static Conversion.Transformer OpenBinary(string path)
        {
            return (Create(path, Conversion.OutputMethod.Binary));
        }
        public static Conversion.Transformer OpenHtml(string path)
        {
            return (Create(path, Conversion.OutputMethod.Html));
        }
        public static Conversion.Transformer OpenFo(string path)
        {
            return (Create(path, Conversion.OutputMethod.Fo));
        }
        /// <summary>
        /// Gives the same result as OpenFo, because both create the transformer with
        /// OutputMethod.Fo.
        /// </summary>
        public static Conversion.Transformer OpenFoPath(string path)
        {
            return (Create(path, Conversion.OutputMethod.Fo));
        }

        // set other stylesheets transform as output
        public Conversion.Transformer ApplyTransform(Conversion.Transformer xslt)
        {
            return (ApplyTransform(xslt, true));
        }
        /// <summary>
        /// Only an Xslt-method transformer is accepted; any other method throws ArgumentException
        /// before this source changes. append is passed unchanged to SetInner. The method returns
        /// this so calls can chain, as in OpenXml(input).ApplyTransform(OpenXslt(sheet)).
        /// </summary>
        public Conversion.Transformer ApplyTransform(Conversion.Transformer xslt, bool append)
        {
            if (xslt == null)
            {
                throw new System.ArgumentNullException("xslt");
            }
            if (xslt.Method == Conversion.OutputMethod.Xslt)
            {

                this.Source.SetInner(xslt.Source, append);
            }
            else
            {
                throw new System.ArgumentException("Invalid XSLT source.");
            }
            return this;
        }

        //implements from IDispose
        void System.IDisposable.Dispose()
        {
            // Only Source is released, and a null Source is skipped.
            if (Source != null)
            {
                Source.Dispose();
            }
        }
        public void Close()
        {
            ((System.IDisposable)this).Dispose();
        }
    }
}
