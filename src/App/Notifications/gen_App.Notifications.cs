// The event data are those of SharpZipLib's file system scanner
using ItemEventArgs = ICSharpCode.SharpZipLib.Core.ScanEventArgs;
using ProgressEventArgs = ICSharpCode.SharpZipLib.Core.ProgressEventArgs;
using FailureEventArgs = ICSharpCode.SharpZipLib.Core.ScanFailureEventArgs;

namespace App.Notifications
{
    /// <summary>
    /// These delegate shapes follow the (sender, args) pattern used by .NET events.
    /// </summary>
    internal delegate void ItemEventHandler(object sender, ItemEventArgs e);
    internal delegate void ProgressEventHandler(object sender, ProgressEventArgs e);
    internal delegate void FolderFailureHandler(object sender, FailureEventArgs e);
    internal delegate void FileFailureHandler(object sender, FailureEventArgs e);

    /// <summary>
    /// Implementations decide whether a single name matches.
    /// </summary>
    internal interface IMatcher
    {
        bool IsMatch(string name);
    }

    /// <summary>
    /// ToInternal and ToExternal form a pair of conversions between two name forms.
    /// </summary>
    internal interface INameConverter
    {
        string ToInternal(string name);
        string ToExternal(string name);
    }
}
