/*
 * Marked obsolete: a settings-lookup interface, a signed int permission flag set, and an
 * event-callback interface for warnings, progress, and the start and finish of each page.
 */
using System;

namespace Core.Legacy
{
    [Obsolete("Usage of the Dalronia.Publisher namespace classes is recomended.")]
    internal interface ColorSpace
    {
        string GetSetting(string name);

        int GetSettingCount();

        bool IsAvailable();
    }

    [Obsolete("Usage of the Dalronia.Publisher namespace classes is recomended.")]
    [Flags]
    internal enum PermissionSet : int
    {
        /// <summary>
        /// Signed views of the uint values in App.Core.PermissionFlags: -3904 is 4294963392 −
        /// 4294967296, and AllowAll's -4 is 4294967292 − 4294967296; the named rights keep the same
        /// bits.
        /// </summary>
        Reserved1 = -3904,
        Print = 4,
        Modify = 8,
        CopyPaste = 16,
        InteractiveAndModifyAnnots = 32,
        Interactive = 256,
        Extract = 512,
        Assemble = 1024,
        PrintHQ = 2048,
        AllowAll = -4,
    }

    [Obsolete("Usage of the Dalronia.Publisher namespace classes is recomended.")]
    internal interface DocumentEvents
    {
        void ReportWarning(string message, string code, string source, double level);

        void Progress(double done, double total);

        void PageStarted(string page, double number);

        void PageFinished(string page, string file);
    }
}
