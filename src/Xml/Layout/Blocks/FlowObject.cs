using System;
using System.Collections;
using App.Core;
using App.Drawing.Charting;
using App.Drawing.Document;
using App.Xml.Formatting.PageLayout;
using Core.Xml;
using Reader.Drawing.Colors;
using Reader.Unicode;
using Xml.Layout.Blocks.Inlines;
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
		private ArrayList markers = new ArrayList();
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
		private double contentOffset;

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
				if(IsInline(child))
				{
					// The run of inline content from here is laid out in lines.
					int last = at.Index;
					while(last < element.Contents.Count && IsInline((FoElement)element.Contents[last]))
						last++;
					double lineTop = y;
					Text.Position resume = FormatLines(context, at.Index, last, at.Content as Text.Position, contentWidth, context.Available - top - bottom, ref y, ref placed);
					if(resume != null)
					{
						at.SetContent(resume, child);
						status = FormatStatus.Break;
						break;
					}
					while(at.Index < last)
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
		/// Text, white space and inline-level elements, which are laid out in lines.
		/// </summary>
		private static bool IsInline(FoElement child)
		{
			IElementParser builder = child.Name.Handler as IElementParser;
			return child is TextElement || builder != null && builder.IsInline(child);
		}

		/// <summary>
		/// Lays the inline children from first to last out in lines below y, from resume (or
		/// their start), while the lines fit in the room (a line that does not fit goes on the
		/// next page unless nothing is on this page yet). Returns where the lines stopped, or
		/// null when all are laid out.
		/// </summary>
		private Text.Position FormatLines(ContentContext context, int first, int last, Text.Position resume, double width, double room, ref double y, ref bool placed)
		{
			FormattingState state = context.State;
			ArrayList nodes = new ArrayList();
			CharacterBuffer characters = new CharacterBuffer(state.Resources, Direction);
			bool space = true;
			markers.Clear();
			for(int i = first; i < last; i++)
				AddCharacters((FoElement)element.Contents[i], characters, nodes, ref space, state);
			// An end that lets the last word be measured against the line.
			CharacterBuffer.Glyph end = new CharacterBuffer.Glyph(0, 0, 0, null, 0);
			end.Break.Flags = 1;
			characters.Add(end);
			int node = 0;
			Text.Position position = null;
			if(resume != null)
			{
				node = nodes.IndexOf(resume.Element);
				position = new Text.Position(resume.Element, resume.Index);
			}
			else if(nodes.Count > 0)
				position = new Text.Position((FoElement)nodes[0]);
			BlockLayout layout = new BlockLayout(this, state);
			double lineHeight = layout.LineHeight.ToDouble(0);
			IXmlAttribute align = element[FoNames.TextAlign];
			IXmlAttribute alignLast = element[FoNames.TextAlignLast];
			double indent = Length(FoNames.TextIndent, null, state);
			Alignment alignment = new Alignment(new BaselineTable(new Orientation(0, Direction), null, FontAnchor.Baseline, FontSize));
			ContentContext line = new ContentContext(state);
			line.Characters = characters;
			line.Hyphenate = element[FoNames.Hyphenate].Type == 2;
			if(line.Hyphenate)
				state.SetHyphenation(element, characters);
			while(node < nodes.Count)
			{
				Text.Position lineStart = new Text.Position(position.Element, position.Index);
				int lineNode = node;
				double lineIndent = node == 0 && position.Index == ((FoElement)nodes[0]).StartIndex ? indent : 0;
				line.Breaks = new BreakList(width - lineIndent);
				line.LineStart = new LineState(0, true, ExtentRange.None);
				line.Current = new LineState(line.LineStart);
				line.PendingSpace = new LineState(line.LineStart);
				line.LineEnd = new LineState(line.LineStart);
				line.HasLineContent = false;
				ArrayList texts = new ArrayList();
				while(true)
				{
					Text text = (Text)position.CreateText(this, line);
					FormatResult result = text.Format(line, position);
					if(result.HasContent)
					{
						texts.Add(text);
						line.HasLineContent = true;
					}
					line.Current = new LineState(text.Offset + text.Box.InlineProgressionDimension, false, text.Edges.End.Space);
					if(result.Status != FormatStatus.Complete)
						break;
					if(++node == nodes.Count)
						break;
					position = new Text.Position((FoElement)nodes[node]);
				}
				double ascent = 0;
				double descent = 0;
				double before = 0;
				double after = 0;
				double leading = 0;
				foreach(Text text in texts)
					text.MeasureBounds(alignment, ref ascent, ref descent, ref before, ref after, ref leading, lineHeight, 0, 0);
				LineObjects.Raise(texts, ref ascent, state);
				double height = Math.Max(lineHeight, ascent + descent);
				if(y + height > room && (placed || context.HasContent))
					return lineStart;
				ArrangeLine(texts, node == nodes.Count ? alignLast : align, align, width - lineIndent, lineIndent);
				LineObjects.Fill(texts, width - lineIndent, lineIndent);
				foreach(Text text in texts)
				{
					children.Add(text);
					offsets.Add(y + (height - ascent - descent) / 2 + ascent - BaselineShift(text.SourceElement, state));
				}
				PlaceMarkers(line, lineStart.Index, node < nodes.Count ? position.Index : characters.Count, y);
				y += height;
				placed = true;
			}
			if(nodes.Count == 0)
				PlaceMarkers(line, 0, characters.Count, y);
			return null;
		}

		/// <summary>
		/// Sets the index-range markers that stand between the characters from start to end in
		/// the line at y.
		/// </summary>
		private void PlaceMarkers(ContentContext line, int start, int end, double y)
		{
			foreach(FoElement marker in markers)
			{
				if(marker.StartIndex < start || marker.StartIndex >= end)
					continue;
				FlowNode node = ((IElementParser)marker.Name.Handler).Assemble(marker, this, line);
				node.Format(line, marker.CreatePosition(line, null));
				children.Add(node);
				offsets.Add(y);
			}
		}

		/// <summary>
		/// Places the line's runs along it, one after the other with the space between them at
		/// its optimum, shifted by the indent and, for center, end and right, by the room left.
		/// For justify the spaces inside and between the runs stretch (or shrink) by one ratio to
		/// fill the line. The last line takes text-align-last, whose relative value means start
		/// unless text-align is center or end.
		/// </summary>
		private static void ArrangeLine(ArrayList texts, IXmlAttribute align, IXmlAttribute textAlign, double width, double indent)
		{
			// Runs of nothing but space at the edges of the line take no room.
			while(texts.Count > 0 && ((Text)texts[texts.Count - 1]).Box.InlineProgressionDimension == 0)
				texts.RemoveAt(texts.Count - 1);
			while(texts.Count > 0 && ((Text)texts[0]).Box.InlineProgressionDimension == 0)
				texts.RemoveAt(0);
			if(texts.Count == 0)
				return;
			int kind = align.Type;
			if(kind == 0)
				kind = textAlign.Type == 4 ? 1 : textAlign.Type;
			LengthList lengths = new LengthList();
			foreach(Text text in texts)
				text.AddLength(lengths);
			LengthRange length = lengths[0];
			for(int i = 1; i < texts.Count; i++)
			{
				ExtentRange gap = Gap((Text)texts[i - 1], (Text)texts[i]);
				length += new LengthRange(gap.Minimum, gap.Optimum, gap.Maximum);
			}
			// Spaces stay at their optimum unless the line is justified or would overflow.
			double ratio = 0;
			double room = width - length.Optimum;
			if(kind == 4 && room > 0 || room < 0)
			{
				double range = room > 0 ? length.Maximum - length.Optimum : length.Optimum - length.Minimum;
				ratio = range > 0 ? Math.Max(-1, room / range) : 0;
			}
			foreach(Text text in texts)
				text.AdjustLength(ratio, lengths, 0);
			for(int i = 1; i < texts.Count; i++)
			{
				Text previous = (Text)texts[i - 1];
				((Text)texts[i]).Offset = previous.Offset + previous.Box.InlineProgressionDimension + Gap(previous, (Text)texts[i]).ToDouble(ratio);
			}
			Text last = (Text)texts[texts.Count - 1];
			double left = width - (last.Offset + last.Box.InlineProgressionDimension);
			double shift = indent;
			if(kind == 2)
				shift += left / 2;
			else if(kind == 3 || kind == 6)
				shift += left;
			foreach(Text text in texts)
				text.Offset += shift;
		}

		/// <summary>
		/// How far the text is raised from the line's baseline: the baseline-shift of the inline
		/// elements it stands in, up to this block; super raises by a third of the element's font
		/// size, sub lowers by a fifth, a percentage is of the line height.
		/// </summary>
		private double BaselineShift(FoElement text, FormattingState state)
		{
			double shift = 0;
			for(FoElement inline = text; inline != null && inline != element; inline = inline.Parent as FoElement)
			{
				IXmlAttribute value = inline.Attributes == null ? null : inline.Attributes[FoNames.BaselineShift];
				if(value == null)
					continue;
				double size = inline.GetFontSize(state.Settings.Font.Size);
				if(value.Type == 2)
					shift -= size / 5;
				else if(value.Type == 3)
					shift += size / 3;
				else if(value is NumericAttribute)
				{
					global::Xml.Parsing.ValueProvider context = new global::Xml.Parsing.ValueProvider();
					context.FontSize = size;
					double length = value.Apply(context, new BlockLayout(this, state).LineHeight.ToDouble(0)).Measure();
					if(!double.IsNaN(length))
						shift += length;
				}
			}
			return shift;
		}

		/// <summary>
		/// The space between two runs of a line.
		/// </summary>
		private static ExtentRange Gap(Text previous, Text next)
		{
			return ExtentRange.Combine(previous.Edges.End.Space, next.Edges.Start.Space, false);
		}

		/// <summary>
		/// Adds the characters of an inline child to the buffer: text with its white space
		/// collapsed (line feeds and tabs count as spaces, a space after a space or at the start
		/// is left out), a break allowed after a space and after a hyphen; page-number as the
		/// number of the page. Elements that hold text keep their range of the buffer.
		/// </summary>
		private void AddCharacters(FoElement child, CharacterBuffer characters, ArrayList nodes, ref bool space, FormattingState state)
		{
			string text = null;
			if(child is TextElement)
				text = ((TextElement)child).Text;
			else if(child.Name == FoNames.PageNumber)
				text = state.PageNumber.ToString();
			else if(child.Name == FoNames.IndexRangeBegin || child.Name == FoNames.IndexRangeEnd)
			{
				// A marker stands before the character that follows it.
				child.StartIndex = characters.Count;
				markers.Add(child);
				return;
			}
			else if(child.Name == FoNames.IndexKeyReference)
			{
				// The pages of the key's index ranges noted so far.
				StringProperty key = child[FoNames.RefIndexKey] as StringProperty;
				text = state.IndexRanges[key.Value].GetCitations(", ", "\u2013");
				if(text.Length == 0)
					state.Warn("No index range has the index-key " + key.Value + ".", child);
			}
			else if(child.Name == FoNames.Character)
			{
				StringProperty character = child[FoNames.CharacterProperty] as StringProperty;
				text = character == null ? "" : character.Value;
			}
			else
				text = LineObjects.Text(child, state);
			if(text == null)
			{
				// Out-of-line content (footnote bodies, floats, markers) is no part of the line.
				string name = child.Name.Name;
				if(child.Contents == null || child.Name == FoNames.ExternalGraphic || child.Name == FoNames.InstreamForeignObject || child.Name == FoNames.Leader
					|| name == "footnote-body" || name == "float" || name == "marker" || name == "retrieve-marker")
				{
					state.Warn("The element " + child.Name.Name + " is not laid out.", child);
					return;
				}
				foreach(FoElement grandchild in child.Contents)
					AddCharacters(grandchild, characters, nodes, ref space, state);
				return;
			}
			IFontFace font = child.Style;
			if(font == null)
				state.Warn("No font is found for the text; it is left out.", child);
			double size = child.GetFontSize(state.Settings.Font.Size);
			child.StartIndex = characters.Count;
			int previous = characters.Count > 0 ? characters[characters.Count - 1].CharCode : ' ';
			foreach(char c in text)
			{
				bool white = c == ' ' || c == '\n' || c == '\t' || c == '\r';
				if(white && space)
					continue;
				CharacterBuffer.Glyph glyph = new CharacterBuffer.Glyph(white ? ' ' : c, font == null ? 0 : font.GetGlyphIndex(white || char.IsWhiteSpace(c) ? ' ' : c), 0, font, size);
				if(!white && characters.Count > 0 && (previous == ' ' || previous == '-'))
					glyph.Break.Flags = 1;
				characters.Add(glyph);
				space = white;
				previous = white ? ' ' : c;
			}
			child.EndIndex = characters.Count - 1;
			if(child.EndIndex >= child.StartIndex)
				nodes.Add(child);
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
				+ Direction.BlockAxis * (usedSpaceBefore + borders[Before] + padding[Before] + contentOffset);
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

		/// <summary>
		/// How much further down the content stands in an area made higher than it (a table
		/// cell or block-container of display-align center or after).
		/// </summary>
		public double ContentOffset
		{
			get { return contentOffset; }
			set { contentOffset = value; }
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
			return ComputePosition(context, start);
		}

		/// <summary>
		/// The position the area is laid out from: the element's own.
		/// </summary>
		public virtual BlockObject ComputePosition(ContentContext context, BlockObject parent)
		{
			return element.CreatePosition(context, parent);
		}

		/// <summary>
		/// What kind of area this is: a block of its element.
		/// </summary>
		public virtual QualifiedName Kind
		{
			get { return element.Name; }
		}

		/// <summary>
		/// The rule of the children the area takes; a block takes any.
		/// </summary>
		public virtual ChildRule ChildRuleSet
		{
			get { return null; }
		}

		/// <summary>
		/// A new area of the same element and parent.
		/// </summary>
		protected virtual FlowObject Clone()
		{
			return new FlowObject(parent, element, properties.Context2);
		}

		public FoElement Element
		{
			get { return element; }
		}

		public BlockLayout Properties
		{
			get { return properties; }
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

		public IList Children
		{
			get { return children; }
		}

		ICollection FlowNode.Children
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
