/*
 * Declares a callback type for entry events raised by a tar archive.
 */
using ICSharpCode.SharpZipLib.Tar;

namespace App.Archive.Events
{
    internal delegate void EntryEventHandler(TarArchive source, TarEntry entry, string message);
}
