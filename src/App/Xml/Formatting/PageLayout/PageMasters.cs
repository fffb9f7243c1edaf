/*
 * Each page-sequence child creates a cursor. MoveNext advances the cursor given whether the page
 * is first, last, blank or odd, and Current then returns that page's PageLayout2.
 */
using Reader.Xml.Parsing;
using Reader.Xml.Parsing.Elements;
using Xml.Layout.Spans;

namespace App.Xml.Formatting.PageLayout
{
    internal interface IPageSequenceChild
    {
        IPageMasterCursor CreateEnumerator();
    }

    internal interface IPageMasterCursor
    {
        IPageMasterCursor Clone();

        bool MoveNext(bool isFirst, bool isLast, bool isBlank, bool isOdd);

        PageLayout2 Current(int pageNumber, FormattingContext context, FoSettings settings, FoElement element);
    }
}
