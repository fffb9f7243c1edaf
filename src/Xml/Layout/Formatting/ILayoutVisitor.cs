/*
 * Visitors form a chain through Next. Each visitor receives Enter and Leave with a FlowNode and an
 * origin, and Complete with the document.
 */
using App.Core;
using App.Drawing.Document.Loaders;
using Core.Xml;
using Xml.Layout.Blocks;

namespace Xml.Layout.Formatting
{
    internal interface ILayoutVisitor
    {
        ILayoutVisitor Next { get; set; }

        PageBase Area { get; }

        void Enter(FlowNode node, DoublePoint origin);

        void Leave(FlowNode node, DoublePoint origin);

        void Complete(IXmlDocument document);
    }
}
