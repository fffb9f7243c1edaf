using System;
using App.Core;
using App.Drawing.Document.Loaders;
using App.Xml.Formatting.PageLayout;
using Core.Xml;
using Reader.Xml.Parsing;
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
			// An element with an id is a link target where its area stands.
			FoElement element = node.SourceElement;
			IXmlAttribute id = element == null || element.Attributes == null ? null : element.Attributes[FoNames.Id];
			if(id != null)
			{
				painter.Area.RegisterPosition(FoFunctions.Text(id), node.Box.GetBounds(origin));
				FlowHelper.Flow(node, new ContentContext(state), false);
			}
			// An element with an index-key cites, for that key, the pages its areas stand on.
			for(FoElement keyed = element; keyed != null; keyed = keyed.Parent as FoElement)
			{
				StringProperty key = keyed.Attributes == null ? null : keyed.Attributes[FoNames.IndexKey] as StringProperty;
				if(key != null)
					state.IndexRanges[key.Value].Add(state.PageNumber);
			}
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
