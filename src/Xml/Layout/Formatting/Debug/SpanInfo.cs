using Xml.Layout.Spans;

namespace Xml.Layout.Formatting.Debug
{
    /// <summary>
    /// Record of one span with its box and baseline, kept for debugging.
    /// </summary>
    internal struct SpanInfo
    {
        public TextSpan Span;
        public FormattingContext Box;
        public double Baseline;
    }
}
