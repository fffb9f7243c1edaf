/*
 * Defines the PDF object model as interfaces, plus the enums and delegates that describe PDF
 * features. PdfItem is the base that every item kind extends; dictionary, array, string, name,
 * boolean, number, integer, real and stream also extend PdfObject, while PdfReference extends only
 * PdfItem and reaches its target through Resolve. Containers index by PdfName or string and by
 * position, and their two-argument indexers take a resolve flag. ISecurityHandler encrypts and
 * decrypts strings and streams per object number and generation, SecurityHandlerFactory builds one
 * from an encryption dictionary and an IPasswordProvider, and IObjectTable returns PdfReference
 * values for added or registered objects.
 */
using System;
using System.Collections;
using System.IO;

namespace App.Markers
{
    /// <summary>
    /// The one-argument indexers read and write, but the overloads with a resolve flag are
    /// get-only, so writes must go through the plain forms. Keys can be given as a PdfName or as a
    /// plain string.
    /// </summary>
    internal interface PdfDictionary : PdfObject, PdfItem, ICloneable, ICollection, IEnumerable
    {
        PdfItem this[PdfName key] { get; set; }

        PdfItem this[string key] { get; set; }

        PdfItem this[PdfName key, bool resolve] { get; }

        PdfItem this[string key, bool resolve] { get; }

        PdfItem Remove(PdfName key);

        PdfItem Remove(string key);

        void Clear();

        bool ContainsKey(PdfName key);

        bool ContainsKey(string key);

        bool ContainsValue(PdfItem value);

        /// <summary>
        /// Keys and Values are non-generic ICollection, so items come back as object and need a
        /// cast.
        /// </summary>
        ICollection Keys { get; }

        ICollection Values { get; }
    }

    internal enum ActionType : int
    {
        GoTo = 0,
        GoToRemote = 1,
        Launch = 2,
        Thread = 3,
        Uri = 4,
        Sound = 5,
        Movie = 6,
        Hide = 7,
        Named = 8,
        SubmitForm = 9,
        ResetForm = 10,
        ImportData = 11,
        JavaScript = 12,
        SetOcgState = 13,
        Rendition = 14,
        Transition = 15,
    }

    internal enum TextDirection : int
    {
        LeftToRight = 0,
        RightToLeft = 1,
    }

    internal enum PlayMode : int
    {
        Play = 0,
        Stop = 1,
    }

    /// <summary>
    /// Exposes the same string item both as text and as raw bytes.
    /// </summary>
    internal interface PdfString : PdfObject, PdfItem, ICloneable
    {
        string Value { get; set; }

        byte[] Bytes { get; set; }
    }

    internal interface PdfName : PdfObject, PdfItem, ICloneable
    {
        string Value { get; set; }
    }

    internal interface PdfBoolean : PdfObject, PdfItem, ICloneable
    {
        bool Value { get; set; }
    }

    /// <summary>
    /// No member stands for references; PdfReference is the one item interface here that does not
    /// extend PdfObject.
    /// </summary>
    internal enum PdfObjectType : int
    {
        Null = 0,
        Boolean = 1,
        Integer = 2,
        Real = 3,
        String = 4,
        Name = 5,
        Array = 6,
        Dictionary = 7,
        Stream = 8,
    }

    internal interface PdfInteger : PdfNumber, PdfObject, PdfItem, ICloneable
    {
        long Value { get; set; }
    }

    /// <summary>
    /// Data comes in raw, decoded and encoded forms, each with a getter and a setter. The encoded
    /// forms take the filter and decode-parameter items explicitly, and every setter has an
    /// overload with a compress flag.
    /// </summary>
    internal interface PdfStream : PdfObject, PdfItem, ICloneable
    {
        PdfDictionary Dictionary { get; }

        Stream GetRawData();

        Stream GetData();

        Stream GetDecodedData();

        Stream GetEncodedData(PdfItem filter, PdfItem decodeParms);

        /// <summary>
        /// IsEncrypted and CryptFilter report how the stream's bytes are protected; CryptFilter is
        /// also the type IStreamStore takes when loading and saving.
        /// </summary>
        bool IsEncrypted { get; }

        bool IsExternal { get; }

        Stream GetDataStream();

        Stream OpenStream();

        Stream OpenData();

        CryptFilter CryptFilter { get; }

        void SetData(Stream stream);

        void SetRawData(Stream stream);

        void SetDecodedData(Stream stream);

        void SetEncodedData(Stream stream, PdfItem filter, PdfItem decodeParms);

        void SetData(Stream stream, bool compress);

        void SetRawData(Stream stream, bool compress);

        void SetDecodedData(Stream stream, bool compress);

        void SetEncodedData(Stream stream, PdfItem filter, PdfItem decodeParms, bool compress);
    }

    internal interface PdfReal : PdfNumber, PdfObject, PdfItem, ICloneable
    {
        double Value { get; set; }
    }

    /// <summary>
    /// Each member is a distinct bit from 1 to 4096, so any combination can be stored; None is the
    /// empty set.
    /// </summary>
    [Flags]
    internal enum SubmitFormFlags : int
    {
        None = 0,
        Exclude = 1,
        IncludeNoValueFields = 2,
        ExportFormat = 4,
        GetMethod = 8,
        SubmitCoordinates = 16,
        Xfdf = 32,
        IncludeAppendSaves = 64,
        IncludeAnnotations = 128,
        SubmitPdf = 256,
        CanonicalFormat = 512,
        ExcludeNonUserAnnotations = 1024,
        ExcludeFKey = 2048,
        EmbedForm = 4096,
    }

    /// <summary>
    /// RemoveAt returns a PdfItem while Remove(PdfItem) returns nothing; as with PdfDictionary, the
    /// resolve indexer is get-only.
    /// </summary>
    internal interface PdfArray : PdfObject, PdfItem, ICloneable, ICollection, IEnumerable
    {
        PdfItem this[int index] { get; set; }

        PdfItem this[int index, bool resolve] { get; }

        void Clear();

        void Add(PdfItem item);

        void Insert(int index, PdfItem item);

        PdfItem RemoveAt(int index);

        void Remove(PdfItem item);
    }

    [Flags]
    internal enum ResetFormFlags : int
    {
        None = 0,
        Exclude = 1,
    }

    /// <summary>
    /// Every item kind extends this interface, so Parent, Owner, Tag and the modified flag are
    /// available on any value held in a dictionary or array.
    /// </summary>
    internal interface PdfItem : ICloneable
    {
        PdfWrapper Wrapper { get; set; }

        long Id { get; }

        PdfObjectType ObjectType { get; }

        bool IsIndirect { get; }

        Document Document { get; }

        bool IsModified { get; set; }

        PdfItem Parent { get; set; }

        PdfReference Reference { get; }

        PdfObject Owner { get; set; }

        object Tag { get; set; }

        PdfObject Value { get; }

        PdfObject DefiningObject { get; }

        PdfObject BaseObject { get; }

        Document documentData { get; }

        long mID { get; }
    }

    internal enum OcgState : int
    {
        On = 0,
        Off = 1,
        Toggle = 2,
    }

    internal enum AnnotationKind : int
    {
        Text = 0,
        Link = 1,
        FreeText = 2,
        Line = 3,
        Highlight = 4,
        Ink = 5,
    }

    internal enum BorderStyle : int
    {
        Solid = 0,
        Dashed = 1,
        Beveled = 2,
        Inset = 3,
        Underline = 4,
    }

    /// <summary>
    /// The same number can be read as a double, an int or a long; PdfInteger and PdfReal add a
    /// typed, writable Value on top.
    /// </summary>
    internal interface PdfNumber : PdfObject, PdfItem, ICloneable
    {
        double DoubleValue { get; }

        int IntValue { get; }

        long LongValue { get; }
    }

    internal enum FitMode : int
    {
        Page = 0,
        Width = 1,
    }

    /// <summary>
    /// Identifies an indirect object by object number and generation, the same pair that the
    /// ISecurityHandler methods take.
    /// </summary>
    internal interface PdfReference : PdfItem, ICloneable
    {
        PdfObject Resolve();

        int ObjectNumber { get; }

        int Generation { get; }
    }

    internal enum LineEnding : int
    {
        Square = 0,
        Circle = 1,
        Diamond = 2,
        OpenArrow = 3,
        ClosedArrow = 4,
        None = 5,
        Butt = 6,
        ReversedOpenArrow = 7,
        ReversedClosedArrow = 8,
    }

    internal enum CaptionPosition : int
    {
        Inline = 0,
        Top = 1,
        None = 2,
    }

    internal enum MarkerStyle : int
    {
        Inline = 0,
        Disc = 1,
        Circle = 2,
        Square = 3,
        Decimal = 4,
        Alpha = 5,
        None = 6,
    }

    internal enum Quadding : int
    {
        Left = 0,
        Center = 1,
        Right = 2,
    }

    internal enum TextMarkup : int
    {
        Highlight = 0,
        Underline = 1,
        StrikeOut = 2,
    }

    internal enum HighlightMode : int
    {
        None = 0,
        Invert = 1,
        Outline = 2,
        Push = 3,
        Toggle = 4,
    }

    internal enum DashStyle : int
    {
        Solid = 0,
        Dashed = 1,
    }

    internal enum PageLayoutMode : int
    {
        SinglePage = 0,
        OneColumn = 1,
        TwoColumnLeft = 2,
        TwoColumnRight = 3,
        TwoPageLeft = 4,
        TwoPageRight = 5,
        Unspecified = 6,
    }

    internal enum ScaleWhen : int
    {
        Always = 0,
        IfBigger = 1,
        IfSmaller = 2,
        Never = 3,
    }

    internal enum ScaleType : int
    {
        Anamorphic = 0,
        Proportional = 1,
    }

    internal enum PageMode : int
    {
        UseNone = 0,
        UseOutlines = 1,
        UseThumbs = 2,
        FullScreen = 3,
    }

    internal enum AppearanceState : int
    {
        Normal = 0,
        Default = 1,
    }

    /// <summary>
    /// Change delegates report the container and what changed: a dictionary passes the key as a
    /// string, an array passes the index, and both pass the item.
    /// </summary>
    internal delegate void ItemChangedHandler(PdfItem sender);

    internal delegate void DictionaryChangedHandler(PdfDictionary sender, string key, PdfItem item);

    internal delegate void ArrayChangedHandler(PdfArray sender, int index, PdfItem item);

    /// <summary>
    /// Permissions is a uint, the same underlying type as App.Core.PermissionFlags.
    /// </summary>
    internal interface ISecurityHandler
    {
        PdfDictionary Dictionary { get; }

        string Filter { get; }

        int Revision { get; }

        uint Permissions { get; }

        /// <summary>
        /// Strings go in as PdfString and come back as byte arrays, while streams map Stream to
        /// Stream; each call takes the object number and generation of the object that holds the
        /// data.
        /// </summary>
        byte[] Encrypt(PdfString data, int objectNumber, int generation);

        byte[] Decrypt(PdfString data, int objectNumber, int generation);

        Stream EncryptStream(Stream data, int objectNumber, int generation);

        Stream DecryptStream(Stream data, int objectNumber, int generation);

        /// <summary>
        /// CreateDictionary takes the target Document and returns a PdfDictionary, the same type
        /// the Dictionary property exposes.
        /// </summary>
        PdfDictionary CreateDictionary(Document document);
    }

    /// <summary>
    /// Add with no argument, and Add or Register with an object, each return a PdfReference; Delete
    /// and the indexer work by integer position.
    /// </summary>
    internal interface IObjectTable : ICollection, IEnumerable
    {
        PdfReference this[int index] { get; }

        PdfReference Add();

        PdfReference Add(PdfObject item);

        PdfReference Register(PdfObject item);

        void Delete(int index);
    }

    /// <summary>
    /// Values do not follow key length: Aes256 is 2 and Aes128 is 3, so compare members by name
    /// rather than by numeric order.
    /// </summary>
    internal enum EncryptionAlgorithm : int
    {
        Rc4Bit40 = 0,
        Rc4Bit128 = 1,
        Aes256 = 2,
        Aes128 = 3,
    }

    internal interface IPasswordProvider
    {
        string GetUserPassword();

        string GetOwnerPassword();
    }

    /// <summary>
    /// The factory receives the encryption dictionary together with an IPasswordProvider, whose
    /// user and owner password getters it can call while building the handler.
    /// </summary>
    internal delegate ISecurityHandler SecurityHandlerFactory(PdfDictionary encryption, IPasswordProvider passwords);

    /// <summary>
    /// Load and Save take the same Document and CryptFilter arguments.
    /// </summary>
    internal interface IStreamStore
    {
        Stream Load(Document document, CryptFilter filter);

        void Save(Document document, CryptFilter filter, Stream stream);
    }

    internal enum LineCap : int
    {
        Butt = 0,
        Round = 1,
        Square = 2,
    }

    internal enum LineJoin : int
    {
        Miter = 0,
        Round = 1,
        Bevel = 2,
    }

    internal enum FieldType : int
    {
        Button = 0,
        Text = 1,
        Choice = 2,
        Signature = 3,
    }

    /// <summary>
    /// Several values are shared: RadiosInUnison and RichText are both 33554432, and Multiple and
    /// MultiSelect are both 2097152. A set bit alone does not say which of these is meant, so read
    /// it together with the field's FieldType.
    /// </summary>
    [Flags]
    internal enum FieldFlags : int
    {
        None = 0,
        ReadOnly = 1,
        Required = 2,
        NoExport = 4,
        NoToggleToOff = 16384,
        Radio = 32768,
        Pushbutton = 65536,
        RadiosInUnison = 33554432,
        Multiline = 4096,
        Password = 8192,
        FileSelect = 1048576,
        DoNotSpellCheck = 4194304,
        DoNotScroll = 8388608,
        Comb = 16777216,
        RichText = 33554432,
        Multiple = 2097152,
        Edit = 262144,
        Sort = 524288,
        MultiSelect = 2097152,
        CommitOnSelChange = 67108864,
    }

    /// <summary>
    /// Both is Filter | Decode (1 | 2 = 3); Metadata is a separate bit.
    /// </summary>
    [Flags]
    internal enum FilterTarget : int
    {
        Filter = 1,
        Decode = 2,
        Both = 3,
        Metadata = 4,
    }

    /// <summary>
    /// All is Header | Body (1 | 2 = 3).
    /// </summary>
    [Flags]
    internal enum StreamPart : int
    {
        Header = 1,
        Body = 2,
        All = 3,
    }

    internal enum PageRange : int
    {
        All = 0,
        Even = 1,
        Odd = 2,
    }

    internal enum FontType : int
    {
        Type1 = 0,
        MMType1 = 1,
        TrueType = 2,
        Type3 = 3,
        Type0 = 4,
        CidFontType0 = 5,
        CidFontType2 = 6,
    }

    internal enum FontEncoding : int
    {
        Standard = 0,
        MacRoman = 1,
        WinAnsi = 2,
        PdfDoc = 3,
        MacExpert = 4,
        Symbol = 5,
    }

    /// <summary>
    /// Neither this enum nor CmapEncoding has a 0 member, so default(PlatformId) and
    /// default(CmapEncoding) are unnamed values.
    /// </summary>
    internal enum PlatformId : int
    {
        Macintosh = 1,
        Windows = 3,
    }

    internal enum CmapEncoding : int
    {
        UnicodeBmp = 1,
        Wansung = 5,
        Johab = 6,
        UnicodeFull = 10,
        Custom16 = 16,
    }

    /// <summary>
    /// ReadWrite is Read | Write, and CreateAlways is Create | Truncate (256 | 512 = 768) plus Read
    /// (1), so test with masks rather than equality.
    /// </summary>
    [Flags]
    internal enum FileAccessMode : int
    {
        Read = 1,
        Write = 2,
        ReadWrite = 3,
        Append = 4,
        Create = 256,
        Truncate = 512,
        CreateAlways = Create | Truncate | Read,
    }

    internal enum PlatformKind : int
    {
        Win32 = 0,
        Unix = 1,
        Mac = 2,
    }

    /// <summary>
    /// Default is 65535, not 0, so an unset ScriptKind is Latin.
    /// </summary>
    internal enum ScriptKind : int
    {
        Latin = 0,
        Greek = 1,
        Cyrillic = 2,
        Arabic = 3,
        Hebrew = 4,
        Thai = 5,
        Cjk = 6,
        Symbol = 7,
        Default = 65535,
    }

    internal enum TabOrder : int
    {
        Row = 0,
        Column = 1,
        Structure = 2,
        None = 3,
    }

    internal enum ReadingDirection : int
    {
        LeftToRight = 0,
        RightToLeft = 1,
        TopToBottom = 2,
    }

    internal enum DocumentState : int
    {
        Closed = 0,
        Open = 1,
        Modified = 2,
        Saved = 3,
    }

    internal enum ViewState : int
    {
        On = 0,
        Off = 1,
    }

    internal enum BaseState : int
    {
        On = 0,
        Off = 1,
        Default = 2,
    }

    internal enum WindowTitle : int
    {
        FileName = 0,
        Title = 1,
        None = 2,
    }

    internal enum Duplex : int
    {
        None = 0,
        Simplex = 1,
        FlipShortEdge = 2,
        FlipLongEdge = 3,
    }

    internal enum PageBox : int
    {
        Media = 0,
        Crop = 1,
        Bleed = 2,
        Trim = 3,
    }

    internal enum NonFullScreenMode : int
    {
        UseNone = 0,
        UseOutlines = 1,
        UseThumbs = 2,
    }

    internal enum UsageEvent : int
    {
        View = 0,
        Print = 1,
        Export = 2,
    }

    internal enum ListMode : int
    {
        AllPages = 0,
        VisiblePages = 1,
    }

    /// <summary>
    /// Italic | Bold gives 3; a zero value, meaning neither, has no name.
    /// </summary>
    [Flags]
    internal enum FontStyleFlags : int
    {
        Italic = 1,
        Bold = 2,
    }

    internal enum TransitionKind : int
    {
        Default = 0,
        Split = 1,
        Blinds = 2,
        Box = 3,
        Wipe = 4,
        Dissolve = 5,
        Glitter = 6,
        R = 7,
        Fly = 8,
        Push = 9,
        Cover = 10,
        Uncover = 11,
        Fade = 12,
    }
}
