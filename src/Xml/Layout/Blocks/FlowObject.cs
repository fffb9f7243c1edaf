using System;
using System.Collections;
using App.Core;
using App.Drawing.Charting;
using App.Drawing.Document;
using App.Xml.Formatting.PageLayout;
using Core.Xml;
using Reader.Drawing.Colors;
using Reader.Xml.Parsing;
using Xml.Layout.Formatting;
using Xml.Layout.Spans;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// The block area of an FO element: its block-level children stacked one after another inside
	/// its indents, borders and padding, with its space before and after. Format lays the children
	/// out from a position until the region's room runs out or a page break is asked for; the
	/// position then tells where the next area of the element goes on.
	/// </summary>
	internal class FlowObject : FlowNode
	{
		private const int Before = 0;
		private const int After = 1;
		private const int StartSide = 2;
		private const int EndSide = 3;

		private FlowNode parent;
		private FoElement element;
		private BlockLayout properties;
		private ArrayList children = new ArrayList();
		private ArrayList offsets = new ArrayList();
		private LayoutBox layoutBox = LayoutBox.CreateEmpty();
		private RegionSet edges;
		private double[] padding = new double[4];
		private double[] borders = new double[4];
		private ColorValue[] borderColors = new ColorValue[4];
		private double spaceBefore;
		private double spaceAfter;
		private double startIndent;
		private double endIndent;
		private double usedSpaceBefore;
		private double usedSpaceAfter;
		private bool complete;

		public FlowObject(FlowNode parent, FoElement element, FormattingState state)
		{
			this.parent = parent;
			this.element = element;
			this.properties = new BlockLayout(this, state);
			this.edges = new RegionSet(Direction);
			ResolveProperties(state);
		}

		/// <summary>
		/// The assemble handler of block-level elements.
		/// </summary>
		public static FlowNode Create(FoElement element, FlowNode parent, ContentContext context)
		{
			return new FlowObject(parent, element, context.State);
		}

		/// <summary>
		/// Resolves the lengths the area is built with; percentages have no reference here and
		/// are reported, as are border styles other than solid, which are drawn solid.
		/// </summary>
		private void ResolveProperties(FormattingState state)
		{
			spaceBefore = Length(FoNames.SpaceBefore, FoNames.MarginTop, state);
			spaceAfter = Length(FoNames.SpaceAfter, FoNames.MarginBottom, state);
			startIndent = Length(FoNames.StartIndent, FoNames.MarginLeft, state);
			endIndent = Length(FoNames.EndIndent, FoNames.MarginRight, state);
			QualifiedName[] paddings = { FoNames.PaddingTop, FoNames.PaddingBottom, FoNames.PaddingLeft, FoNames.PaddingRight };
			QualifiedName[] widths = { FoNames.BorderTopWidth, FoNames.BorderBottomWidth, FoNames.BorderLeftWidth, FoNames.BorderRightWidth };
			QualifiedName[] styles = { FoNames.BorderTopStyle, FoNames.BorderBottomStyle, FoNames.BorderLeftStyle, FoNames.BorderRightStyle };
			QualifiedName[] colors = { FoNames.BorderTopColor, FoNames.BorderBottomColor, FoNames.BorderLeftColor, FoNames.BorderRightColor };
			for(int side = 0; side < 4; side++)
			{
				padding[side] = Length(paddings[side], null, state);
				IXmlAttribute style = element[styles[side]];
				if(style == null || style.Type <= 1)
					continue;
				if(style.Type != 4)
					state.Warn("Border style " + style + " is drawn solid.", element);
				IXmlAttribute width = element[widths[side]];
				// thin, medium and thick are 0.5, 1 and 2 points.
				borders[side] = width.Type > 0 ? new double[] { 0, 0.5, 1, 2 }[width.Type] : Length(widths[side], null, state);
				borderColors[side] = element[colors[side]] as ColorValue;
			}
		}

		/// <summary>
		/// The property's length in points (em against the element's font size); the second
		/// property stands in when the element gives only that one.
		/// </summary>
		private double Length(QualifiedName name, QualifiedName alternative, FormattingState state)
		{
			IXmlAttribute value = element.Attributes == null ? null : element.Attributes[name];
			if(value == null && alternative != null && element.Attributes != null)
				value = element.Attributes[alternative];
			if(value == null)
				return 0;
			global::Xml.Parsing.ValueProvider context = new FoFunctions(FontSize, double.NaN);
			context.FontSize = FontSize;
			double length = value.Apply(context, double.NaN).Measure();
			if(double.IsNaN(length))
			{
				state.Warn("The " + name.Name + " value " + value + " is not used.", element);
				return 0;
			}
			return length;
		}

		/// <summary>
		/// A keep of always or of a strength.
		/// </summary>
		private static bool Keeps(IXmlAttribute value)
		{
			return value != null && (value.Type == 1 || value is NumericAttribute);
		}

		/// <summary>
		/// True unless the child keeps with the next block (or the next keeps with it) and the
		/// next block's first area does not fit in the room left.
		/// </summary>
		private bool FitsWithNext(ContentContext context, ElementLayout at, FoElement child, double room, double width)
		{
			for(int index = at.Index + 1; index < element.Contents.Count; index++)
			{
				FoElement next = (FoElement)element.Contents[index];
				IElementParser builder = next.Name.Handler as IElementParser;
				if(builder == null || builder.IsInline(next))
					continue;
				if(!Keeps(child[FoNames.KeepWithNext]) && !Keeps(next[FoNames.KeepWithPrevious]) || BreaksPage(next[FoNames.BreakBefore]))
					return true;
				FlowNode node = builder.Assemble(next, this, context);
				if(node == null)
					return true;
				ContentContext nextContext = new ContentContext(context.State);
				nextContext.Width = width;
				nextContext.Available = room;
				nextContext.HasContent = true;
				node.Format(nextContext, next.CreatePosition(nextContext, at));
				return node.Box.BlockProgressionDimension <= room;
			}
			return true;
		}

		private static bool BreaksPage(IXmlAttribute value)
		{
			// page, even-page and odd-page.
			return value != null && value.Type >= 2;
		}

		public FormatResult Format(ContentContext context, BlockObject position)
		{
			ElementLayout at = position as ElementLayout;
			FormattingState state = context.State;
			children.Clear();
			offsets.Clear();
			// Space before is conditional: it is left out at the top of a region and where the
			// area goes on from an earlier page.
			usedSpaceBefore = context.HasContent && (at == null || at.Index == 0 && at.Content == null) ? spaceBefore : 0;
			double width = context.Width;
			double contentWidth = width - startIndent - endIndent - borders[StartSide] - borders[EndSide] - padding[StartSide] - padding[EndSide];
			double top = usedSpaceBefore + borders[Before] + padding[Before];
			double bottom = borders[After] + padding[After];
			double y = 0;
			FormatStatus status = FormatStatus.Complete;
			bool placed = false;
			while(at != null && at.IsValid())
			{
				FoElement child = (FoElement)element.Contents[at.Index];
				IElementParser builder = child.Name.Handler as IElementParser;
				if(child is WhitespaceElement && ((WhitespaceElement)child).IsBlock)
				{
					at.Next(context);
					continue;
				}
				if(child is TextElement || builder == null || builder.IsInline(child) && !FoObjectNames.IsInlineObject(child.Name))
				{
					state.Warn("Inline content is not laid out yet; the text of the element is left out.", element);
					at.Next(context);
					continue;
				}
				bool fresh = at.Content == null;
				if(fresh && BreaksPage(child[FoNames.BreakBefore]) && (placed || context.HasContent))
				{
					context.RequiredPage = child[FoNames.BreakBefore].Type;
					status = FormatStatus.ForcedBreak;
					break;
				}
				FlowNode node = builder.Assemble(child, this, context);
				if(node == null)
				{
					state.Warn("The element " + child.Name.Name + " is not laid out.", child);
					at.Next(context);
					continue;
				}
				// The child is laid out from a copy of its position, kept only once the child is
				// placed.
				BlockObject childPosition = fresh ? child.CreatePosition(context, at) : at.Content.Clone(at);
				ContentContext childContext = new ContentContext(state);
				childContext.Width = contentWidth;
				childContext.Available = context.Available - top - y - bottom;
				childContext.HasContent = placed || context.HasContent;
				FormatResult result = node.Format(childContext, childPosition);
				double height = node.Box.BlockProgressionDimension;
				if(childContext.HasContent && (height > childContext.Available
					|| result.Status != FormatStatus.Complete && Keeps(child[FoNames.KeepTogether])
					|| result.Status == FormatStatus.Complete && !FitsWithNext(context, at, child, childContext.Available - height, contentWidth)))
				{
					// The child waits for the next page, from where it stood.
					status = FormatStatus.Break;
					break;
				}
				children.Add(node);
				offsets.Add(y);
				y += height;
				placed = true;
				if(result.Status != FormatStatus.Complete)
				{
					at.SetContent(childPosition, child);
					context.RequiredPage = childContext.RequiredPage;
					status = result.Status;
					break;
				}
				at.Next(context);
				if(BreaksPage(child[FoNames.BreakAfter]) && at.IsValid())
				{
					context.RequiredPage = child[FoNames.BreakAfter].Type;
					status = FormatStatus.ForcedBreak;
					break;
				}
			}
			complete = status == FormatStatus.Complete;
			usedSpaceAfter = complete ? spaceAfter : 0;
			layoutBox.Box.Left = 0;
			layoutBox.Box.Top = 0;
			layoutBox.Start = 0;
			layoutBox.End = width;
			layoutBox.Box.Before = 0;
			layoutBox.Box.After = top + y + bottom + usedSpaceAfter;
			return FormatResult.Create(placed, status);
		}

		/// <summary>
		/// The border box: the area inside the spaces and indents.
		/// </summary>
		private FormattingContext BorderBox
		{
			get
			{
				FormattingContext box = layoutBox.Box;
				return FormattingContext.Create(Direction, -usedSpaceBefore, box.After - usedSpaceAfter, -startIndent, box.End - endIndent);
			}
		}

		public void Process(ILayoutVisitor visitor, DoublePoint origin)
		{
			for(ILayoutVisitor current = visitor; current != null; current = current.Next)
				current.Enter(this, origin);
			DoublePoint content = origin + Direction.InlineAxis * (startIndent + borders[StartSide] + padding[StartSide])
				+ Direction.BlockAxis * (usedSpaceBefore + borders[Before] + padding[Before]);
			for(int i = 0; i < children.Count; i++)
				((FlowNode)children[i]).Process(visitor, content + Direction.BlockAxis * (double)offsets[i]);
			for(ILayoutVisitor current = visitor; current != null; current = current.Next)
				current.Leave(this, origin);
		}

		/// <summary>
		/// Paints the background in the border box, then the borders, each side a filled band of
		/// its width.
		/// </summary>
		public void ProcessAttributes(BackgroundPainter painter, DoublePoint origin)
		{
			FormattingContext box = BorderBox;
			painter.PaintBackground(origin, box, element);
			BoundingBox bounds = box.GetBounds(origin);
			DrawingContext canvas = painter.Area == null ? null : painter.Area.ContentElement;
			if(canvas == null)
				return;
			BoundingBox[] bands = {
				new BoundingBox(bounds.X1, bounds.Y2 - borders[Before], bounds.X2, bounds.Y2),
				new BoundingBox(bounds.X1, bounds.Y1, bounds.X2, bounds.Y1 + borders[After]),
				new BoundingBox(bounds.X1, bounds.Y1, bounds.X1 + borders[StartSide], bounds.Y2),
				new BoundingBox(bounds.X2 - borders[EndSide], bounds.Y1, bounds.X2, bounds.Y2) };
			for(int side = 0; side < 4; side++)
			{
				if(borders[side] <= 0)
					continue;
				ColorValue color = borderColors[side];
				canvas.Save().SetFillColor(color == null ? new RgbColor(0, 0, 0) : new RgbColor(color.R, color.G, color.B, color.A)).Rectangle(bands[side]).PaintPath(PageOptions2.Selectable).Restore();
			}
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

		public BidiDirection Direction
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
			get { return edges; }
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
			get
			{
				FormattingContext box = BorderBox;
				box.Before -= borders[Before] + padding[Before];
				box.After -= borders[After] + padding[After];
				box.Start -= borders[StartSide] + padding[StartSide];
				box.End -= borders[EndSide] + padding[EndSide];
				return box;
			}
		}

		public BlockLayout LayoutContext
		{
			get { return properties; }
		}

		public BlockObject GetPosition(ContentContext context, BlockObject start)
		{
			return element.CreatePosition(context, start);
		}

		/// <summary>
		/// Blocks make no lines of their own.
		/// </summary>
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
			get { return element.GetFontSize(12); }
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
