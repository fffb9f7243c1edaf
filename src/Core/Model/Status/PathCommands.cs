/*
 * Names the steps a path is built from, from moves, lines and curves to arcs and the ArcHint
 * members, plus the fill rule; FillRule.None is a third choice beside NonZero and EvenOdd.
 */
namespace Core.Model.Status
{
    internal enum PathCommand : int
    {
        None = 0,
        MoveTo = 1,
        LineTo = 2,
        CurveTo = 3,
        Close = 4,
        End = 5,
        Translate = 6,
        RelativeLineTo = 7,
        RelativeCurveTo = 8,
        NoFill = 9,
        NoStroke = 10,
        ArcEllipse = 11,
        ArcLarge = 12,
        ArcTo = 13,
        ArcRelative = 14,
        WideArc = 15,
        WideArcRelative = 16,
        QuadraticCurveX = 17,
        QuadraticCurveY = 18,
        QuadraticBezier = 19,
        ArcHintA = 20,
        ArcHintB = 21,
        ArcHintC = 22,
        ArcHintD = 23,
        ArcHintE = 24,
        ArcHintF = 25,
        ArcHintG = 26,
        ArcHintH = 27,
        ArcHintI = 28,
    }

    internal enum FillRule : int
    {
        NonZero = 0,
        EvenOdd = 1,
        None = 2,
    }
}
