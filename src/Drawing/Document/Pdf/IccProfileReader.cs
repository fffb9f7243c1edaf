using System;
using System.IO;

namespace Drawing.Document.Pdf {
  /// <summary>
  /// Reads the header of an ICC profile. ColorSpace is the data colour space signature in lower
  /// case without padding, such as "rgb", "cmyk" or "gray".
  /// </summary>
  internal class IccProfileReader {

    string colorSpace;

    public IccProfileReader(Stream stream) {
      byte[] header = new byte[128];
      int read = 0, count;
      while (read < header.Length && (count = stream.Read(header, read, header.Length - read)) > 0) {
        read += count;
      }
      if (read < header.Length || header[36] != (byte)'a' || header[37] != (byte)'c' || header[38] != (byte)'s' || header[39] != (byte)'p') {
        throw new ArgumentException("Not an ICC profile.");
      }
      colorSpace = System.Text.Encoding.ASCII.GetString(header, 16, 4).Trim().ToLower();
    }

    public string ColorSpace {
      get { return colorSpace; }
    }
  }
}
