/*
 * Being a struct, assignment copies its three fields: the span's BaselineTable, its box and a
 * baseline value.
 */
using Xml.Layout.Spans;
using Xml.Layout.Blocks;

namespace Xml.Layout.Formatting.Debug
{
    internal struct SpanInfo
    {
        public BaselineTable Span;
        public FormattingContext Box;
        public double Baseline;
    }
}
