/*
 * Declares shared value types and contracts: a uint flag set of document permission rights with
 * XML names, style keyword and alignment enums, and small interfaces for settings lookup, log
 * entries, item groups and a resource cache reached by index or by key. None of these types holds
 * state or calls another; other code passes them around.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace App.Core
{
    [Serializable]
    [Flags]
    internal enum PermissionFlags : uint
    {
        /// <summary>
        /// Reserved1 carries only bits that no named right uses: adding every right (4 + 8 + 16 +
        /// 32 + 256 + 512 + 1024 + 2048 = 3900) to 4294963392 gives 4294967292, the AllowAll value,
        /// so AllowAll is Reserved1 with every right set.
        /// </summary>
        [XmlEnum(Name = "Reserved1")]
        Reserved1 = 4294963392u,
        [XmlEnum(Name = "Print")]
        Print = 4u,
        [XmlEnum(Name = "Modify")]
        Modify = 8u,
        [XmlEnum(Name = "CopyPaste")]
        CopyPaste = 16u,
        [XmlEnum(Name = "InteractiveAndModifyAnnots")]
        InteractiveAndModifyAnnots = 32u,
        [XmlEnum(Name = "Interactive")]
        Interactive = 256u,
        [XmlEnum(Name = "Extract")]
        Extract = 512u,
        [XmlEnum(Name = "Assemble")]
        Assemble = 1024u,
        [XmlEnum(Name = "PrintHQ")]
        PrintHQ = 2048u,
        [XmlEnum(Name = "AllowAll")]
        AllowAll = 4294967292u,
        /// <summary>
        /// Default sets only the Reserved1 bits and none of the named rights.
        /// </summary>
        Default = Reserved1,
        /// <summary>
        /// No right withheld: the program's permissions before the Permissions dialog sets any.
        /// </summary>
        Disabled = AllowAll,
        /// <summary>
        /// The aliases below share values with the XML-named members, so ToString or a switch on a
        /// value cannot tell which alias was meant; for example ModifyContents and ChangeDocument
        /// are both 8.
        /// </summary>
        PrintLowQuality = Print,
        ModifyContents = Modify,
        ChangeDocument = Modify,
        CopyContent = CopyPaste,
        EditAnnotations = InteractiveAndModifyAnnots,
        Annotate = InteractiveAndModifyAnnots,
        FillForms = Interactive,
        ExtractForAccessibility = Extract,
        AssemblePages = Assemble,
        PrintHighQuality = PrintHQ,
        /// <summary>
        /// Value 1320, from 8 + 32 + 256 + 1024.
        /// </summary>
        AllExceptPageExtraction = Modify | InteractiveAndModifyAnnots | Interactive | Assemble,
    }

    internal interface ConverterHost
    {
        string GetSetting(string name);

        int GetSettingCount();

        bool IsAvailable();
    }

    internal interface LogEntry
    {
        string Message { get; }

        object Data { get; }

        string HelpLink { get; }

        double Level { get; }

        string Source { get; }
    }

    internal enum RenderingIntent : int
    {
        Default = 0,
        Perceptual = 1,
        RelativeColorimetric = 2,
        Saturation = 3,
        AbsoluteColorimetric = 4,
    }

    internal enum Axis : int
    {
        Default = 0,
        Auto = 1,
        Always = 2,
        Avoid = 3,
        Baseline = 4,
        Before = 5,
        After = 6,
        Bold = 7,
        Bolder = 8,
        Both = 9,
        Bottom = 10,
        Capitalize = 11,
        Center = 12,
        Collapse = 13,
        Column = 14,
        Condensed = 15,
        Dashed = 16,
        Dotted = 17,
        Double = 18,
        End = 19,
        Even = 20,
        EvenPage = 21,
        Expanded = 22,
        Fixed = 23,
        Groove = 24,
        Hidden = 25,
        Inset = 26,
        Italic = 27,
        Justify = 28,
        Left = 29,
        Lighter = 30,
        Lowercase = 31,
        Middle = 32,
        NoRepeat = 33,
        Normal = 34,
        Oblique = 35,
        Odd = 36,
        OddPage = 37,
        Outset = 38,
        Page = 39,
        Repeat = 40,
        Inherited = 41,
        RepeatX = 42,
        RepeatY = 43,
        Ridge = 44,
        Right = 45,
        Scroll = 46,
        Separate = 47,
        SmallCaps = 48,
        Solid = 49,
        Start = 50,
        Top = 51,
        Underline = 52,
        Uppercase = 53,
        Visible = 54,
        /// <summary>
        /// Unknown is 0 like Default, so an unset Axis reads as either name.
        /// </summary>
        Unknown = Default,
    }

    internal delegate void PageRenderHandler(object sender, object renderer);

    internal interface IItemGroup : ICollection, IEnumerable
    {
        int Type { get; }

        string Title { get; }
    }

    internal interface IResourceCache
    {
        object Get(int index);

        object Get(object key);

        void Release(int index);

        void Release(object key);
    }

    /// <summary>
    /// No member is 0, so default(Alignment2) is not a named value.
    /// </summary>
    internal enum Alignment2 : byte
    {
        Start = 1,
        Center = 2,
        End = 3,
        Justify = 4,
    }

    internal enum PageSide : byte
    {
        Left = 0,
        Right = 1,
        End = 2,
        Start = 3,
        /// <summary>
        /// Outside shares 1 with Right, so the enum cannot tell them apart.
        /// </summary>
        Outside = 1,
    }
}
