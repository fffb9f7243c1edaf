namespace Conversion
{
    internal enum DestinationFormat : int
    {
        Pdf2 = 0,
        Rtf = 1,
        Html2 = 2,
        Tiff2 = 3,
        ImagePages = 4,
        Alt = 5,
    }

    internal delegate void PageStartedHandler(string page, double number);

    internal delegate void PageFinishedHandler(string page, string file);

    internal delegate void WarningHandler(string message, string code, string source, double level);

    internal delegate void ProgressHandler(double done, double total);

    internal enum OutputMethod : int
    {
        // 0 to 6 are the source kinds Converter.GetAppendMode reads (4 to 6 the Word formats);
        // the others are loaded by the loader that recognises them
        Xslt = 0,
        Fo = 1,
        Svg = 2,
        Xhtml = 3,
        Auto = 7,
        Xml = 8,
        Html = 9,
        Text = 10,
        Binary = 11,
        Default = 12,
    }
}
