/*
 * Declares what a run of text offers line layout: its character buffer, measuring its bounds,
 * applying a baseline, arranging itself along a line's breaks, listing its character boxes and
 * drawing itself on a canvas.
 */
using System;
using System.Collections;
using App.Core;
using App.Drawing.Document;
using Reader.Unicode;
using Xml.Layout.Spans;

namespace Xml.Layout.Blocks
{
    internal interface ITextNode : ISplittable, FlowNode
    {
        CharacterBuffer Characters { get; }

        void SetLayoutSize(BaselineTable span, double x, double y);

        /// <summary>
        /// x, y, ascent, descent and lineHeight are passed by reference, so the call can update the
        /// caller's values.
        /// </summary>
        void MeasureBounds(Alignment alignment, ref double x, ref double y, ref double ascent, ref double descent, ref double lineHeight, double available, double baseline, int level);

        void ApplyBaseline(BaselineTable span, ref double x, ref double y, int start, int level, double baseline);

        void Arrange(BreakList line);

        ArrayList GetCharacterBoxes(bool visualOrder);

        void Draw(DrawingContext canvas, double x, double y, double width);
    }
}
