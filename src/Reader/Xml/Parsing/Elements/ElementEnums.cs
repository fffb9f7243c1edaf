/*
 * Placement flags can combine, and MiddleOrLast is Middle | Last (2 + 4 = 6); TextAlign has three
 * values.
 */
using System;

namespace Reader.Xml.Parsing.Elements
{
    [Flags]
    internal enum Placement : int
    {
        First = 1,
        Middle = 2,
        Last = 4,
        MiddleOrLast = 6,
    }
}

namespace Xml.Layout.Elements.Alignment
{
    internal enum TextAlign : int
    {
        Left = 0,
        Center = 1,
        Right = 2,
    }
}
