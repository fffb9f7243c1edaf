/*
 * Maps a format name to a document renderer for pdf, xps or ps, compared after lower-casing, and
 * returns null for any other name. The shorter overloads supply a new RenderContext, and the
 * one-argument form also supplies a new Recorder and ConversionOptions.
 */
using System;
using App.Core;
using App.Drawing.Document;
using Doc = App.Drawing.Document;
using Reader.Drawing;

namespace Publishing
{
    internal sealed class RendererFactory{
        private RendererFactory(){}

        public static Doc.DocumentModel CreateRenderer(String format, App.Core.Recorder recorder, ConfigNode config,
                                        RenderContext context){
            // format must not be null, because ToLower is called on it; for example, "PDF" matches
            // case "pdf".
            switch (format.ToLower()){
            case "pdf":
                return new global::Drawing.Document.Pdf.PdfRenderer(recorder, config, context);
            case "xps":
                // The XPS renderer receives its recorder and config through an XpsDrawingContext
                // rather than directly.
                return new Doc.Xps.XpsRenderer(new Reader.Drawing.XpsDrawingContext(null, false, true, true, true,
                        recorder, config), context);
            case "ps":
                return new Doc.PostScript.PsRenderer(recorder, config, context);
            default:
                return null;
            }
        }
        public static Doc.DocumentModel CreateRenderer(String format, App.Core.Recorder recorder, ConfigNode config){
            return CreateRenderer(format, recorder, config, new RenderContext());
        }
        public static Doc.DocumentModel CreateRenderer(String format){
            return CreateRenderer(format, new App.Core.Recorder(), new global::Core.Legacy.ConversionOptions(), new RenderContext());
        }
    }
}
