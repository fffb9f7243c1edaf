/*
 * Event delegates over SharpZipLib's scan argument types, and interfaces for matching names and
 * converting them between internal and external forms. The two failure handlers share a signature
 * but are distinct delegate types, so neither can be assigned to the other.
 */
using ICSharpCode.SharpZipLib.Core;

namespace App.Notifications
{
    internal delegate void ItemEventHandler(object sender, ScanEventArgs e);
    internal delegate void ProgressEventHandler(object sender, ProgressEventArgs e);
    internal delegate void FolderFailureHandler(object sender, ScanFailureEventArgs e);
    internal delegate void FileFailureHandler(object sender, ScanFailureEventArgs e);

    internal interface IMatcher
    {
        bool IsMatch(string name);
    }

    internal interface INameConverter
    {
        string ToInternal(string name);
        string ToExternal(string name);
    }
}
