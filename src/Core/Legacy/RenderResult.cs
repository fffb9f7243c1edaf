/*
 * Turns a conversion outcome into an error message plus a list of warning strings, built either
 * from a ConversionResult or from a Recorder's log. For a Recorder, Initialize also reports and
 * clears the global LicenseStore.KeyChanged flag, so that notice appears in only one result.
 * Succeeded is derived from the message, and ToString prints an ERROR line and then one WARNING
 * line per warning.
 */
using System;
using System.Text;
using System.Collections;
namespace Core.Legacy{
    [Obsolete("Usega of the Dalronia.Publisher namespace classes is recomended.")]
    internal class RenderResult{
        private string errorMessage;
        private string[] warnings;

        internal RenderResult(Conversion.ConversionResult result){
            // Only the error's message is kept; a null Error leaves errorMessage null, which
            // Succeeded reads as success.
            errorMessage = result.Error != null ? result.Error.Message : null;

            warnings = new string[result.Messages.Count];
            for (int i = 0; i < result.Messages.Count; ++i){
                warnings[i] = result.Messages[i].ToString();
            }
        }
        public bool Succeeded{
            // A null or empty message counts as success, so RenderResult("") succeeds.
            get { return errorMessage == null || errorMessage.Length == 0;}
        }
        public bool HasWarnings{
            get { return Warnings != null && Warnings.Length != 0;}
        }

        public string ErrorMessage{
            get { return errorMessage;}
        }
        public string[] Warnings{
            get { return warnings;}
        }

        public override string ToString(){
            StringBuilder builder = new StringBuilder();

            if (Succeeded != true){
                builder.Append("ERROR: " + ErrorMessage + "\n");
            }

            if (HasWarnings == true){
                foreach (string warning in Warnings){
                    builder.Append("WARNING: " + warning + "\n");
                }
            }

            return builder.ToString();
        }

        public RenderResult(App.Core.Recorder recorder){
            Initialize(recorder);
        }

        public RenderResult(string message, App.Core.Recorder recorder){
            errorMessage = message;
            Initialize(recorder);
        }
        public RenderResult(string message){
            errorMessage = message;
            Initialize(null);
        }
        /// <summary>
        /// A null recorder is replaced by a new Recorder, so the loop below always has a log to
        /// walk.
        /// </summary>
        private void Initialize(App.Core.Recorder recorder) {
            if (recorder == null) {
                recorder = new App.Core.Recorder();
            }

            ArrayList list = new ArrayList();

            if (App.Core.LicenseStore.KeyChanged) {
                list.Add("License key was set up at least twice during the formatting process");
                App.Core.LicenseStore.KeyChanged = false;
            }

            foreach (App.Core.LogEntry entry in recorder.Messages) {
                // A level of positive infinity marks an error. If several entries have it, the
                // last one wins and also replaces any message passed to the constructor. All other
                // entries become "message data" warnings.
                if (Double.IsPositiveInfinity(entry.Level)) {
                    errorMessage = entry.Message;
                } else {
                    list.Add(entry.Message + " " + entry.Data);
                }
            }

            warnings = new String[list.Count];
            list.CopyTo(0, warnings, 0, list.Count);
        }
    }

}
