/*
 * The same three names and values as App.Archive.Modes.Mode, declared again in another namespace.
 */
namespace App.Compression.Modes
{
    internal enum Mode
    {
        Default = 0,
        Fastest = 1,
        Smallest = 2
    }
}
