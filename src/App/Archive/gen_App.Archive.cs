/*
 * Enumerations, a check-result callback and three stream interfaces for the archive code, with Zip
 * types taken from SharpZipLib. Most members carry explicit values, so renumbering one changes the
 * integer that name converts to. IEntrySource hands out read, write and replacement streams for
 * one entry of a given kind. IStreamProvider opens a stream for a ZipEntry and a name, and
 * IStreamOpener opens one with no arguments.
 */
using System;
using ICSharpCode.SharpZipLib.Zip;

namespace App.Archive
{
    internal enum Level
    {
        Store = 0,
        Deflate = 8,
        DeflateEnhanced = 9,
        BlockSort = 11,
        Encrypted = 99
    }

    /// <summary>
    /// Members combine with bitwise OR. None is 1 rather than 0, so it is a set bit; a value with
    /// nothing set is 0 and has no name. Method is 6, which spans bits 2 and 4, so HasFlag(Method)
    /// needs both.
    /// </summary>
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

    internal enum Marker
    {
        None = 0,
        Extended = 1,
        CipherDes = 26113,
        CipherRc2 = 26114,
        CipherTripleDes168 = 26115,
        CipherTripleDes112 = 26121,
        CipherAes128 = 26126,
        CipherAes192 = 26127,
        CipherAes256 = 26128,
        CipherRc2Alt = 26370,
        CipherRc4 = 26625,
        Unknown = 65535
    }

    internal enum Code
    {
        Dos = 0,
        Amiga = 1,
        Vms = 2,
        Reserved = 3,
        VmCms = 4,
        AtariSt = 5,
        Os2 = 6,
        Macintosh = 7,
        ZSystem = 8,
        Cpm = 9,
        WindowsNtfs = 10,
        Mvs = 11,
        Vse = 12,
        AcornRisc = 13,
        Vfat = 14,
        AlternateMvs = 15,
        BeOs = 16,
        Tandem = 17,
        Os400 = 18,
        OsX = 19,
        Encrypted = 99
    }

    internal enum CheckDepth
    {
        Quick,
        Full
    }

    /// <summary>
    /// Values run from 0 to 5 in declaration order, so inserting a member shifts every later value.
    /// </summary>
    internal enum CheckStage
    {
        Starting,
        Header,
        Data,
        EntryDone,
        Extra,
        Finished
    }

    internal delegate void CheckResultHandler(TestStatus status, string message);

    internal enum EntryKind
    {
        File,
        Directory
    }

    internal interface IEntrySource
    {
        EntryKind Kind { get; }
        System.IO.Stream OpenRead();
        System.IO.Stream OpenWrite();
        System.IO.Stream Replace(System.IO.Stream stream);
        void Dispose();
    }

    internal interface IStreamProvider
    {
        System.IO.Stream OpenEntry(ZipEntry entry, string name);
    }

    internal interface IStreamOpener
    {
        System.IO.Stream Open();
    }
}
