/*
 * Enums for read and write modes, logging, direction, paging, orientation, visibility, alignment,
 * fill, byte order, content and encoding, plus a handler that takes a PdfStream and returns a
 * bool. Members without explicit values count up from the previous one.
 */
namespace App.Markers
{
    internal enum ReadMode
    {
        Unknown,
        Sequential,
        RandomAccess
    }

    internal enum WriteMode
    {
        Unknown,
        Append,
        Overwrite
    }

    /// <summary>
    /// Because Unknown is -1, None becomes 0 and Error 5, and integer comparisons place Unknown
    /// below None.
    /// </summary>
    internal enum LogLevel
    {
        Unknown = -1,
        None,
        Trace,
        Debug,
        Info,
        Warning,
        Error
    }

    /// <summary>
    /// Forward is 1, so Backward is 2 and the default 0 has no name.
    /// </summary>
    internal enum Direction
    {
        Forward = 1,
        Backward
    }

    internal enum PageLayout
    {
        SinglePage,
        Continuous,
        TwoColumns
    }

    internal enum Orientation
    {
        Portrait,
        Landscape,
        ReversePortrait,
        ReverseLandscape
    }

    /// <summary>
    /// Auto is 1, so Collapsed is 4. Unset is -1 and 0 has no name, which means a field left at its
    /// default matches no member.
    /// </summary>
    internal enum Visibility
    {
        Auto = 1,
        Visible,
        Hidden,
        Collapsed,
        Unset = -1
    }

    internal enum ViewKind
    {
        Document,
        Application,
        Desktop,
        Custom
    }

    internal enum Alignment2
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        Center,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    }

    internal enum FillMode
    {
        None,
        Solid,
        Pattern
    }

    internal enum ByteOrder
    {
        LittleEndian,
        BigEndian
    }

    /// <summary>
    /// Text starts at 1, giving Forms 2 and Graphics 3.
    /// </summary>
    internal enum ContentKind
    {
        Text = 1,
        Forms,
        Graphics
    }

    internal enum EncodingKind
    {
        None,
        Flate,
        Lzw,
        RunLength
    }

    internal interface IRequestHandler
    {
        bool Handle(PdfStream stream);
    }

    internal enum ProcessStage
    {
        Process,
        Validate,
        Complete
    }
}
