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
        Auto = 0,
        Xml = 1,
        Html = 2,
        Text = 3,
        Xhtml = 4,
        Fo = 5,
        Svg = 6,
        Default = 7,
    }
}
