/*
 * Offers the older render API. Each Render, RenderWithXslt, RenderText, RenderBinary and
 * RenderHtml overload fills in missing arguments and ends in a worker with a fixed sequence: build
 * a PDF DocumentWriter and a Transformer, append the transformer's content, save the writer only
 * if the append succeeded, and wrap the collected ConversionResult in a RenderResult. Path
 * overloads open files through the Transformer factories, while stream overloads use
 * Transformer.Create with a base URI and ownsStream false. Typed null locals choose between
 * overloads that a bare null would make ambiguous. VerifyLicense loads the default key and renders
 * a tiny fixed document through the same stream path.
 */
using System;
using System.IO;
namespace Core.Legacy{
    [Obsolete("Usage of the Dalronia.Publisher namespace classes is recomended.")]
    internal class Converter{
        /// <summary>
        /// On a static method, Synchronized locks on the type, so concurrent VerifyLicense calls
        /// run one at a time and their key loads and test renders do not interleave.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static void VerifyLicense(){
            // Loads App.Core.Security.DefaultKey into Converter before the test render below.
            Conversion.Converter.LoadLicense(App.Core.Security.DefaultKey);
            // A minimal XSL-FO document: one page master whose body region is the flow target, and
            // one page sequence holding a single block with the text 1.
            string foDocument=
                "<?xml version=\"1.0\" ?>\n"+
                "<fo:root xmlns:fo=\"http://www.w3.org/1999/XSL/Format\">\n"+
                "<fo:layout-master-set>\n"+
                "<fo:simple-page-master master-name=\"main-page-master\">\n"+
                "<fo:region-body region-name=\"a\"/>\n"+
                "</fo:simple-page-master>\n"+
                "</fo:layout-master-set>\n"+
                "<fo:page-sequence master-reference=\"main-page-master\">\n"+
                "<fo:flow flow-name=\"a\">\n"+
                "<fo:block>1</fo:block>\n"+
                "</fo:flow>\n"+
                "</fo:page-sequence>\n"+
                "</fo:root>\n";

            // UTF-8 bytes suit the XML declaration, which names no encoding, because XML parsers
            // read such documents as UTF-8 by default.
            MemoryStream input= new MemoryStream(System.Text.Encoding.UTF8.GetBytes(foDocument));
            MemoryStream output= new MemoryStream();
                
            // The string third argument selects the Stream, Stream, baseUri overload, which goes
            // through the stream chain to the private worker with a null stylesheet stream;
            // Transformer.Create later turns the empty base URI into the "temp" fallback. Neither
            // the returned RenderResult nor the output stream is read afterwards.
            RenderWithXslt(input, output, "");
        }

        /// <summary>
        /// Renders a file path to a PDF path with default settings.
        /// </summary>
        public static Core.Legacy.RenderResult Render(string input, string output)
        {
            return (Core.Legacy.Converter.Render(input, output, null));
        }

        /// <summary>
        /// Null settings become defaults before they are wrapped in DocumentSettings. The input is
        /// opened with OutputMethod.Auto and no stylesheet. The transformer is disposed before
        /// Save, inside the writer's using, so the writer still exists when it is saved and is
        /// disposed right afterwards. Append and Save both add to one ConversionResult.
        /// </summary>
        public static Core.Legacy.RenderResult Render(string input, string output, RenderSettings settings)
        {
            if (settings == null)
            {
                settings = new Core.Legacy.RenderSettings();
            }

            Conversion.ConversionResult result = new Conversion.ConversionResult();
            // The writer's using block covers both the append and the Save, so the writer is
            // disposed even if either one throws.
            using(Conversion.DocumentWriter writer = Conversion.DocumentWriter.CreatePdf(output, new Conversion.DocumentSettings(settings)))
            {
                using (Conversion.Transformer transformer = Conversion.Transformer.Create(input))
                {
                    result.Add(Conversion.Converter.Append(transformer, writer));
                }

                // Save is skipped when Append failed, so in that case the result holds only the
                // append outcome.
                if (result.Succeeded)
                {
                    result.Add(writer.Save());
                }
            }

            return (new Core.Legacy.RenderResult(result));
        }

        /// <summary>
        /// Stream variant with default settings; baseUri is passed on unchanged.
        /// </summary>
        public static Core.Legacy.RenderResult Render(global::System.IO.Stream input, global::System.IO.Stream output, string baseUri)
        {
            return (Core.Legacy.Converter.Render(input, output, null, baseUri));
        }

        /// <summary>
        /// Follows the same sequence as the path variant. The difference is that the writer is
        /// created on the caller's output stream and the input is wrapped with baseUri as its base
        /// and ownsStream false; a null or empty baseUri falls back to the "temp" folder.
        /// </summary>
        public static Core.Legacy.RenderResult Render(global::System.IO.Stream input, global::System.IO.Stream output, Core.Legacy.RenderSettings settings, string baseUri)
        {
            if (settings == null)
            {
                settings = new Core.Legacy.RenderSettings();
            }

            Conversion.ConversionResult result = new Conversion.ConversionResult();
            // The false argument goes to CreatePdf together with the caller's output stream,
            // whereas the path overloads pass only a file name and settings.
            using(Conversion.DocumentWriter writer = Conversion.DocumentWriter.CreatePdf(output, false, new Conversion.DocumentSettings(settings)))
            {
                using (Conversion.Transformer transformer = Conversion.Transformer.Create(input, baseUri, Conversion.OutputMethod.Auto, false))
                {
                    result.Add(Conversion.Converter.Append(transformer, writer));
                }

                if (result.Succeeded)
                {
                    result.Add(writer.Save());
                }
            }

            return (new Core.Legacy.RenderResult(result));
        }

        /// <summary>
        /// A typed null local is needed here: a bare null would fit both the RenderSettings
        /// overload and the string-stylesheet three-argument overload, and the call would not
        /// compile.
        /// </summary>
        public static Core.Legacy.RenderResult RenderWithXslt(string xml, string output)
        {
            Core.Legacy.RenderSettings settings = null;
            return (Core.Legacy.Converter.RenderWithXslt(xml, output, settings));
        }

        /// <summary>
        /// Path variant with a stylesheet and default settings.
        /// </summary>
        public static Core.Legacy.RenderResult RenderWithXslt(string input, string stylesheet, string output)
        {
            return (Core.Legacy.Converter.RenderWithXslt(input, stylesheet, output, null));
        }

        /// <summary>
        /// Passes an empty stylesheet path on to the four-argument worker.
        /// </summary>
        public static Core.Legacy.RenderResult RenderWithXslt(string xml, string output, Core.Legacy.RenderSettings settings)
        {
            return (Core.Legacy.Converter.RenderWithXslt(xml, "", output, settings));
        }
        /// <summary>
        /// The XML input is opened with OutputMethod.Xml and the stylesheet with OutputMethod.Xslt.
        /// ApplyTransform nests the stylesheet source inside the input source and returns the input
        /// transformer, which is the one this using disposes. If ApplyTransform throws, the method
        /// exits before Append, and the writer's using still disposes the writer.
        /// </summary>
        public static Core.Legacy.RenderResult RenderWithXslt(string input, string stylesheet, string output, Core.Legacy.RenderSettings settings)
        {
            if (settings == null)
            {
                settings = new Core.Legacy.RenderSettings();
            }

            Conversion.ConversionResult result = new Conversion.ConversionResult();
            using(Conversion.DocumentWriter writer = Conversion.DocumentWriter.CreatePdf(output, new Conversion.DocumentSettings(settings)))
            {
                using (Conversion.Transformer transformer =
                       (Conversion.Transformer.OpenXml(input))
                       .ApplyTransform(Conversion.Transformer.OpenXslt(stylesheet)))
                {
                    result.Add(Conversion.Converter.Append(transformer, writer));
                }

                if (result.Succeeded)
                {
                    result.Add(writer.Save());
                }
            }

            return (new Core.Legacy.RenderResult(result));
        }

        /// <summary>
        /// Stream XML variant with no stylesheet and default settings.
        /// </summary>
        public static Core.Legacy.RenderResult RenderWithXslt(global::System.IO.Stream xml, global::System.IO.Stream output, string baseUri)
        {
            // Typed null local: with a bare null, both the Stream-stylesheet and the
            // RenderSettings four-argument overloads would fit.
            Core.Legacy.RenderSettings settings = null;
            return (Core.Legacy.Converter.RenderWithXslt(xml, output, settings, baseUri));
        }

        /// <summary>
        /// Resolves to the public five-argument Stream overload, which adds the true flag.
        /// </summary>
        public static Core.Legacy.RenderResult RenderWithXslt(global::System.IO.Stream input, global::System.IO.Stream stylesheet, global::System.IO.Stream output, string baseUri)
        {
            return (Core.Legacy.Converter.RenderWithXslt(input, stylesheet, output, null, baseUri));
        }

        public static Core.Legacy.RenderResult RenderWithXslt(global::System.IO.Stream xml, global::System.IO.Stream output, Core.Legacy.RenderSettings settings, string baseUri)
        {
            // A typed null Stream selects the Stream-stylesheet overload over the
            // string-stylesheet one; a bare null would leave the choice ambiguous.
            System.IO.Stream stylesheet = null;
            return (Core.Legacy.Converter.RenderWithXslt(xml, stylesheet, output, settings, baseUri));
        }
        public static Core.Legacy.RenderResult RenderWithXslt(global::System.IO.Stream input, global::System.IO.Stream stylesheet, global::System.IO.Stream output, Core.Legacy.RenderSettings settings, string baseUri)
        {
            // The extra true argument selects the private six-parameter worker below.
            return (Core.Legacy.Converter.RenderWithXslt(input, stylesheet, output, settings, baseUri, true));
        }

        /// <summary>
        /// Stream input with a stylesheet given as a path, using default settings.
        /// </summary>
        public static Core.Legacy.RenderResult RenderWithXslt(global::System.IO.Stream input, string stylesheet, global::System.IO.Stream output, string baseUri)
        {
            return (Core.Legacy.Converter.RenderWithXslt(input, stylesheet, output, null, baseUri));
        }
        /// <summary>
        /// Mixed worker: the input stream is read with OutputMethod.Xml against baseUri, while
        /// OpenXslt opens the stylesheet from its path, so baseUri is not passed to the stylesheet.
        /// </summary>
        public static Core.Legacy.RenderResult RenderWithXslt(global::System.IO.Stream input, string stylesheet, global::System.IO.Stream output, Core.Legacy.RenderSettings settings, string baseUri)
        {
            if (settings == null)
            {
                settings = new Core.Legacy.RenderSettings();
            }

            Conversion.ConversionResult result = new Conversion.ConversionResult();
            using(Conversion.DocumentWriter writer = Conversion.DocumentWriter.CreatePdf(output, false, new Conversion.DocumentSettings(settings)))
            {
                using (Conversion.Transformer transformer =
                       Conversion.Transformer.Create(input, baseUri, Conversion.OutputMethod.Xml, false).ApplyTransform(
                                    Conversion.Transformer.OpenXslt(stylesheet)))
                {
                    result.Add(Conversion.Converter.Append(transformer, writer));
                }

                if (result.Succeeded)
                {
                    result.Add(writer.Save());
                }
            }

            return (new Core.Legacy.RenderResult(result));
        }

        /// <summary>
        /// Both input and stylesheet are streams wrapped with the same baseUri and ownsStream
        /// false, the input as Xml and the stylesheet as Xslt.
        /// </summary>
        private static Core.Legacy.RenderResult RenderWithXslt(global::System.IO.Stream input, global::System.IO.Stream stylesheet,
                                            global::System.IO.Stream output, Core.Legacy.RenderSettings settings, string baseUri,
                                            bool fromStreams)
        {
            if (settings == null)
            {
                settings = new Core.Legacy.RenderSettings();
            }

            Conversion.ConversionResult result = new Conversion.ConversionResult();
            using(Conversion.DocumentWriter writer = Conversion.DocumentWriter.CreatePdf(output, false, new Conversion.DocumentSettings(settings)))
            {
                using(Conversion.Transformer transformer =
                       Conversion.Transformer.Create(input, baseUri, Conversion.OutputMethod.Xml, false).ApplyTransform(
                                    Conversion.Transformer.Create(stylesheet, baseUri, Conversion.OutputMethod.Xslt, false)))
                {
                    result.Add(Conversion.Converter.Append(transformer, writer));
                }

                if (result.Succeeded)
                {
                    result.Add(writer.Save());
                }
            }

            return (new Core.Legacy.RenderResult(result));
        }

        /// <summary>
        /// Typed null local avoids ambiguity with the three-argument string-stylesheet overload.
        /// </summary>
        public static Core.Legacy.RenderResult RenderText(string text, string output)
        {
            Core.Legacy.RenderSettings settings = null;
            return (Core.Legacy.Converter.RenderText(text, output, settings));
        }

        /// <summary>
        /// Path text variant with a stylesheet and default settings.
        /// </summary>
        public static Core.Legacy.RenderResult RenderText(string input, string stylesheet, string output)
        {
            return (Core.Legacy.Converter.RenderText(input, stylesheet, output, null));
        }

        /// <summary>
        /// Passes an empty stylesheet path to the four-argument worker.
        /// </summary>
        public static Core.Legacy.RenderResult RenderText(string text, string output, Core.Legacy.RenderSettings settings)
        {
            return (Core.Legacy.Converter.RenderText(text, "", output, settings));
        }

        /// <summary>
        /// Text input is opened with OutputMethod.Text and passed through the stylesheet opened
        /// with OutputMethod.Xslt; appending and saving then follow Render.
        /// </summary>
        public static Core.Legacy.RenderResult RenderText(string input, string stylesheet, string output, Core.Legacy.RenderSettings settings)
        {
            if (settings == null)
            {
                settings = new Core.Legacy.RenderSettings();
            }

            Conversion.ConversionResult result = new Conversion.ConversionResult();
            using (Conversion.DocumentWriter writer = Conversion.DocumentWriter.CreatePdf(output, new Conversion.DocumentSettings(settings)))
            {
                using (Conversion.Transformer transformer = Conversion.Transformer.OpenText(input).ApplyTransform(
                             Conversion.Transformer.OpenXslt(stylesheet)))
                {
                    result.Add(Conversion.Converter.Append(transformer, writer));
                }
                if (result.Succeeded)
                {
                    result.Add(writer.Save());
                }
            }

            return (new Core.Legacy.RenderResult(result));
        }

        /// <summary>
        /// Typed null local, for the same overload ambiguity as in the XSLT stream variants.
        /// </summary>
        public static Core.Legacy.RenderResult RenderText(global::System.IO.Stream text, global::System.IO.Stream output, string baseUri)
        {
            Core.Legacy.RenderSettings settings = null;
            return (Core.Legacy.Converter.RenderText(text, output, settings, baseUri));
        }

        public static Core.Legacy.RenderResult RenderText(global::System.IO.Stream input, global::System.IO.Stream stylesheet, global::System.IO.Stream output, string baseUri)
        {
            return (Core.Legacy.Converter.RenderText(input, stylesheet, output, null, baseUri));
        }

        /// <summary>
        /// Calls the five-argument stream worker with a null stylesheet stream.
        /// </summary>
        public static Core.Legacy.RenderResult RenderText(global::System.IO.Stream text, global::System.IO.Stream output, Core.Legacy.RenderSettings settings, string baseUri)
        {
            System.IO.Stream stylesheet = null;
            return (Core.Legacy.Converter.RenderText(text, stylesheet, output, settings, baseUri));
        }

        /// <summary>
        /// The input stream is read with OutputMethod.Text and the stylesheet stream with
        /// OutputMethod.Xslt, both against baseUri with ownsStream false.
        /// </summary>
        public static Core.Legacy.RenderResult RenderText(global::System.IO.Stream input, global::System.IO.Stream stylesheet,
                                    global::System.IO.Stream output, Core.Legacy.RenderSettings settings, string baseUri)
        {
            if (settings == null)
            {
                settings = new Core.Legacy.RenderSettings();
            }

            Conversion.ConversionResult result = new Conversion.ConversionResult();
            using(Conversion.DocumentWriter writer = Conversion.DocumentWriter.CreatePdf(output, false, new Conversion.DocumentSettings(settings)))
            {
                using (Conversion.Transformer transformer =
                       Conversion.Transformer.Create(input, baseUri, Conversion.OutputMethod.Text, false).ApplyTransform(
                                    Conversion.Transformer.Create(stylesheet, baseUri, Conversion.OutputMethod.Xslt, false)))
                {
                    result.Add(Conversion.Converter.Append(transformer, writer));
                }

                if (result.Succeeded)
                {
                    result.Add(writer.Save());
                }
            }

            return (new Core.Legacy.RenderResult(result));
        }

        /// <summary>
        /// Typed null local avoids ambiguity with the three-argument string-stylesheet overload.
        /// </summary>
        public static Core.Legacy.RenderResult RenderBinary(string binary, string output)
        {
            Core.Legacy.RenderSettings settings = null;
            return (Core.Legacy.Converter.RenderBinary(binary, output, settings));
        }

        public static Core.Legacy.RenderResult RenderBinary(string input, string stylesheet, string output)
        {
            return (Core.Legacy.Converter.RenderBinary(input, stylesheet, output, null));
        }

        public static Core.Legacy.RenderResult RenderBinary(string binary, string output, Core.Legacy.RenderSettings settings)
        {
            return (Core.Legacy.Converter.RenderBinary(binary, "", output, settings));
        }

        /// <summary>
        /// Binary input is opened with OutputMethod.Binary before the stylesheet is applied;
        /// appending and saving follow Render.
        /// </summary>
        public static Core.Legacy.RenderResult RenderBinary(string input, string stylesheet, string output, Core.Legacy.RenderSettings settings)
        {
            if (settings == null)
            {
                settings = new Core.Legacy.RenderSettings();
            }

            Conversion.ConversionResult result = new Conversion.ConversionResult();
            using (Conversion.DocumentWriter writer = Conversion.DocumentWriter.CreatePdf(output, new Conversion.DocumentSettings(settings)))
            {
                using (Conversion.Transformer transformer = Conversion.Transformer.OpenBinary(input).ApplyTransform(
                             Conversion.Transformer.Create(stylesheet)))
                {
                    result.Add(Conversion.Converter.Append(transformer, writer));
                }

                if (result.Succeeded)
                {
                    result.Add(writer.Save());
                }
            }

            return (new Core.Legacy.RenderResult(result));
        }

        /// <summary>
        /// Stream binary variant with default settings; baseUri is passed on unchanged.
        /// </summary>
        public static Core.Legacy.RenderResult RenderBinary(global::System.IO.Stream binary, global::System.IO.Stream output, string baseUri)
        {
            Core.Legacy.RenderSettings settings = null;
            return (Core.Legacy.Converter.RenderBinary(binary, output, settings, baseUri));
        }

        public static Core.Legacy.RenderResult RenderBinary(global::System.IO.Stream input, global::System.IO.Stream stylesheet,
                                    global::System.IO.Stream output, string baseUri)
        {
            return (Core.Legacy.Converter.RenderBinary(input, stylesheet, output, null, baseUri));
        }

        public static Core.Legacy.RenderResult RenderBinary(global::System.IO.Stream binary, global::System.IO.Stream output, Core.Legacy.RenderSettings settings, string baseUri)
        {
            System.IO.Stream stylesheet = null;
            return (Core.Legacy.Converter.RenderBinary(binary, stylesheet, output, settings, baseUri));
        }

        /// <summary>
        /// Stream worker for binary input: the input uses OutputMethod.Binary and the stylesheet
        /// uses OutputMethod.Xslt, with a shared baseUri and ownsStream false.
        /// </summary>
        public static Core.Legacy.RenderResult RenderBinary(global::System.IO.Stream input, global::System.IO.Stream stylesheet, global::System.IO.Stream output, Core.Legacy.RenderSettings settings, string baseUri)
        {
            if (settings == null)
            {
                settings = new Core.Legacy.RenderSettings();
            }

            Conversion.ConversionResult result = new Conversion.ConversionResult();
            using(Conversion.DocumentWriter writer = Conversion.DocumentWriter.CreatePdf(output, false, new Conversion.DocumentSettings(settings)))
            {
                using(Conversion.Transformer transformer =
                       Conversion.Transformer.Create(input, baseUri, Conversion.OutputMethod.Binary, false).ApplyTransform(
                                    Conversion.Transformer.Create(stylesheet, baseUri, Conversion.OutputMethod.Xslt, false)))
                {
                    result.Add(Conversion.Converter.Append(transformer, writer));
                }

                if (result.Succeeded)
                {
                    result.Add(writer.Save());
                }
            }

            return (new Core.Legacy.RenderResult(result));
        }

        /// <summary>
        /// Typed null local, as in the other two-path overloads.
        /// </summary>
        public static Core.Legacy.RenderResult RenderHtml(string html, string output)
        {
            Core.Legacy.RenderSettings settings = null;
            return (Core.Legacy.Converter.RenderHtml(html, output, settings));
        }

        public static Core.Legacy.RenderResult RenderHtml(string input, string stylesheet, string output)
        {
            return (Core.Legacy.Converter.RenderHtml(input, stylesheet, output, null));
        }

        public static Core.Legacy.RenderResult RenderHtml(string html, string output, Core.Legacy.RenderSettings settings)
        {
            return (Core.Legacy.Converter.RenderHtml(html, "", output, settings));
        }
        /// <summary>
        /// HTML input is opened with OutputMethod.Html and transformed by the stylesheet opened
        /// with OutputMethod.Xslt.
        /// </summary>
        public static Core.Legacy.RenderResult RenderHtml(string input, string stylesheet, string output, Core.Legacy.RenderSettings settings)
        {
            if (settings == null)
            {
                settings = new Core.Legacy.RenderSettings();
            }

            Conversion.ConversionResult result = new Conversion.ConversionResult();
            using (Conversion.DocumentWriter writer = Conversion.DocumentWriter.CreatePdf(output, new Conversion.DocumentSettings(settings)))
            {
                using (Conversion.Transformer transformer = Conversion.Transformer.OpenHtml(input).ApplyTransform(
                             Conversion.Transformer.OpenXslt(stylesheet)))
                {
                    result.Add(Conversion.Converter.Append(transformer, writer));
                }
                if (result.Succeeded)
                {
                    result.Add(writer.Save());
                }
            }

            return (new Core.Legacy.RenderResult(result));
        }

        public static Core.Legacy.RenderResult RenderHtml(global::System.IO.Stream html, global::System.IO.Stream output, string baseUri)
        {
            Core.Legacy.RenderSettings settings = null;
            return (Core.Legacy.Converter.RenderHtml(html, output, settings, baseUri));
        }

        public static Core.Legacy.RenderResult RenderHtml(global::System.IO.Stream input, global::System.IO.Stream stylesheet,
                                    global::System.IO.Stream output, string baseUri)
        {
            return (Core.Legacy.Converter.RenderHtml(input, stylesheet, output, null, baseUri));
        }

        /// <summary>
        /// A typed null Stream selects the Stream-stylesheet worker with the given settings.
        /// </summary>
        public static Core.Legacy.RenderResult RenderHtml(global::System.IO.Stream html, global::System.IO.Stream output,
                                    Core.Legacy.RenderSettings settings, string baseUri)
        {
            System.IO.Stream stylesheet = null;
            return (Core.Legacy.Converter.RenderHtml(html, stylesheet, output, settings, baseUri));
        }

        /// <summary>
        /// Stream worker for HTML input: the input uses OutputMethod.Html and the stylesheet uses
        /// OutputMethod.Xslt, both against baseUri with ownsStream false.
        /// </summary>
        public static Core.Legacy.RenderResult RenderHtml(global::System.IO.Stream input, global::System.IO.Stream stylesheet,
                                    global::System.IO.Stream output, Core.Legacy.RenderSettings settings, string baseUri)
        {
            if (settings == null)
            {
                settings = new Core.Legacy.RenderSettings();
            }

            Conversion.ConversionResult result = new Conversion.ConversionResult();
            using(Conversion.DocumentWriter writer = Conversion.DocumentWriter.CreatePdf(output, false, new Conversion.DocumentSettings(settings)))
            {
                using(Conversion.Transformer transformer =
                       Conversion.Transformer.Create(input, baseUri, Conversion.OutputMethod.Html, false).ApplyTransform(
                                    Conversion.Transformer.Create(stylesheet, baseUri, Conversion.OutputMethod.Xslt, false)))
                {
                    result.Add(Conversion.Converter.Append(transformer, writer));
                }

                if (result.Succeeded)
                {
                    result.Add(writer.Save());
                }
            }

            return (new Core.Legacy.RenderResult(result));
        }
    }
}
