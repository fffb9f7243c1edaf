using System;
using System.Collections;
using App.Core;
using Xml.Layout.Spans;

namespace Xml.Layout.Blocks
{
    internal interface ITextNode : ISplittable, FlowNode
    {
        CharacterRun Characters { get; }

        void SetLayoutSize(TextSpan span, double x, double y);

        void MeasureBounds(Alignment alignment, ref double x, ref double y, ref double ascent, ref double descent, ref double lineHeight, double available, double baseline, int level);

        void ApplyBaseline(TextSpan span, ref double x, ref double y, int start, int level, double baseline);

        void Arrange(LineBox line);

        ArrayList GetCharacterBoxes(bool visualOrder);

        void Draw(SpanCanvas canvas, double x, double y, double width);
    }
}
