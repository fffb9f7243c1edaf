/*
 * Level and Features repeat the members and values of the App.Archive enums, but they are distinct
 * types, so converting between them needs a cast.
 */
using System;

namespace App.Compression.Options
{
    internal enum Level
    {
        Store = 0,
        Deflate = 8,
        DeflateEnhanced = 9,
        BlockSort = 11,
        Encrypted = 99
    }

    [Flags]
    internal enum Features
    {
        None = 1,
        Method = 6,
        DataDescriptor = 8,
        Patched = 16,
        StrongEncryption = 32,
        Extended = 64,
        Unicode = 4096,
        HeaderMasked = 8192
    }
}
