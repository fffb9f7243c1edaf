/*
 * Exposes conversion to COM as a dual interface under a fixed GUID, which COM clients bind to, so
 * the GUID must not change. Callers build settings with CreateOptions, a writer with CreateWriter
 * and a Transformer with CreateTransformer, then pass the transformer and the writer to Append or
 * AppendPaged.
 */
using System.Runtime.InteropServices;
using Conversion;

namespace Core.Events.Automation
{
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("10F2FB0B-9B8F-4e4b-8428-66A0FB057D5A")]
    internal interface IFormatterService
    {
        DocumentSettings CreateOptions(string options);

        DocumentWriter CreateWriter(string path, DestinationFormat format, DocumentSettings settings);

        ConversionResult AppendPaged(Transformer source, DocumentWriter writer, int firstPage, int lastPage, bool continuous, double level);

        ConversionResult Append(Transformer source, DocumentWriter writer);

        string GetLicenseKey();

        void SetLicenseKey(string key);

        Transformer CreateTransformer(string stylesheet, OutputMethod method);
    }
}
