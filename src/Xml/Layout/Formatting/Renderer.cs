using System;
using App.Core;
using App.Drawing.Document.Loaders;
using App.Xml.Formatting.PageLayout;
using Core.Xml;
using Xml.Layout.Blocks;

namespace Xml.Layout.Formatting
{
	/// <summary>
	/// The visitor that paints laid-out areas on the current page: each node, as it is entered,
	/// paints its background and borders through the background painter.
	/// </summary>
	internal class Renderer : ILayoutVisitor
	{
		private ILayoutVisitor next;
		private BackgroundPainter painter;
		private DoublePoint regionOrigin;
		private FormattingState state;

		public Renderer(PageBase area, FormattingState state)
		{
			painter = new BackgroundPainter(area, state);
			this.state = state;
			// Relative image references resolve against the FO document.
			painter.SetImageReference(state.Owner);
		}

		public ILayoutVisitor Next
		{
			get { return next; }
			set { next = value; }
		}

		public PageBase Area
		{
			get { return painter.Area; }
		}

		/// <summary>
		/// The top-left corner of the region being painted, which absolutely positioned areas are
		/// placed from.
		/// </summary>
		public DoublePoint RegionOrigin
		{
			get { return regionOrigin; }
		}

		public void Enter(FlowNode node, DoublePoint origin)
		{
			if(node.Parent == null)
				regionOrigin = origin;
			CitationTable.NoteIds(painter.Area, node, origin, state);
			LineObjects.Paint(painter, node, origin, state);
			node.ProcessAttributes(painter, origin);
		}

		public void Leave(FlowNode node, DoublePoint origin)
		{
		}

		public void Complete(IXmlDocument document)
		{
		}
	}
}
