using System;

namespace Drawing.Document.Pdf {
  /// <summary>
  /// The names the configuration file gives the PDF conformance levels, the same as the property
  /// grid shows.
  /// </summary>
  internal sealed class ConformanceLevelConverter {

    static readonly string[] names = { "(default)", "PDF/X-1a:2003", "PDF/X-3:2003", "PDF/A-1a", "PDF/A-1b" };

    public static PageLayout2 Parse(string text) {
      int index = Array.IndexOf(names, text);
      if (index < 0) {
        throw new ArgumentException("Unknown PDF conformance level: " + text);
      }
      return (PageLayout2)index;
    }

    public static string ToString(PageLayout2 level) {
      return names[(int)level];
    }
  }
}
