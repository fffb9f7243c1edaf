/*
 * Exposes conversion as a COM+ serviced component with event tracking enabled. Each method
 * forwards directly to a static factory or to Converter and returns that result unchanged. The
 * component keeps no state of its own, so the caller passes the settings, writer and transformer
 * it created back into Append or AppendPaged.
 */
using System;
using System.Runtime.InteropServices;
using System.EnterpriseServices;
using Conversion;

namespace Core.Events.Automation
{
    [GuidAttribute("0F1096A6-7CA4-4654-99F9-815DEA7EAAA5")]
    [EventTrackingEnabledAttribute(true)]
    [ClassInterface(ClassInterfaceType.None)]
    internal class FormatterService : ServicedComponent, IFormatterService
    {
        public FormatterService()
            : base()
        {

        }

        #region IFormatterService Members

        public DocumentSettings CreateOptions(string path)
        {
            return DocumentSettings.Create(path);
        }

        public DocumentWriter CreateWriter(string fileName, DestinationFormat format, DocumentSettings settings)
        {
            return DocumentWriter.Create(fileName, format, settings);
        }

        /// <summary>
        /// The page range, continuity flag and weight reach Converter.AppendPages unchanged, and no
        /// range checking happens here.
        /// </summary>
        public ConversionResult AppendPaged(Transformer source, DocumentWriter writer, int startPage, int endPage, bool continuous, double weight)
        {
            return Converter.AppendPages(source, writer, startPage, endPage, continuous, weight);
        }

        public ConversionResult Append(Transformer source, DocumentWriter writer)
        {
            return Converter.Append(source, writer);
        }

        #region License
        /// <summary>
        /// Returns Converter.GetLicenseStatus, not the key given to SetLicenseKey.
        /// </summary>
        public string GetLicenseKey()
        {
            return Converter.GetLicenseStatus();
        }

        public void SetLicenseKey(string key)
        {
            Converter.LoadLicense(key);
        }
        #endregion

        public Transformer CreateTransformer(string path, OutputMethod method)
        {
            return Transformer.Create(path, method);
        }

        #endregion
    }

}
