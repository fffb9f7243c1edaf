/*
 * Receives document events and writes each warning as a line to a TextWriter, which is the console
 * by default. It also keeps the first and current source names and the latest progress counts,
 * which its properties expose for reading.
 */
using System;
using System.IO;
namespace Core.Legacy{
    [Obsolete("Usage of the Dalronia.Publisher namespace classes is recomended.")]
    internal class TextWriterLogger : DocumentEvents {
        private TextWriter writer;
        private string currentSource;
        private string initialSource;//source
        private double totalPages;
        private double formattedPages;

        // construct TextWriter
        public TextWriterLogger(TextWriter textWriter){
            writer = textWriter;
        }
        public TextWriterLogger(){
            writer = Console.Out;
        }

        void DocumentEvents.ReportWarning(string message, string code, string location, double level){
            // text outut
            if (writer != null){
                // The format is "code : message : location"; level is ignored, and a null writer
                // drops the line.
                writer.WriteLine(code + " : " + message + " : " + location);
            }
        }

        void DocumentEvents.Progress(double done, double total){
            totalPages = total;
            formattedPages = done;
        }

        void DocumentEvents.PageStarted(string name, double position){
            // Only the first started name is kept, as FirstName.
            if (initialSource == null)
            {
                initialSource = name;
            }
            currentSource = name;
        }

        void DocumentEvents.PageFinished(string name, string next) {

            // The current name becomes next rather than being cleared.
            currentSource = next;
        }

        // current source
        public string LastName {
            get {   return currentSource;}
        }
        // initial source
        public string FirstName {
            get {   return initialSource;}
        }

        // total pages to be formatted
        public double PageWidth {
            // Returns the total from the latest Progress call.
            get {   return totalPages;}
        }
        // number of formatted pages
        public double PageHeight{
            get {   return formattedPages;}
        }
    }
}
