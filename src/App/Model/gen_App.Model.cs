/*
 * Kinds, error codes, field-only structs and callback and filter delegates for a document model.
 * The structs copy by value, but the ones holding an ArrayList or a Stream copy only the
 * reference, so a copy shares that list or stream with its original.
 */
using System;
using System.Collections;
using System.IO;

namespace App.Model
{
    internal enum ItemKind
    {
        Paragraph,
        Image,
        Table,
        List,
        Hyperlink,
        Field,
        Group,
        PageBreak,
        Frame,
        Barcode
    }

    /// <summary>
    /// Clone returns the interface type, so callers get an IPrototype back rather than the concrete
    /// type.
    /// </summary>
    internal interface IPrototype
    {
        ValueType Type { get; }
        IPrototype Clone();
        bool IsReadOnly { get; }
    }

    /// <summary>
    /// Inside App.Model the name ValueType resolves to this enum before System.ValueType from the
    /// using directive, so IPrototype.Type has this type.
    /// </summary>
    internal enum ValueType
    {
        Unknown,
        Boolean,
        Integer,
        Decimal,
        Text,
        Date,
        Binary,
        Array,
        Object,
        Reference,
        Custom
    }

    internal struct Placement
    {
        public int Offset;
        public string Name;
        public int X;
        public int Y;
        public VerticalAnchor Anchor;

        /// <summary>
        /// Nested in Placement, so code outside the struct names it Placement.VerticalAnchor.
        /// </summary>
        public enum VerticalAnchor
        {
            Top,
            Middle,
            Bottom
        }
    }

    internal delegate void Callback();

    /// <summary>
    /// Declaration order is not numeric order: the Syntax codes 290 to 293 are listed before the
    /// Parse codes 257 to 267 and the Binding codes 273 to 277. Later groups start at 513, 769,
    /// 1025 and 1281.
    /// </summary>
    internal enum ErrorCode
    {
        SyntaxUnexpectedToken = 290,
        SyntaxMissingOperand = 291,
        SyntaxMissingBracket = 292,
        SyntaxUnterminatedString = 293,
        ParseUnknownElement = 257,
        ParseUnknownAttribute = 258,
        ParseInvalidValue = 259,
        ParseMissingValue = 260,
        ParseDuplicateName = 261,
        ParseInvalidReference = 262,
        ParseInvalidFormat = 263,
        ParseOutOfRange = 264,
        ParseUnsupported = 265,
        ParseEmptyContent = 266,
        ParseNestingTooDeep = 267,
        BindingNotFound = 273,
        BindingTypeMismatch = 274,
        BindingNullValue = 275,
        BindingInvalidPath = 276,
        BindingCircular = 277,
        LayoutOverflow = 513,
        LayoutInvalidSize = 514,
        RenderFailed = 769,
        ResourceNotFound = 1025,
        ResourceInvalid = 1026,
        ResourceAccessDenied = 1027,
        OutputFailed = 1281,
        OutputInvalid = 1282,
        OutputCancelled = 1283
    }

    internal struct ScanState
    {
        public ArrayList Pending;
        public ArrayList Completed;
        public ArrayList Failed;
        public int Count;
        public int Index;
        public int Limit;
        public int Total;
    }

    internal struct Range
    {
        public int Start;
        public int End;
    }

    internal delegate bool ErrorFilter(Exception exception);

    internal enum Phase
    {
        Idle,
        Initializing,
        Loading,
        Parsing,
        Binding,
        Layout,
        Rendering,
        Finished
    }

    internal struct StreamSlot
    {
        public int X;
        public int Y;
        public Stream Stream;
    }

    /// <summary>
    /// Values run from Lowest at 0 to Critical at 7, so a larger integer ranks higher.
    /// </summary>
    internal enum Priority
    {
        Lowest,
        Low,
        BelowNormal,
        Normal,
        AboveNormal,
        High,
        Highest,
        Critical
    }

    /// <summary>
    /// Major and Minor are bytes, so each holds 0 to 255.
    /// </summary>
    internal struct Segment
    {
        public byte Major;
        public byte Minor;
        public ArrayList Items;
    }

    internal delegate bool NodeFilter(DocumentNode node);
}
