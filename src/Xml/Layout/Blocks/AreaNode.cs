using System;
using System.Collections;
using App.Core;
using App.Drawing.Charting;
using App.Xml.Formatting.PageLayout;
using Core.Xml;
using Reader.Xml.Parsing;
using Xml.Layout.Formatting;
using Xml.Layout.Spans;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// A block area whose children a subclass places itself (table cells in their grid, a list
	/// item's label beside its body, a container's blocks). The element's indents, borders,
	/// padding and background come from a frame, a FlowObject over the same element that is
	/// given the area's size instead of being laid out; the spaces before and after are kept
	/// here. Children are placed at offsets from the content origin.
	/// </summary>
	internal abstract class AreaNode : FlowNode
	{
		private FlowNode parent;
		protected FoElement element;
		protected FormattingState state;
		private FlowObject frame;
		private LayoutBox layoutBox = LayoutBox.CreateEmpty();
		private ArrayList children = new ArrayList();
		private ArrayList offsets = new ArrayList();
		private double spaceBefore;
		private double contentStart;
		private double contentTop;
		private double bottomInset;
		private bool complete;
		protected double contentWidth;

		protected AreaNode(FlowNode parent, FoElement element, FormattingState state) : this(parent, element, state, true)
		{
		}

		/// <summary>
		/// Without a frame, the area has no borders, padding or spaces of its own: its child
		/// brings them.
		/// </summary>
		protected AreaNode(FlowNode parent, FoElement element, FormattingState state, bool framed)
		{
			this.parent = parent;
			this.element = element;
			this.state = state;
			if(framed)
				frame = new FlowObject(this, element, state);
		}

		public abstract FormatResult Format(ContentContext context, BlockObject position);

		/// <summary>
		/// Gives the frame the width of the area and works out the content box inside it; the
		/// space before is left out at the top of a region and where the area goes on.
		/// </summary>
		protected void Open(ContentContext context, bool first)
		{
			children.Clear();
			offsets.Clear();
			contentWidth = context.Width;
			if(frame == null)
				return;
			frame.Box.Start = 0;
			frame.Box.End = context.Width;
			frame.Box.Before = 0;
			frame.Box.After = 0;
			FormattingContext content = frame.ContentBox;
			contentStart = -content.Start;
			contentTop = -content.Before;
			bottomInset = -content.After;
			contentWidth = content.InlineProgressionDimension;
			spaceBefore = first && context.HasContent ? Space(FoNames.SpaceBefore, FoNames.MarginTop) : 0;
		}

		/// <summary>
		/// The room left for content below the top of the area.
		/// </summary>
		protected double ContentRoom(ContentContext context)
		{
			return context.Available - spaceBefore - contentTop - bottomInset;
		}

		/// <summary>
		/// Sizes the frame around content of the height, and the area with its spaces.
		/// </summary>
		protected FormatResult Close(ContentContext context, double contentHeight, FormatStatus status, bool placed)
		{
			complete = status == FormatStatus.Complete;
			double spaceAfter = 0;
			if(frame != null)
			{
				frame.Box.After = contentTop + contentHeight + bottomInset;
				spaceAfter = complete ? Space(FoNames.SpaceAfter, FoNames.MarginBottom) : 0;
			}
			layoutBox.Box.Left = 0;
			layoutBox.Box.Top = 0;
			layoutBox.Start = 0;
			layoutBox.End = context.Width;
			layoutBox.Box.Before = 0;
			layoutBox.Box.After = spaceBefore + contentTop + contentHeight + bottomInset + spaceAfter;
			return FormatResult.Create(placed, status);
		}

		/// <summary>
		/// Places a child at inline offset x and block offset y from the content origin.
		/// </summary>
		protected void Add(FlowNode child, double x, double y)
		{
			children.Add(child);
			offsets.Add(new DoublePoint(x, y));
		}

		private double Space(QualifiedName name, QualifiedName alternative)
		{
			IXmlAttribute value = element.Attributes == null ? null : element.Attributes[name];
			if(value == null && element.Attributes != null)
				value = element.Attributes[alternative];
			double length = FoFunctions.Length(value, FontSize, double.NaN, double.NaN);
			return double.IsNaN(length) ? 0 : length;
		}

		public virtual void Process(ILayoutVisitor visitor, DoublePoint origin)
		{
			for(ILayoutVisitor current = visitor; current != null; current = current.Next)
				current.Enter(this, origin);
			DoublePoint content = ContentOrigin(origin);
			for(int i = 0; i < children.Count; i++)
			{
				DoublePoint offset = (DoublePoint)offsets[i];
				((FlowNode)children[i]).Process(visitor, content + Direction.InlineAxis * offset.X + Direction.BlockAxis * offset.Y);
			}
			for(ILayoutVisitor current = visitor; current != null; current = current.Next)
				current.Leave(this, origin);
		}

		/// <summary>
		/// The top-left corner of the content of the area at origin.
		/// </summary>
		protected DoublePoint ContentOrigin(DoublePoint origin)
		{
			return origin + Direction.InlineAxis * contentStart + Direction.BlockAxis * (spaceBefore + contentTop);
		}

		public virtual void ProcessAttributes(BackgroundPainter painter, DoublePoint origin)
		{
			if(frame != null)
				frame.ProcessAttributes(painter, origin + Direction.BlockAxis * spaceBefore);
		}

		public void Clear2(ClearancePainter painter, DoublePoint origin)
		{
		}

		public FlowNode Parent
		{
			get { return parent; }
			set { parent = value; }
		}

		public INodeTraits Traits
		{
			get { return null; }
		}

		public QualifiedName Name
		{
			get { return element.Name; }
		}

		public virtual BidiDirection Direction
		{
			get { return parent == null ? BidiDirection.LeftToRight : parent.Direction; }
		}

		public bool IsAnonymous
		{
			get { return false; }
		}

		public bool IsFinal
		{
			get { return complete; }
		}

		public bool IsComplete
		{
			get { return complete; }
		}

		public bool AtLineStart
		{
			get { return false; }
		}

		public bool AtLineEnd
		{
			get { return false; }
		}

		public RegionSet Edges
		{
			get { return frame == null ? null : frame.Edges; }
		}

		public FormattingContext StartBox
		{
			get { return layoutBox.StartBox; }
		}

		public FormattingContext Box
		{
			get { return layoutBox.Box; }
		}

		public LayoutBox LayoutBox
		{
			get { return layoutBox; }
		}

		public FoElement SourceElement
		{
			get { return element; }
		}

		public FormattingContext ContentBox
		{
			get { return frame == null ? layoutBox.Box.Clone() : frame.ContentBox; }
		}

		public BlockLayout LayoutContext
		{
			get { return frame == null ? null : frame.LayoutContext; }
		}

		public BlockObject GetPosition(ContentContext context, BlockObject start)
		{
			return element.CreatePosition(context, start);
		}

		public bool Flow(ContentContext context, bool force)
		{
			return false;
		}

		public bool Width(ContentContext context, BlockObject position, bool shrink)
		{
			return false;
		}

		public ICollection Children
		{
			get { return children; }
		}

		public double FontSize
		{
			get { return element.FontSize; }
		}

		public IFontFace Style
		{
			get { return null; }
		}

		public int Depth
		{
			get { return parent == null ? 0 : parent.Depth + 1; }
		}

		public NodeOwner Owner
		{
			get { return null; }
		}

		public FormattingContext ToParentBox(FormattingContext box)
		{
			return box.Clone();
		}

		public FormattingContext ToLocalBox(FormattingContext box)
		{
			return box.Clone();
		}
	}
}
