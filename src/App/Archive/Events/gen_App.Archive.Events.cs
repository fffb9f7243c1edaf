// The archive and entry are SharpZipLib's tar archive and tar entry
using ArchiveScanner = ICSharpCode.SharpZipLib.Tar.TarArchive;
using ArchiveEntry = ICSharpCode.SharpZipLib.Tar.TarEntry;

namespace App.Archive.Events
{
    /// <summary>
    /// The handler receives the scanner and entry directly, not through an EventArgs object.
    /// </summary>
    internal delegate void EntryEventHandler(ArchiveScanner source, ArchiveEntry entry, string message);
}
