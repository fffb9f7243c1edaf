/*
 * A cursor with a settable position and line; Advance moves it over a node, and GetLocation writes
 * x and y through ref parameters.
 */
using Xml.Layout.Blocks;

namespace Xml.Layout.Nodes.Cursors2
{
    internal interface ICursor
    {
        int Position { get; set; }

        int Line { get; set; }

        int Type { get; }

        ICursor Clone();

        void Advance(FlowNode node, double offset);

        void GetLocation(FlowNode node, ref double x, ref double y);
    }
}
