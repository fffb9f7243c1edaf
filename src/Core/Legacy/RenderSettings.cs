/*
 * Holds legacy render options around a ConversionOptions instance, which is built from nothing, a
 * source, a path, a stream or another settings object. Logger and ImageOptions are created on
 * first read. CreateLog builds and caches one Recorder wired to the logger's callbacks, and
 * ColorMap mirrors its value into Config.WordOptions.Source. LicenseKey is static and writes
 * through to the shared LicenseStore.
 */
using System;
namespace Core.Legacy{
    [Obsolete("Usage of the Dalronia.Publisher namespace classes is recomended.")]
    internal class RenderSettings{
        internal ConversionOptions Config;
        private DocumentEvents logger;
        private App.Core.Recorder log;
        private LicenseInfo imageOptions;
        private ColorSpace colorMap;

        public RenderSettings(){
            Config = new ConversionOptions();
        }

        public RenderSettings(App.Core.XmlSource source){
            Config = new ConversionOptions(source);
        }

        public RenderSettings(string path){
            Config = new ConversionOptions(path);
        }

        public RenderSettings(System.IO.Stream stream){
            Config = new ConversionOptions(stream);
        }

        /// <summary>
        /// other must not be null, because its Config is read; this object gets a new
        /// ConversionOptions built from that Config.
        /// </summary>
        public RenderSettings(RenderSettings other){
            Config = new ConversionOptions(other.Config);
        }
        [System.ComponentModel.Browsable(false)]
        public DocumentEvents Logger {
            // Lazily falls back to a TextWriterLogger on the console; assigning null makes the
            // next read create a new one.
            get{
                if (logger == null){
                    logger = new TextWriterLogger();
                }

                return logger;
            }
            set{
                logger = value;
            }
        }
        [System.ComponentModel.Browsable(false)]
        public App.Core.Recorder CreateLog() {
            // The recorder is built once and cached, so later Logger changes do not rewire it. Its
            // handlers route page start, page finish, progress and added reports to the logger
            // read at that moment.
            if (log == null) {
                DocumentEvents events = Logger;
                log = new App.Core.Recorder();
                if (events != null) {
                    log.NodeStarted += new App.Core.Recorder.NodeStartedHandler(events.PageStarted);
                    log.NodeClosed += new App.Core.Recorder.NodeClosedHandler(events.PageFinished);
                    log.Progress += new App.Core.Recorder.ProgressHandler(events.Progress);
                    log.Messages.ReportAdded += new App.Core.Recorder.ReportLog.ReportAddedHandler(events.ReportWarning);
                }
            }

            return log;
        }
        [System.ComponentModel.Browsable(false)]
        public LicenseInfo ImageOptions {
            get{
                if (imageOptions == null){
                    imageOptions = new LicenseInfo();
                }

                return imageOptions;
            }
            set{
                imageOptions = value;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public static string LicenseKey{
            get{
                return App.Core.LicenseStore.Key;
            }

            set{
                // Setting the same key again skips the store update and the reload. Replacing a
                // non-null key with a different one sets KeyChanged, which the Recorder-based
                // RenderResult constructors report. VerifyLicense runs on every set, whether or
                // not the key changed.
                if (App.Core.LicenseStore.Key != value) {
                    if (App.Core.LicenseStore.Key != null) {
                        App.Core.LicenseStore.KeyChanged = true;
                    }
                    App.Core.LicenseStore.Key = value;
                    Conversion.Converter.LoadLicense(value);
                }
                Converter.VerifyLicense();
            }
        }
        [System.ComponentModel.Browsable(false)]
        public ColorSpace ColorMap{
            get{
                return colorMap;
            }
            set{
                // A non-null map is wrapped in a SettingsAdapter; null clears the source.
                colorMap = value;
                if (colorMap != null){
                    Config.WordOptions.Source = new SettingsAdapter(value);
                    return;
                }
                Config.WordOptions.Source = null;
            }
        }
    }
}
