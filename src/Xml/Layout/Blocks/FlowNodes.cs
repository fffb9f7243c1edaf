/*
 * Declares the contracts of the layout tree. A FlowNode has a parent, traits and boxes; it takes a
 * BlockObject position, formats and flows content in a ContentContext, and hands itself to an
 * ILayoutVisitor through Process. ISplittable adds what a node needs to be broken across lines,
 * and IBlockContainer splits a block over a collection of lines. BlockObject walks content with
 * Next, and BreakFlags marks break sides.
 */
using System;
using System.Collections;
using App.Core;
using App.Drawing.Charting;
using Reader.Unicode;
using Core.Xml;
using Reader.Xml.Parsing;
using Reader.Xml.Parsing.Elements;
using Xml.Layout.Formatting;
using Xml.Layout.Spans;

namespace Xml.Layout.Blocks
{
    internal interface FlowNode
    {
        FlowNode Parent { get; set; }

        INodeTraits Traits { get; }

        QualifiedName Name { get; }

        BidiDirection Direction { get; }

        bool IsAnonymous { get; }

        bool IsFinal { get; }

        bool IsComplete { get; }

        bool AtLineStart { get; }

        bool AtLineEnd { get; }

        RegionSet Edges { get; }

        FormattingContext StartBox { get; }

        FormattingContext Box { get; }

        LayoutBox LayoutBox { get; }

        FoElement SourceElement { get; }

        FormattingContext ContentBox { get; }

        BlockLayout LayoutContext { get; }

        BlockObject GetPosition(ContentContext context, BlockObject start);

        FormatResult Format(ContentContext context, BlockObject position);

        bool Flow(ContentContext context, bool force);

        bool Width(ContentContext context, BlockObject position, bool shrink);

        /// <summary>
        /// Process passes the node to a visitor with an origin point, the same DoublePoint type
        /// that ILayoutVisitor.Enter and Leave receive.
        /// </summary>
        void Process(ILayoutVisitor visitor, DoublePoint origin);

        void ProcessAttributes(BackgroundPainter painter, DoublePoint origin);

        void Clear2(ClearancePainter painter, DoublePoint origin);

        ICollection Children { get; }

        double FontSize { get; }

        IFontFace Style { get; }

        int Depth { get; }

        NodeOwner Owner { get; }

        FormattingContext ToParentBox(FormattingContext box);

        FormattingContext ToLocalBox(FormattingContext box);
    }

    internal interface ISplittable : FlowNode
    {
        /// <summary>
        /// position and value are ref parameters, so the call updates the caller's BreakInfo and
        /// number in place.
        /// </summary>
        void UpdatePosition(LineState line, ref BreakInfo position, bool isStart, ref double value, bool atEnd, ContentContext context);

        void SetEdge(LineState line, bool atEnd);

        ISplittable Split(FlowNode first, FlowNode second, int index);

        void AddLength(LengthList length);

        double AdjustLength(double amount, LengthList length, int level);

        bool IsBlank(bool strict, ExtentRange range, bool atEnd);

        bool IsFlagged { get; set; }

        double Offset { get; set; }

        double Clear { get; set; }
    }

    internal interface BlockObject
    {
        bool IsValid();

        void Reset();

        /// <summary>
        /// Next takes the ContentContext and returns the following BlockObject; IsValid and
        /// IsComplete let a caller test where it stands.
        /// </summary>
        BlockObject Next(ContentContext context);

        FlowNode CreateText(FlowNode parent, ContentContext context);

        BlockObject Clone(BlockObject parent);

        bool HasPrevious();

        void SkipToEnd();

        bool IsComplete { get; }

        FoElement Element { get; }

        void SetElement(FoElement element);
    }

    internal interface INodeTraits
    {
        bool IsInline { get; }

        bool IsBlock { get; }

        bool KeepTogether { get; }

        bool KeepWithNext { get; }

        bool KeepWithPrevious { get; }
    }

    /// <summary>
    /// Bits combine, so Before | After is 3 and all three together is 7; the underlying type is
    /// byte.
    /// </summary>
    [Flags]
    internal enum BreakFlags : byte
    {
        None = 0,
        Before = 1,
        After = 2,
        Inside = 4,
    }

    internal interface IBlockContainer : ISplittable, FlowNode
    {
        /// <summary>
        /// This Split takes the lines to divide, a count, the new parent, a keepFirst flag and an
        /// index, unlike ISplittable.Split, which takes two nodes and an index.
        /// </summary>
        IBlockContainer Split(ICollection lines, int count, FlowNode parent, bool keepFirst, int index);
    }

    internal delegate void OffsetChangedHandler(double offset, bool atEnd);
}
