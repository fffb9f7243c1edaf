/*
 * Field-only structs and small choice enums for block, window and image headers. The structs have
 * no behaviour and copy by value.
 */
namespace App.Compression
{
    internal struct BlockHeader
    {
        public int Size;
        public bool IsFinal;
        public bool IsCompressed;
        public int Width;
        public int Height;
    }

    internal struct Window2
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
        public int Depth;
    }

    /// <summary>
    /// TrueColor follows Grayscale as 2. PaletteAlpha through CmykAlpha count up from Palette's 10,
    /// giving 11 to 15.
    /// </summary>
    internal enum PngColorType
    {
        Grayscale = 1,
        TrueColor,
        Palette = 10,
        PaletteAlpha,
        GrayscaleAlpha,
        TrueColorAlpha,
        Cmyk,
        CmykAlpha
    }

    internal struct ImageHeader
    {
        public PngColorType ColorType;
        public int Columns;
        public int Colors;
        public int BitDepth;
    }

    internal enum FilterKind
    {
        None = 0,
        Sub = 1,
        Up = 2,
        Average = 3
    }

    internal enum Strategy
    {
        Default = 0,
        Filtered = 1,
        HuffmanOnly = 2
    }
}
