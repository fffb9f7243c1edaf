/*
 * Lays out one run of an element's characters on a line, then measures, positions and paints its
 * glyphs. Position.Factory makes the starting Position, and Position.CreateText builds a Text over
 * the shared CharacterBuffer. Format and Width call FillLine, which walks glyphs from
 * Position.Index with a LineBuilder that adds up widths and spacing. At each break opportunity
 * FillLine adds a BreakPoint holding a Cursor snapshot, and Split later cuts the run at such a
 * Cursor into this node and a new Text for the rest. The methods share runs, offset, adjustment,
 * layoutBox, edges and the start and end spacing. Render, GetCharacterBoxes and RenderGlyphs read
 * baselines, which only MeasureBounds assigns.
 */
using System;
using System.Collections;
using System.Xml;
using App.Core;
using Reader.Xml.Parsing;
using Reader.Xml.Parsing.Attributes;
using Reader.Xml.Parsing.Elements;
using Xml.Layout.Formatting;
using Xml.Layout.Spans;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using App.Drawing.Charting;
using App.Xml.Formatting.PageLayout;
using Core.Xml;
using Xml.Layout.Formatting.Debug;
using Reader.Unicode;

namespace Xml.Layout.Blocks.Inlines
{
	/// <summary>
	/// A leaf inline node whose content is the inclusive glyph range runs.startIndex..runs.endIndex
	/// of its element, plus an optional trailing hyphen glyph.
	/// </summary>
	internal class Text : ITextNode, ISplittable, FlowNode
	{
		#region class RunCollection

		/// <summary>
		/// A view over an inclusive index range of a CharacterBuffer, plus an optional trailingRun
		/// that enumeration yields after the range. An end index one below the start index gives an
		/// empty range.
		/// </summary>
		protected class RunCollection : ICollection
		{
			#region class RunEnumerator

			/// <summary>
			/// Yields the visible glyphs of the range in order, then trailingRun once if it is not
			/// null. Invisible glyphs are skipped.
			/// </summary>
			private class RunEnumerator : IEnumerator
			{
				private CharacterBuffer characters;
				private int startIndex;
				private int endIndex;
				private int index;
				private CharacterBuffer.Glyph trailingRun;

				public RunEnumerator(CharacterBuffer buffer, int start, int end, CharacterBuffer.Glyph trailing)
				{
					this.characters = buffer;
					this.startIndex = start;
					this.endIndex = end;
					this.trailingRun = trailing;
					// Starts one before the range, so the first MoveNext lands on startIndex.
					this.index = startIndex - 1;
				}

				#region IEnumerator Members

				public void Reset()
				{
					this.index = this.startIndex - 1;
				}

				public object Current
				{
					get
					{
						// Once index has passed endIndex, Current is the trailing run.
						if(this.index <= this.endIndex)
						{
							return this.characters[this.index];
						}
						return trailingRun;
					}
				}

				public bool MoveNext()
				{
					// After index passes endIndex, the next call returns false, so the trailing
					// run is yielded at most once. Example: range 3..4 with a trailing run visits
					// 3 and 4, then index 5 yields the trailing run, then the enumerator ends.
					if(this.index <= this.endIndex)
					{
						this.index++;
						while(this.index <= this.endIndex && !this.characters[this.index].IsVisible())
						{
							this.index++;
						}
						return this.index <= this.endIndex || this.trailingRun != null;
					}
					return false;
				}

				#endregion
			}

			#endregion

			private CharacterBuffer characters;
			/// <summary>
			/// FillLine, Split and UpdatePosition read and write these range fields directly, not
			/// through the properties.
			/// </summary>
			internal int startIndex;
			internal int endIndex;
			internal CharacterBuffer.Glyph trailingRun;


			public RunCollection(CharacterBuffer buffer, int start, int end)
			{
				this.characters = buffer;
				this.startIndex = start;
				this.endIndex = end;
			}

			#region ICollection Members

			/// <summary>
			/// Builds a fresh enumerator, so the result is true only when the range has no visible
			/// glyph and there is no trailing run.
			/// </summary>
			public bool IsEmpty
			{
				get
				{
					return !this.GetEnumerator().MoveNext();
				}
			}
			public CharacterBuffer Characters
			{
				get
				{
					return this.characters;
				}
			}

			public int StartIndex
			{
				get
				{
					return this.startIndex;
				}
			}
			public int EndIndex
			{
				get
				{
					return this.endIndex;
				}
			}

			/// <summary>
			/// Writes the enumerated glyphs (visible glyphs plus the trailing run) into consecutive
			/// slots from index.
			/// </summary>
			public void CopyTo(Array array, int index)
			{
				foreach(CharacterBuffer.Glyph i in this)
				{
					array.SetValue(i, index++);
				}
			}

			/// <summary>
			/// Counts by GlyphIndex, not by IsVisible as the enumerator does, so it can differ from
			/// the number of glyphs enumerated.
			/// </summary>
			public int Count
			{
				get
				{
					int count = 0;
					// Includes every index in the range whose GlyphIndex is not 65535, then the
					// trailing run under the same test.
					for(int i = this.startIndex; i <= this.endIndex; i++)
					{
						if(this.characters[i].GlyphIndex != 65535)
						{
							count++;
						}
					}
					if(this.trailingRun != null && this.trailingRun.GlyphIndex != 65535)
					{
						count++;
					}
					return count;
				}
			}

			object ICollection.SyncRoot
			{
				get
				{
					return null;
				}
			}

			bool ICollection.IsSynchronized
			{
				get
				{
					return false;
				}
			}

			#endregion

			#region IEnumerable Members

			public IEnumerator GetEnumerator()
			{
				return new RunEnumerator(this.characters, this.startIndex, this.endIndex, this.trailingRun);
			}

			#endregion
		}

		#endregion

		#region public class Position : BlockObject
		/// <summary>
		/// The block position inside a text element: Index is the next buffer index to lay out.
		/// FillLine moves it forward by writing Index.
		/// </summary>
		public class Position : BlockObject
		{
			private int index;
			private FoElement element;

			/// <summary>
			/// Wraps a complete previous object in an AdapterPosition. Otherwise it starts a fresh
			/// Position at the owner's first character.
			/// </summary>
			public static BlockObject Factory(FoElement owner, BlockObject previous, ContentContext context)
			{
				if(previous != null && previous.IsComplete)
				{
					return new AdapterPosition(previous.Element, previous as ElementLayout, context);
				}
				return new Text.Position(owner);
			}

			public Position(FoElement source)
			{
				this.element = source;
				this.index = source.StartIndex;
			}

			public Position(FoElement source, int start)
			{
				this.element = source;
				this.index = start;
			}

			#region BlockObject Members

			public int Index
			{
				get
				{
					return this.index;
				}
				set
				{
					this.index = value;
				}
			}

			public bool IsComplete
			{
				get
				{
					return false;
				}
			}

			public bool IsValid()
			{
				// Valid while Index has not passed the element's last character. SkipToEnd pushes
				// it beyond that bound.
				return this.index <= this.element.EndIndex;
			}

			void BlockObject.Reset()
			{
			}

			BlockObject BlockObject.Next(ContentContext context)
			{
				// Text positions do not advance through Next; FillLine sets Index instead.
				throw new NotSupportedException();
			}
			#endregion

			/// <summary>
			/// Builds the Text node for this element from the context's shared character buffer and
			/// formatting state.
			/// </summary>
			public FlowNode CreateText(FlowNode parent, ContentContext context)
			{
				return new Text(parent, this.element, context.Characters, context.State);
			}

			public BlockObject Clone(BlockObject parent)
			{
				return new Position(this.element, this.index);
			}

			public bool HasPrevious()
			{
				// True once layout has moved past the element's first character.
				return this.index > this.element.StartIndex;
			}

			public void SkipToEnd()
			{
				// EndIndex + 2 is past IsValid's limit and equals the loop end that FillLine uses.
				this.index = this.element.EndIndex + 2;
			}
			public FoElement Element
			{
				get
				{
					return this.element;
				}
			}

			public void SetElement(FoElement source)
			{
				this.element = source;
			}
		}
		#endregion

		#region protected struct Cursor : ISplittable
		/// <summary>
		/// A break marker that FillLine stores as both Previous and Next of a BreakPoint. It
		/// records the buffer index, the owning Text, a cloned LineBuilder and a copy of the cursor
		/// LineState. Split and UpdatePosition read these to cut or measure the run at that break.
		/// Apart from the members that delegate to the parent, its layout members throw
		/// NotSupportedException or return fixed values.
		/// </summary>
		protected struct Cursor : ISplittable, FlowNode
		{
			internal int Index;
			internal FlowNode parent;
			internal LineBuilder lineBuilder;
			internal LineState cursorOffset;

			public Cursor(int index, Text owner, LineBuilder builder, LineState state)
			{
				this.Index = index;
				this.parent = owner;
				// Clones the builder and copies the state, so later Add calls on FillLine's
				// builder do not change this snapshot.
				this.lineBuilder = builder.Clone();
				this.cursorOffset = new LineState(state);
			}

			#region ISplittable Members

			public double Clear
			{
				get { return 0; }
				set { }
			}

			void ISplittable.UpdatePosition(LineState state, ref BreakInfo info, bool mergeBreak, ref double value, bool atStart, ContentContext context)
			{
				throw new NotSupportedException();
			}

			void ISplittable.SetEdge(LineState state, bool atStart)
			{
				throw new NotSupportedException();
			}

			ISplittable ISplittable.Split(FlowNode breakNode, FlowNode next, int mode)
			{
				throw new NotSupportedException();
			}

			void ISplittable.AddLength(LengthList lengths)
			{
				throw new NotSupportedException();
			}

			double ISplittable.AdjustLength(double ratio, LengthList lengths, int pass)
			{
				throw new NotSupportedException();
			}

			bool ISplittable.IsBlank(bool conditional, ExtentRange space, bool atStart)
			{
				throw new NotSupportedException();
			}

			bool ISplittable.IsFlagged
			{
				get
				{
					throw new NotSupportedException();
				}
				set
				{
				}
			}

			double ISplittable.Offset
			{
				get
				{
					throw new NotSupportedException();
				}
				set
				{
				}
			}
			#endregion

			#region FlowNode Members

			public FlowNode Parent
			{
				get
				{
					return this.parent;
				}
				set
				{
					this.parent = value;
				}
			}

			public INodeTraits Traits
			{
				get
				{
					return Placements.Normal;
				}
			}

			public QualifiedName Name
			{
				get
				{
					return NodeKinds.Text;
				}
			}

			public BidiDirection Direction
			{
				get
				{
					return this.parent.Direction;
				}
			}

			public bool IsAnonymous
			{
				get
				{
					return false;
				}
			}
			public bool IsFinal
			{
				get
				{
					return false;
				}
			}
			public bool IsComplete
			{
				get
				{
					return false;
				}
			}

			public bool AtLineStart
			{
				get
				{
					return false;
				}
			}
			public bool AtLineEnd
			{
				get
				{
					return false;
				}
			}
			RegionSet FlowNode.Edges
			{
				get
				{
					throw new NotSupportedException();
				}
			}

			FormattingContext FlowNode.StartBox
			{
				get
				{
					throw new NotSupportedException();
				}
			}
			FormattingContext FlowNode.Box
			{
				get
				{
					throw new NotSupportedException();
				}
			}

			LayoutBox FlowNode.LayoutBox
			{
				get
				{
					throw new NotSupportedException();
				}
			}
			public FoElement SourceElement
			{
				get
				{
					return this.parent.SourceElement;
				}
			}
			FormattingContext FlowNode.ContentBox
			{
				get
				{
					throw new NotSupportedException();
				}
			}
			public BlockLayout LayoutContext
			{
				get
				{
					return this.parent.LayoutContext;
				}
			}

			/// <summary>
			/// Lets layout resume the element at the cursor's index after a break.
			/// </summary>
			public BlockObject GetPosition(ContentContext context, BlockObject parentPosition)
			{
				return new Position(this.SourceElement, this.Index);
			}

			FormatResult FlowNode.Format(ContentContext context, BlockObject start)
			{
				throw new NotSupportedException();
			}

			bool FlowNode.Flow(ContentContext context, bool force)
			{
				throw new NotSupportedException();
			}

			bool FlowNode.Width(ContentContext context, BlockObject start, bool unlimited)
			{
				throw new NotSupportedException();
			}

			void FlowNode.Process(ILayoutVisitor visitor, DoublePoint origin)
			{
				throw new NotSupportedException();
			}

			void FlowNode.ProcessAttributes(BackgroundPainter painter, DoublePoint origin)
			{
				throw new NotSupportedException();
			}

			void FlowNode.Clear2(ClearancePainter painter, DoublePoint origin)
			{
				throw new NotSupportedException();
			}

			ICollection FlowNode.Children
			{
				get
				{
					return null;
				}
			}

			double FlowNode.FontSize
			{
				get
				{
					return this.parent.FontSize;
				}
			}
			IFontFace FlowNode.Style
			{
				get
				{
					return this.parent.Style;
				}
			}
			public int Depth
			{
				get
				{
					return 0;
				}
			}
			public NodeOwner Owner
			{
				get
				{
					return null;
				}
			}

			FormattingContext FlowNode.ToParentBox(FormattingContext box)
			{
				throw new NotSupportedException();
			}

			FormattingContext FlowNode.ToLocalBox(FormattingContext box)
			{
				throw new NotSupportedException();
			}
			#endregion
		}
		#endregion
	
		#region LineBuilder
		/// <summary>
		/// Adds up a run's inline length glyph by glyph in a LineState. Glyph widths go into
		/// state.Add. Letter and word spacing wait as pending space until the next glyph resolves
		/// it at the adjustment ratio. It also records the spacing before the first letter
		/// (startExtent) and after the last (endExtent), which become the node's edge spacing.
		/// </summary>
		protected class LineBuilder
		{
			private double adjustment;
			private bool reversed;
			private LineState state;
			private bool atStart;
			private int spaceCount;
			private ExtentRange letterSpacing;
			private ExtentRange wordSpacing;
			private ExtentRange endExtent = null;
			private ExtentRange startExtent = null;
			private Text owner;
			/// <summary>
			/// The last visible glyph added. SetCursorPosition checks it to decide whether a break
			/// here needs a hyphen.
			/// </summary>
			private CharacterBuffer.Glyph lastGlyph;

			/// <summary>
			/// Copies the start state so the caller's LineState is untouched. wordSpacing may still
			/// be null here until GetWordSpacing resolves it from the first space.
			/// </summary>
			public LineBuilder(Text text, LineState start, bool isReversed, double ratio)
			{
				this.owner = text;
				this.state = new LineState(start);
				this.reversed = isReversed;
				this.atStart = true;
				this.adjustment = ratio;
				this.wordSpacing = text.wordSpacing;
				this.letterSpacing = text.letterSpacing;
			}

			/// <summary>
			/// Copies the LineState. The spacing extents and lastGlyph are shared references.
			/// </summary>
			public LineBuilder(LineBuilder other)
			{
				this.adjustment = other.adjustment;
				this.reversed = other.reversed;
				this.state = new LineState(other.state);
				this.atStart = other.atStart;
				this.spaceCount = other.spaceCount;
				this.letterSpacing = other.letterSpacing;
				this.wordSpacing = other.wordSpacing;
				this.startExtent = other.startExtent;
				this.endExtent = other.endExtent;
				this.lastGlyph = other.lastGlyph;
				this.owner = other.owner;
			}

			private void OnGlyphStart()
			{
			}

			private void OnGlyphEnd()
			{

			}

			private void AddLetterSpacing()
			{
				state.AppendSpace(letterSpacing);
			}

			/// <summary>
			/// Resolves the pending spacing at the adjustment ratio, adds the glyph's width in the
			/// run's direction, and clears IsFlagged.
			/// </summary>
			private void AddGlyph(CharacterBuffer.Glyph glyph)
			{
				if(glyph == null || state == null)
				{
					throw new Exception("Invalid tree");
				}
				state.Add += state.ResolveSpace(adjustment) + glyph.Width(reversed);
				state.IsFlagged = false;
			}
			/// <summary>
			/// Adds a space as letter spacing on each side of the word spacing, so each space adds
			/// three pending spacing values.
			/// </summary>
			private void AddWordSpace(CharacterBuffer.Glyph space)
			{
				state.AppendSpaces(letterSpacing, GetWordSpacing(space), letterSpacing);
			}

			/// <summary>
			/// Resolves word spacing lazily from the width of the first space met. It stores the
			/// result in both the builder and the owning Text, along with the owner's spaceWidth,
			/// so later builders, GetLength and RenderGlyphs reuse it.
			/// </summary>
			private ExtentRange GetWordSpacing(CharacterBuffer.Glyph space)
			{
				if(this.wordSpacing == null)
				{
					this.wordSpacing = this.owner.wordSpacing = this.owner.LayoutContext.ResolveWordSpacing(this.owner.spaceWidth = space.Width(this.reversed));
				}
				return this.wordSpacing;
			}

			/// <summary>
			/// Combines letter and word spacing for an edge made of `spaces` spaces and `letters`
			/// letter gaps, with each space counting as two letter gaps. When conditional is set,
			/// conditional kinds drop out. When both kinds remain, the higher precedence wins; on
			/// equal precedence both are kept.
			/// </summary>
			private ExtentRange ComputeExtent(int spaces, int letters, bool conditional)
			{
				if(spaces > 0)
				{
					if(conditional && this.wordSpacing.IsConditional)
					{
						spaces = 0;
					}
				}
				// Example: spaces 2 and letters 1 with equal precedence give letterCount 5, so the
				// result is wordSpacing×2 + letterSpacing×5. With letter precedence higher, spaces
				// becomes 0 and the result is letterSpacing×5.
				int letterCount = spaces * 2 + letters;
				if(conditional && this.letterSpacing.IsConditional)
				{
					letterCount = 0;
				}
				// Stays int.MinValue when neither kind contributes.
				int precedence = int.MinValue;
				if(spaces > 0)
				{
					if(letterCount > 0)
					{
						if(this.letterSpacing.Precedence > this.wordSpacing.Precedence)
						{
							spaces = 0;
							precedence = this.letterSpacing.Precedence;
						}
						else if(this.letterSpacing.Precedence < this.wordSpacing.Precedence)
						{
							letterCount = 0;
							precedence = this.wordSpacing.Precedence;
						}
						else
						{
							precedence = this.wordSpacing.Precedence;
						}
					}
				}
				else if(letterCount > 0)
				{
					precedence = this.letterSpacing.Precedence;
				}
				if(spaces > 0)
				{
					// The combined extent is conditional only when both spacing kinds are.
					return ExtentRange.Create(wordSpacing.Minimum * spaces + letterSpacing.Minimum * letterCount, wordSpacing.Optimum * spaces + letterSpacing.Optimum * letterCount, wordSpacing.Maximum * spaces + letterSpacing.Maximum * letterCount, precedence, wordSpacing.IsConditional && letterSpacing.IsConditional);
				}
				if(letterCount > 0)
				{
					return ExtentRange.Create(letterSpacing.Minimum * letterCount, letterSpacing.Optimum * letterCount, letterSpacing.Maximum * letterCount, precedence, letterSpacing.IsConditional);
				}
				return ExtentRange.None;
			}

			/// <summary>
			/// Character code 32 is treated as a word space and counted. Any other visible glyph
			/// gets letter spacing on both sides and resets the space count, so spaceCount only
			/// ever counts the spaces since the last letter. Invisible glyphs change nothing.
			/// </summary>
			public void Add(CharacterBuffer.Glyph glyph)
			{
				if(glyph.IsVisible())
				{
					if(glyph.CharCode == 32)
					{
						this.AddWordSpace(glyph);
						this.spaceCount++;
					}
					else
					{
						if(this.atStart)
						{
							// At the first letter, the spaces already seen plus one letter gap
							// form the start edge. Example: two spaces then a letter give
							// ComputeExtent(2, 1, flagged).
							this.startExtent = this.ComputeExtent(this.spaceCount, 1, this.state.IsFlagged);
							this.atStart = false;
						}
						this.AddLetterSpacing();
						this.OnGlyphStart();
						this.AddGlyph(glyph);
						this.AddLetterSpacing();
						this.spaceCount = 0;
					}
					this.lastGlyph = glyph;
				}
				this.OnGlyphEnd();
			}

			/// <summary>
			/// If no letter was added, all the spaces seen form the start edge and there is no end
			/// edge. Otherwise the pending trailing spacing becomes the end edge.
			/// </summary>
			public void End()
			{
				this.OnGlyphStart();
				this.OnGlyphEnd();
				if(this.atStart)
				{
					this.startExtent = this.ComputeExtent(this.spaceCount, 0, this.state.IsFlagged);
					this.endExtent = ExtentRange.None;
				}
				else
				{
					this.endExtent = this.state.Space;
				}
			}

			/// <summary>
			/// The length added since `start`, less the start edge combined with start's pending
			/// space and resolved at ratio. It is 0 before any letter.
			/// </summary>
			public double GetOffset(LineState start, double ratio)
			{
				if(this.atStart)
				{
					return 0;
				}
				return this.state.Add - start.Add - ExtentRange.Combine(this.startExtent, start.Space, start.IsFlagged).ToDouble(ratio);
			}

			/// <summary>
			/// Before End or the first letter sets startExtent, it is computed from the spaces
			/// counted so far.
			/// </summary>
			public ExtentRange StartExtent
			{
				get
				{
					if(this.startExtent == null)
					{
						return this.ComputeExtent(this.spaceCount, 0, this.state.IsFlagged);
					}
					return this.startExtent;
				}
			}
			/// <summary>
			/// Before End sets endExtent, a builder that has seen a letter reports its trailing
			/// spaces plus one letter gap, unconditionally.
			/// </summary>
			public ExtentRange EndExtent
			{
				get
				{
					if(this.endExtent == null)
					{
						if(!this.atStart)
						{
							return this.ComputeExtent(this.spaceCount, 1, false);
						}
						return ExtentRange.None;
					}
					return this.endExtent;
				}
			}

			public LineBuilder Clone()
			{
				return new LineBuilder(this);
			}

			/// <summary>
			/// Sets the line width if the line breaks here: the width so far, plus the minimum
			/// spacing to the following content, plus next.Add. When the last glyph needs a hyphen,
			/// the hyphen's width and letter spacing on both sides of it are added as well.
			/// </summary>
			public void SetCursorPosition(BreakPoint breakPoint, LineState next)
			{
				CharacterBuffer.Glyph hyphen = null;
				if(this.lastGlyph != null && this.lastGlyph.NeedsHyphen)
				{
					hyphen = this.owner.Characters.CreateHyphen(this.lastGlyph, this.owner.LayoutContext.Context2.Resources, this.owner.SourceElement.Language);
				}
				if(hyphen != null)
				{
					breakPoint.Width = this.state.Add + ExtentRange.Combine(this.state.Space, this.letterSpacing, this.state.IsFlagged).Minimum + hyphen.Width(this.reversed) + ExtentRange.Combine(next.Space, this.letterSpacing, next.IsFlagged).Minimum + next.Add;
				}
				else
				{
					breakPoint.Width = this.state.Add + ExtentRange.Combine(this.state.Space, next.Space, this.state.IsFlagged || next.IsFlagged).Minimum + next.Add;
				}
			}

			/// <summary>
			/// Like SetCursorPosition without the hyphen, but it subtracts next.Add. UpdatePosition
			/// uses it to measure each break back from the run's end.
			/// </summary>
			public double GetCursorOffset(BreakPoint breakPoint, LineState next)
			{
				return this.state.Add + ExtentRange.Combine(this.state.Space, next.Space, this.state.IsFlagged || next.IsFlagged).Minimum - next.Add;
			}
		}
		#endregion
		/// <summary>
		/// Its box holds the run's inline size; a reversed-direction node uses the Start slot
		/// instead of End.
		/// </summary>
		private LayoutBox layoutBox;
		private FoElement element;
		/// <summary>
		/// The spacing ratio the box size was measured at. FillLine sets -1, and AdjustLength moves
		/// it to the line's ratio.
		/// </summary>
		private double adjustment;
		private FlowNode parent;
		protected RunCollection runs;

		private RegionSet edges;
		private BlockLayout layout;
		/// <summary>
		/// The edge spacings from FillLine or Split. SetEdge turns them into edges and may drop
		/// them as conditional.
		/// </summary>
		private ExtentRange startSpace;
		private ExtentRange endSpace;
		private BidiDirection direction;
		/// <summary>
		/// Inline position of the run's start within the parent line, set by FillLine.
		/// </summary>
		private double offset;
		private bool flagged;
		private ExtentRange letterSpacing;
		private ExtentRange wordSpacing;
		private double spaceWidth;
		/// <summary>
		/// Set only by MeasureBounds.
		/// </summary>
		private BaselineTable baselines;

		/// <summary>
		/// The run starts empty (0..-1) until FillLine sets its range. The direction is inherited,
		/// but the element's BidiOverride replaces it when the value is below 5. A direction that
		/// cannot be resolved logs a warning and falls back to the parent's direction. Only a node
		/// whose direction differs from its parent's gets a real LayoutBox of its own.
		/// </summary>
		public Text(FlowNode parentNode, FoElement source, CharacterBuffer characters, FormattingState state)
		{
			this.parent = parentNode;
			this.element = source;
			this.runs = new RunCollection(characters, 0, -1);
			this.layout = new BlockLayout(this, state);
			this.direction = this.parent.Direction;
			this.letterSpacing = this.layout.LetterSpacing;
			if((byte)element.BidiOverride < 5)
			{
				Alignment2 bidiOverride = (Alignment2)element.BidiOverride;
				if(bidiOverride != this.direction.Kind)
				{
					this.direction = BidiDirection.Resolve(bidiOverride, this.direction.Base);
				}
				if(this.direction == null)
				{
					state.Log.Warnings.Add(new Warning("Invalid bidi-direction.", "FO", ElementInfo.Create(element)));
					this.direction = this.parent.Direction;
				}
			}
			if(this.direction == this.parent.Direction)
			{
				this.layoutBox = LayoutBox.CreateEmpty();
			}
			else
			{
				this.layoutBox = LayoutBox.Create(this, null);
			}
			this.edges = new RegionSet(this.parent.Direction);
		}

		/// <summary>
		/// Walks glyphs from position.Index up to the element's end while the builder adds up
		/// length. Each break opportunity after the first glyph gets a BreakPoint holding a Cursor
		/// snapshot. When the break list reports Stop, the run hyphenates the last word and retries
		/// once, forces an overflowing first word, or backs up to the last break that fit. It then
		/// sets the run range, position.Index, box size, edges, offset and the closing break.
		/// </summary>
		private void FillLine(ContentContext context, Position position, float limit, bool hyphenate, bool forceBreak)
		{
			if(position.IsValid())
			{
				int index = this.runs.startIndex = position.Index;
				// Reuses the last open break: this node becomes its Next if it has none; with no
				// break yet, a new one is added.
				BreakPoint breakPoint = context.Breaks.Last;
				if(breakPoint == null)
				{
					breakPoint = context.Breaks.Add(context.Break, null, this);
				}
				else if(breakPoint.Next == null)
				{
					breakPoint.Next = this;
				}
				breakPoint.Position = (this.offset = context.Current.GetLength(-1)) + context.PendingSpace.Add - (context.PendingSpace.IsFlagged && context.PendingSpace.Space.IsConditional ? 0 : context.PendingSpace.Space.Minimum);
				breakPoint.Info = context.Characters[index].Break;
				// In a reversed run the builder measures from the line start and the cursor state
				// from the current position; the usual case is the reverse.
				bool reversed = !(this.direction == this.parent.Direction);
				LineState startState = new LineState(reversed ? context.Current : context.LineStart);
				LineState cursorState = new LineState(reversed ? context.LineStart : context.Current);
				LineBuilder builder = new LineBuilder(this, reversed ? context.LineStart : context.Current, this.direction.IsRightToLeft, -1);
				int lastBreak = index;
				LineBuilder savedBuilder = new LineBuilder(builder);
				bool canHyphenate = hyphenate;
				int end = this.element.EndIndex + 2;
				for(; index < end; index++)
				{
					CharacterBuffer.Glyph glyph = context.Characters[index];
					// No break is offered before the run's first glyph.
					if(glyph.IsBreakOpportunity(limit, hyphenate) && index > position.Index)
					{
						BreakPoint cursorBreak = context.Breaks.Add(glyph.Break, null, null);
						cursorBreak.Previous = cursorBreak.Next = new Cursor(index, this, builder, cursorState);
						builder.SetCursorPosition(cursorBreak, startState);
						// Stop means the width just set by SetCursorPosition does not fit.
						if(context.Breaks.Stop)
						{
							if(canHyphenate)
							{
								// Hyphenation happens once: the break is undone, the word from
								// lastBreak to the glyph before index is hyphenated, and the scan
								// restarts at lastBreak (the loop's ++ brings it back from
								// lastBreak - 1). The restored builder does not receive the
								// overflowing glyph.
								context.Breaks.Rollback();
								context.Characters.Hyphenate(lastBreak, index - 1);
								index = lastBreak - 1;
								builder = savedBuilder.Clone();
								glyph = CharacterBuffer.Glyph.Empty;
								canHyphenate = false;
							}
							else
							{
								// Nothing fit yet and a break is forced. The scan repeats from the
								// start with no width limit and always accepts the first break
								// even if it overflows. After that it stops at the first overflow,
								// keeping the last break reached, or it runs to the end if there
								// is no later break.
								if(forceBreak && lastBreak == position.Index)
								{
									index = lastBreak;
									builder = savedBuilder.Clone();
									limit = float.PositiveInfinity;
									for(; index < end; index++)
									{
										glyph = context.Characters[index];
										if(glyph.IsBreakOpportunity(limit, hyphenate) && index > lastBreak)
										{
											builder.SetCursorPosition(cursorBreak, startState);
											if(context.Breaks.Stop && lastBreak != position.Index)
											{
												break;
											}
											lastBreak = index;
											savedBuilder = builder.Clone();
										}
										if(index < end - 1)
										{
											builder.Add(glyph);
										}
									}
									if(lastBreak != position.Index)
									{
										index = lastBreak;
										builder = savedBuilder.Clone();
									}
									cursorBreak.Previous = cursorBreak.Next = new Cursor(index, this, builder, cursorState);
									break;
								}
								// Breaking at a glyph that needs a hyphen appends the hyphen as
								// the run's trailing glyph.
								if(context.Characters[lastBreak].NeedsHyphen)
								{
									this.runs.trailingRun = context.Characters.CreateHyphen(lastBreak, this.layout.Context2.Resources, this.element.Language);
								}
								index = lastBreak;
								builder = savedBuilder.Clone();
								break;
							}
						}
						else
						{
							// A break whose Flags equal 3 ends the run here unless the context is
							// measuring; Format reports that flag value as ForcedBreak.
							if(glyph.Break.Flags == 3 && index != position.Index && !context.IsMeasuring)
							{
								break;
							}
							// Remembers the last break that fit and a builder snapshot to fall
							// back to.
							lastBreak = index;
							savedBuilder = builder.Clone();
						}
					}
					if(index < end - 1)
					{
						builder.Add(glyph);
					}
				}
				bool atEnd;
				// When the scan reached the end, index steps back to EndIndex + 1, so the run ends
				// at the element's last character.
				if(atEnd = index >= end)
				{
					index--;
				}
				if(lastBreak >= end - 1)
				{
					atEnd = false;
				}
				builder.End();
				position.Index = index;
				// The glyph at index starts the next piece, so the run stops just before it.
				this.runs.endIndex = index - 1;
				// A reversed run puts its length in the box's Start slot and swaps the start and
				// end edges.
				if(reversed)
				{
					this.layoutBox.SetBox(FormattingContext.Create(this.direction, 0, 0, builder.GetOffset(cursorState, -1), 0), this);
					this.edges.Start = Edge.Create(this.startSpace = builder.EndExtent);
					this.edges.End = Edge.Create(this.endSpace = builder.StartExtent);
				}
				else
				{
					this.layoutBox.SetBox(FormattingContext.Create(this.direction, 0, 0, 0, builder.GetOffset(cursorState, -1)), this);
					this.edges.Start = Edge.Create(this.startSpace = builder.StartExtent);
					this.edges.End = Edge.Create(this.endSpace = builder.EndExtent);
				}
				// The box holds the run with its spaces at their minimum, the ratio it was measured
				// at; AdjustLength moves it to the line's ratio.
				this.adjustment = -1;
				// Replaces the earlier offset with the current length plus the minimum combined
				// spacing into the run's start edge.
				this.offset = context.Current.Add + ExtentRange.Combine(context.Current.Space, this.startSpace, context.Current.IsFlagged).Minimum;
				BreakPoint endBreak;
				// With no inner break (the last break still points at this node) or at the end, a
				// new closing break is added. Otherwise the last cursor break is turned into the
				// closing one.
				if(context.Breaks.Last.Next == this || atEnd)
				{
					endBreak = context.Breaks.Add(context.Break, this, null);
				}
				else
				{
					endBreak = context.Breaks.Last;
					endBreak.Previous = this;
					endBreak.Next = null;
				}
				endBreak.Info = context.Characters[index].Break;
			}
		}

		/// <summary>
		/// Paints each non-space glyph's box, either its half-box or its full box, as a rectangle
		/// at the glyph's place. It walks the runs again with a builder at the current adjustment
		/// to find each glyph's end offset, rotates boxes by a quarter turn per Level, and shifts
		/// them along the block axis by the baseline difference.
		/// </summary>
		public void Render(DoublePoint origin, PageBase page, bool glyphBoxes)
		{
			origin -= this.direction.InlineAxis * this.layoutBox.Box.Start;
			LineState state = new LineState(0, false, ExtentRange.None);
			LineBuilder builder = new LineBuilder(this, state, this.direction.IsRightToLeft, this.adjustment);
			foreach(CharacterBuffer.Glyph glyph in this.runs)
			{
				builder.Add(glyph);
				if(glyph.CharCode != 32)
				{
					GlyphBox box = glyph.Font.Metrics[glyph.GlyphIndex];
					FormattingContext halfBox = FormattingContext.Create(box.HalfWidthLeft * glyph.Size, box.HalfWidthRight * glyph.Size, box.HalfHeightBottom * glyph.Size, box.HalfHeightTop * glyph.Size, this.direction).Clone(this.direction, 90 * -glyph.Level);
					FontAnchor anchor = glyph.GetBaseline(Axis.Default, this.direction);
					double shift = this.baselines[anchor] - glyph.GetBaselineOffset(this.baselines.Dominant, Axis.Default, this.direction);
					// The builder offset is the glyph's end, so subtracting halfBox.End moves the
					// point back inside the glyph.
					DoublePoint point = origin + this.direction.InlineAxis * (-halfBox.End + builder.GetOffset(state, this.adjustment)) - this.direction.BlockAxis * shift;
					FormattingContext glyphBox = FormattingContext.Create(box.Left * glyph.Size, box.Right * glyph.Size, box.Bottom * glyph.Size, box.Top * glyph.Size, this.direction).Clone(this.direction, 90 * -glyph.Level);
					if(glyphBoxes)
					{
						page.ContentElement.Rectangle(halfBox.GetBounds(point)).PaintPath(PageOptions2.Printable);
					}
					else
					{
						page.ContentElement.Rectangle(glyphBox.GetBounds(point)).PaintPath(PageOptions2.Printable);
					}
				}
			}
		}

		public CharacterBuffer Characters
		{
			get
			{
				return this.runs.Characters;
			}
		}

		public void SetLayoutSize(BaselineTable table, double ascent, double descent)
		{
		}

		/// <summary>
		/// Stores the line's baseline table and finds the largest ascent and descent of the run's
		/// glyphs, each shifted to the dominant baseline. Glyphs with NaN metrics are skipped. In
		/// mode 1 the caller's ascent and descent also take baselineShift into account. The
		/// unshifted maxima are stored in layoutBox.
		/// </summary>
		public void MeasureBounds(Alignment alignment, ref double ascent, ref double descent, ref double before, ref double after, ref double leading, double lineHeight, double baselineShift, int mode)
		{
			this.baselines = alignment.Baselines;
			Axis axis = Axis.Default;
			FontAnchor dominant = this.baselines.Dominant;
			double maxAscent = 0;
			double maxDescent = 0;
			bool horizontal = this.direction.IsHorizontal;
			foreach(CharacterBuffer.Glyph glyph in this.runs)
			{
				FontAnchor anchor = glyph.GetBaseline(axis, this.direction);
				double shift = this.baselines[anchor] - glyph.GetBaselineOffset(dominant, axis, this.direction);
				GlyphBox box = glyph.Font.Metrics[glyph.GlyphIndex];
				if(box.IsNaN)
					continue;
				// Unrotated glyphs in horizontal text use the box directly. Otherwise the unscaled
				// box is rotated first and then scaled by size.
				if(glyph.Level == 0 && horizontal != false)
				{
					maxAscent = Math.Max(maxAscent, box.Top * glyph.Size + shift);
					maxDescent = Math.Max(maxDescent, box.Bottom * glyph.Size - shift);
				}
				else
				{
					FormattingContext rotated = FormattingContext.Create(box.Left, box.Right, box.Bottom, box.Top, this.direction).Clone(this.direction, 90 * -glyph.Level);
					maxAscent = Math.Max(maxAscent, rotated.Ascent * glyph.Size + shift);
					maxDescent = Math.Max(maxDescent, rotated.Descent * glyph.Size - shift);
				}
			}
			if(mode == 1)
			{
				ascent = Math.Max(maxAscent + baselineShift, ascent);
				descent = Math.Max(maxDescent - baselineShift, descent);
			}
			else
			{
				ascent = Math.Max(maxAscent, ascent);
				descent = Math.Max(maxDescent, descent);
			}
			this.layoutBox.Ascent = maxAscent;
			this.layoutBox.Descent = maxDescent;
		}
		/// <summary>
		/// Alignments 1 and 4 use the stored ascent and descent with baselineShift, which mode 2
		/// drops. Alignment 2 changes nothing. Alignment 3 adds half the spare line height to both.
		/// Example: line height 14 and block dimension 10 give a center of 2.
		/// </summary>
		public void ApplyBaseline(BaselineTable table, ref double ascent, ref double descent, int alignment, int mode, double baselineShift)
		{
			switch(alignment)
			{
				case 1:
				case 4:
					if(mode == 2)
					{
						baselineShift = 0;
					}
					ascent = Math.Max(ascent, this.layoutBox.Ascent + baselineShift);
					descent = Math.Max(descent, this.layoutBox.Descent - baselineShift);
					break;
				case 2:
					break;
				case 3:
					double center = (this.layout.LineHeight.ToDouble(-1) - this.layoutBox.Box.BlockProgressionDimension) / 2;
					if(mode == 2)
					{
						baselineShift = 0;
					}
					ascent = Math.Max(ascent, this.layoutBox.Ascent + baselineShift + center);
					descent = Math.Max(descent, this.layoutBox.Descent - baselineShift + center);
					break;
			}
		}

		public void Arrange(BreakList lines)
		{
		}

		/// <summary>
		/// With perGlyph set, returns one BoxInfo per visible non-space glyph: its half-box moved
		/// to the glyph's inline place, its own baseline table, and its shift from the line's
		/// dominant baseline. Otherwise it returns a single box for the whole run with no shift.
		/// </summary>
		public System.Collections.ArrayList GetCharacterBoxes(bool perGlyph)
		{
			if(perGlyph)
			{
				LineState state = new LineState(0, false, ExtentRange.None);
				LineBuilder builder = new LineBuilder(this, state, this.direction.IsRightToLeft, this.adjustment);
				Axis axis = Axis.Default;
				FontAnchor dominant = this.baselines.Dominant;
				System.Collections.ArrayList boxes = new System.Collections.ArrayList();
				BoxInfo info;
				foreach(CharacterBuffer.Glyph glyph in this.runs)
				{
					builder.Add(glyph);
					if(glyph.CharCode != 32)
					{
						info = default(BoxInfo);
						GlyphBox box = glyph.Font.Metrics[glyph.GlyphIndex];
						info.Bounds = FormattingContext.Create(box.HalfWidthLeft * glyph.Size, box.HalfWidthRight * glyph.Size, box.HalfHeightBottom * glyph.Size, box.HalfHeightTop * glyph.Size, this.direction).Clone(this.direction, 90 * glyph.Level);
						// Moves the box from the glyph's own origin to its place on the line. The
						// builder offset is the glyph's end, measured from the run's box start.
						double shift = -this.layoutBox.Box.Start - info.Bounds.End + builder.GetOffset(state, this.adjustment);
						info.Bounds.Start -= shift;
						info.Bounds.End += shift;
						FontAnchor anchor = glyph.GetBaseline(axis, this.direction);
						info.Baselines = new BaselineTable(new Orientation(90 * glyph.Level, this.direction), glyph.Font.Metrics, anchor, glyph.Size);
						info.Shift = this.baselines[anchor] - glyph.GetBaselineOffset(dominant, axis, this.direction) + info.Baselines.BaselineShift;
						boxes.Add(info);
					}
				}
				return boxes;
			}
			else
			{
				BoxInfo info;
				info = default(BoxInfo);
				info.Bounds = this.layoutBox.Box;
				info.Shift = 0;
				info.Baselines = this.baselines;
				ArrayList boxes = new ArrayList();
				boxes.Add(info);
				return boxes;
			}
		}

		/// <summary>
		/// Opens a drawing element spanning the run, with endpoints ordered by sign, and moves
		/// position to the run's start. A reversed run flips sign. Unless drawing is selectable or
		/// hidden, it reports each word between spaces as a span to AddWord.
		/// </summary>
		public void Draw(DrawingContext drawing, double position, double sign, double lineHeight)
		{
			if(sign > 0)
			{
				drawing.BeginElement(this.element, position + this.offset - this.layoutBox.StartBox.Start, this.edges.Start.Length, position + this.offset + this.layoutBox.StartBox.End, this.edges.End.Length, lineHeight, true, this.direction.IsRightToLeft);
			}
			else
			{
				drawing.BeginElement(this.element, position - this.offset - this.layoutBox.StartBox.End, this.edges.End.Length, position - this.offset + this.layoutBox.StartBox.Start, this.edges.Start.Length, lineHeight, true, this.direction.IsRightToLeft);
			}
			if(this.direction == this.parent.Direction)
			{
				position += sign * (this.offset - this.layoutBox.Start);
			}
			else
			{
				position += sign * (this.offset + this.layoutBox.Start);
				sign = -sign;
			}
			if(!drawing.IsSelectable && !drawing.IsHidden)
			{
				double wordStart = -1;
				LineState state = new LineState(0, false, ExtentRange.None);
				LineBuilder builder = new LineBuilder(this, state, this.direction.IsRightToLeft, this.adjustment);
				foreach(CharacterBuffer.Glyph glyph in this.runs)
				{
					if(glyph.CharCode == 32)
					{
						if(wordStart >= 0)
						{
							drawing.AddWord(wordStart * sign + position, builder.GetOffset(state, this.adjustment) * sign + position);
							wordStart = -1;
						}
						builder.Add(glyph);
					}
					else
					{
						builder.Add(glyph);
						if(wordStart < 0)
						{
							// The builder offset already includes this glyph, so its width is
							// subtracted to get the word's start.
							wordStart = builder.GetOffset(state, this.adjustment) - glyph.Width(this.direction.IsRightToLeft);
						}
					}
				}
				if(wordStart >= 0)
				{
					drawing.AddWord(wordStart * sign + position, builder.GetOffset(state, this.adjustment) * sign + position);
				}
			}
			drawing.EndElement(this.element);
		}

		public virtual double Clear
		{
			get
			{
				return 0;
			}
			set
			{
			}
		}

		/// <summary>
		/// Gives the line coordinate of this node's start or end edge, merging break info from the
		/// first glyph or from the glyph after the run. It works on a copy of state so the caller's
		/// LineState is unchanged. When measuring at the end edge, it walks the break list backward
		/// to this node's cursor breaks and sets each one's Position.
		/// </summary>
		public void UpdatePosition(LineState state, ref BreakInfo info, bool mergeBreak, ref double value, bool atStart, ContentContext context)
		{
			if(atStart)
			{
				if(mergeBreak && !this.runs.IsEmpty)
				{
					info.Merge(ref this.runs.Characters[this.runs.startIndex].Break);
				}
				state = new LineState(state);
				state.AppendSpace(this.startSpace);
				// Start edge: offset plus pending add, less the resolved pending space.
				value = this.offset + state.Add - state.ResolveSpace(-1);
			}
			else
			{
				if(mergeBreak && !this.runs.IsEmpty)
				{
					info.Merge(ref this.runs.Characters[this.runs.endIndex + 1].Break);
				}
				LineState endState = new LineState(state);
				endState.AppendSpace(this.endSpace);
				if(this.runs.IsEmpty)
				{
					value = this.offset + endState.Add + endState.ResolveSpace(-1);
				}
				else
				{
					// End edge: the run's inline size plus the trailing spacing; an empty run
					// contributes no size.
					value = this.offset + this.layoutBox.Box.InlineProgressionDimension + endState.Add + endState.ResolveSpace(-1);
				}
				if(context.IsMeasuring)
				{
					LineBuilder builder = new LineBuilder(this, state, this.direction.IsRightToLeft, -1);
					int index = this.runs.EndIndex;
					int breakIndex = context.Breaks.Count - 1;
					LineState lineEnd = new LineState(context.LineEnd);
					lineEnd.Add += this.offset;
					for(; breakIndex >= 0; breakIndex--)
					{
						if(context.Breaks[breakIndex].Next is Cursor)
						{
							BreakPoint breakPoint;
							Cursor cursor;
							if(((Cursor)context.Breaks[breakIndex].Next).Parent == this)
							{
								// Handles consecutive cursor breaks of this node from last to
								// first. Glyphs are added backward from the run's end down to each
								// cursor's index, and the break's Position is the end value minus
								// that trailing length.
								while((breakPoint = context.Breaks[breakIndex]).Next is Cursor)
								{
									for(cursor = (Cursor)breakPoint.Previous; index >= cursor.Index; index--)
									{
										builder.Add(this.runs.Characters[index]);
									}
									breakPoint.Position = value - builder.GetCursorOffset(breakPoint, lineEnd);
									breakIndex--;
								}
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Drops an edge's spacing when the line state is flagged and that spacing is conditional;
		/// otherwise it restores the stored spacing.
		/// </summary>
		public void SetEdge(LineState state, bool atStart)
		{
			if(atStart)
			{
				if(state.IsFlagged && this.startSpace.IsConditional)
				{
					this.edges.Start = Edge.None;
				}
				else
				{
					this.edges.Start = Edge.Create(this.startSpace);
				}
			}
			else
			{
				if(state.IsFlagged && this.endSpace.IsConditional)
				{
					this.edges.End = Edge.None;
				}
				else
				{
					this.edges.End = Edge.Create(this.endSpace);
				}
			}
		}
		/// <summary>
		/// Only a Cursor can split a Text; any other break node returns null. The new Text takes
		/// the range from the cursor to the old end, starting from a clone of the full box. This
		/// node ends just before the cursor and is resized from the cursor's builder snapshot.
		/// </summary>
		public ISplittable Split(FlowNode breakNode, FlowNode next, int mode)
		{
			if(breakNode is Cursor)
			{
				Cursor cursor = (Cursor)breakNode;
				Text rest = new Text(this.parent, this.element, this.runs.Characters, this.layout.Context2);
				rest.LayoutBox.SetBox(this.layoutBox.Box.Clone(), rest);
				rest.runs.startIndex = cursor.Index;
				rest.runs.endIndex = this.runs.endIndex;
				cursor.lineBuilder.End();
				this.runs.endIndex = cursor.Index - 1;
				if(this.direction != this.parent.Direction)
				{
					// For a reversed direction the offset goes into the other slot and the edge
					// spacings swap, as in FillLine.
					this.layoutBox.SetBox(FormattingContext.Create(this.direction, 0, 0, cursor.lineBuilder.GetOffset(cursor.cursorOffset, -1), 0), this);
					this.edges.Start = Edge.Create(this.startSpace = cursor.lineBuilder.EndExtent);
					this.edges.End = Edge.Create(this.endSpace = cursor.lineBuilder.StartExtent);
				}
				else
				{
					this.layoutBox.SetBox(FormattingContext.Create(this.direction, 0, 0, 0, cursor.lineBuilder.GetOffset(cursor.cursorOffset, -1)), this);
					this.edges.Start = Edge.Create(this.startSpace = cursor.lineBuilder.StartExtent);
					this.edges.End = Edge.Create(this.endSpace = cursor.lineBuilder.EndExtent);
				}
				return rest;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Adds the run's minimum, optimum and maximum length to the first length slot.
		/// </summary>
		public void AddLength(LengthList lengths)
		{
			lengths[0] += this.GetLength();
		}

		/// <summary>
		/// Only pass 0 resizes, and only when the ratio changes. The box grows by the difference
		/// between the run's length at the new ratio and at the old one, in End or, for a reversed
		/// run, in Start. The change is returned so the caller can add it up.
		/// </summary>
		public double AdjustLength(double ratio, LengthList lengths, int pass)
		{
			if(this.adjustment != ratio && pass == 0)
			{
				LengthRange length = this.GetLength();
				double change = length.ToDouble(ratio) - length.ToDouble(this.adjustment);
				if(this.direction == this.parent.Direction)
				{
					this.layoutBox.End += change;
				}
				else
				{
					this.layoutBox.Start += change;
				}
				this.adjustment = ratio;
				return change;
			}
			return 0;
		}

		/// <summary>
		/// Sums glyph widths and counts spacing gaps, ignoring spaces before the first letter and
		/// after the last. Each letter adds one gap on each side and each space adds two. Example:
		/// "ab" gives 2 letter gaps; "a b" gives 1 space and 4 gaps. With higher word precedence
		/// only the space counts, with higher letter precedence only the 4 gaps count, and on a tie
		/// both count.
		/// </summary>
		private LengthRange GetLength()
		{
			bool first = true;
			int letterGaps = 0;
			int spaceGaps = 0;
			int spaces = 0;
			int gaps = 0;
			int pending = 0;
			double width = 0;
			bool reversed = this.direction.IsRightToLeft;
			foreach(CharacterBuffer.Glyph glyph in this.runs)
			{
				if(glyph.CharCode == 32)
				{
					gaps += 2;
					pending++;
					if(this.wordSpacing == null)
					{
						this.wordSpacing = this.layout.ResolveWordSpacing(this.spaceWidth = glyph.Width(reversed));
					}
				}
				else
				{
					gaps++;
					if(first)
					{
						// Gaps before the first letter belong to the edge, not the run, so they
						// are discarded.
						gaps = 0;
						pending = 0;
						first = false;
					}
					else
					{
						if(pending > 0)
						{
							spaceGaps += gaps;
						}
						else
						{
							letterGaps += gaps;
						}
						gaps = 0;
						spaces += pending;
						pending = 0;
					}
					width += glyph.Width(reversed);
					gaps++;
				}
			}
			if(spaces > 0)
			{
				if(this.wordSpacing.Precedence > this.letterSpacing.Precedence)
				{
					spaceGaps = 0;
				}
				else if(this.wordSpacing.Precedence < this.letterSpacing.Precedence)
				{
					spaces = 0;
				}
			}
			letterGaps += spaceGaps;
			// wordSpacing is still null only if no space was met, in which case spaces is 0.
			ExtentRange spacing = this.wordSpacing == null ? ExtentRange.None : this.wordSpacing;
			return new LengthRange(width + spacing.Minimum * spaces + this.letterSpacing.Minimum * letterGaps, width + spacing.Optimum * spaces + this.letterSpacing.Optimum * letterGaps, width + spacing.Maximum * spaces + this.letterSpacing.Maximum * letterGaps);
		}

		/// <summary>
		/// Ignores its parameters. True when every enumerated glyph is a space, and also for an
		/// empty run.
		/// </summary>
		public bool IsBlank(bool conditional, ExtentRange space, bool atStart)
		{
			foreach(CharacterBuffer.Glyph glyph in this.runs)
			{
				if(glyph.CharCode != 32)
					return false;
			}
			return true;
		}

		public bool IsFlagged
		{
			get
			{
				return this.flagged;
			}
			set
			{
				this.flagged = value;
			}
		}
		/// <summary>
		/// The same offset that FillLine sets and Draw, Process and the box conversions read.
		/// </summary>
		public double Offset
		{
			get
			{
				return this.offset;
			}
			set
			{
				this.offset = value;
			}
		}

		public FlowNode Parent
		{
			get
			{
				return this.parent;
			}
			set
			{
				this.parent = value;
			}
		}

		public INodeTraits Traits
		{
			get
			{
				return Placements.Normal;
			}
		}

		public QualifiedName Name
		{
			get
			{
				return NodeKinds.Text;
			}
		}

		public BidiDirection Direction
		{
			get
			{
				return this.direction;
			}
		}

		public bool IsAnonymous
		{
			get
			{
				return false;
			}
		}
		public bool IsFinal
		{
			get
			{
				return false;
			}
		}
		public bool IsComplete
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// True when the run begins at the element's first character. GetPosition then returns
		/// null.
		/// </summary>
		public bool AtLineStart
		{
			get
			{
				return this.runs.StartIndex == this.element.StartIndex;
			}
		}

		/// <summary>
		/// True when the run reaches the element's last character, as FillLine leaves it after
		/// scanning to the end.
		/// </summary>
		public bool AtLineEnd
		{
			get
			{
				return this.runs.EndIndex == this.element.EndIndex;
			}
		}

		public RegionSet Edges
		{
			get
			{
				return this.edges;
			}
		}

		public FormattingContext StartBox
		{
			get
			{
				return this.layoutBox.StartBox;
			}
		}

		public FormattingContext Box
		{
			get
			{
				return this.layoutBox.Box;
			}
		}
		public LayoutBox LayoutBox
		{
			get
			{
				return this.layoutBox;
			}
		}

		public FoElement SourceElement
		{
			get
			{
				return this.element;
			}
		}

		public FormattingContext ContentBox
		{
			get
			{
				return this.layoutBox.Box;
			}
		}
		public BlockLayout LayoutContext
		{
			get
			{
				return this.layout;
			}
		}

		/// <summary>
		/// No position is returned at the element's start; otherwise the run can be laid out again
		/// from its first index.
		/// </summary>
		public BlockObject GetPosition(ContentContext context, BlockObject parentPosition)
		{
			if(this.AtLineStart)
			{
				return null;
			}
			return new Position(this.element, this.runs.StartIndex);
		}

		/// <summary>
		/// Fills the line with no width limit and the context's hyphenation setting. A break is
		/// forced only when the line has no content yet. Reaching the element's end completes the
		/// formatting state, and the result is Complete unless the break list stopped. Otherwise
		/// the glyph at the new position decides between ForcedBreak (flags 3) and Break. An
		/// invalid start is skipped to its end and gives Complete with no content.
		/// </summary>
		public FormatResult Format(ContentContext context, BlockObject start)
		{
			Position position = start as Position;
			if(position != null && position.IsValid())
			{
				this.FillLine(context, position, float.MaxValue, context.Hyphenate, !context.HasLineContent);
				if(this.AtLineEnd)
				{
					this.layout.Context2.Complete();
				}
				if(this.AtLineEnd && !context.Breaks.Stop)
				{
					return FormatResult.Create(!this.runs.IsEmpty, FormatStatus.Complete);
				}
				CharacterBuffer.Glyph glyph = context.Characters[position.Index];
				byte flags = glyph.Break.Flags;
				if(flags == 3)
				{
					return FormatResult.Create(true, FormatStatus.ForcedBreak);
				}
				else
				{
					return FormatResult.Create(!this.runs.IsEmpty, FormatStatus.Break);
				}
			}
			do
			{
				start.SkipToEnd();
			} while(start.IsValid());
			return FormatResult.Create(false, FormatStatus.Complete);
		}

		public bool Flow(ContentContext context, bool force)
		{
			return FlowHelper.Flow(this, context, force);
		}

		/// <summary>
		/// Runs FillLine with either no width limit or a negative infinite one, and always
		/// hyphenates. It then walks the run backward and gives each cursor break added by this
		/// call a Position measured from the line end. Count - 2 skips the closing break that
		/// FillLine just added. It returns whether the run has content and always skips start to
		/// its end.
		/// </summary>
		public bool Width(ContentContext context, BlockObject start, bool unlimited)
		{
			bool retVal = true;
			Position position = start as Position;
			if(position != null && position.IsValid())
			{
				int firstBreak = context.Breaks.Count;
				this.FillLine(context, position, unlimited ? float.MaxValue : float.NegativeInfinity, true, false);
				BreakList.Indexed breaks = context.Breaks as BreakList.Indexed;
				int breakIndex = context.Breaks.Count - 2;
				LineState state = new LineState(0, false, ExtentRange.None);
				LineBuilder builder = new LineBuilder(this, state, this.direction.IsRightToLeft, -1);
				BreakPoint breakPoint = null;
				for(int i = this.runs.EndIndex; i >= this.runs.StartIndex && breakIndex >= firstBreak; i--)
				{
					CharacterBuffer.Glyph glyph = context.Characters[i];
					builder.Add(glyph);
					if(breakPoint == null)
					{
						breakPoint = breaks[breakIndex];
					}
					if(i == ((Cursor)breakPoint.Previous).Index)
					{
						// The run's end, less the trailing length up to this cursor and the
						// minimum spacing into the line end, plus the line end's add. The end-side
						// extent depends on the direction.
						breakPoint.Position = this.offset + this.layoutBox.Box.InlineProgressionDimension - builder.GetOffset(state, this.adjustment) - ExtentRange.Combine(this.direction == this.parent.Direction ? builder.EndExtent : builder.StartExtent, context.LineEnd.Space, context.LineEnd.IsFlagged).Minimum + context.LineEnd.Add;
						breakIndex--;
						breakPoint = null;
					}
				}

				retVal = !this.runs.IsEmpty;
			}
			else
			{
				retVal = false;
			}
			do
			{
				start.SkipToEnd();
			} while(start.IsValid());
			return retVal;
		}

		public void Process(ILayoutVisitor visitor, DoublePoint origin)
		{
			// Moves origin to the run's start relative to the parent's box, along the parent's
			// inline axis.
			origin += (this.offset - this.parent.Box.Start) * this.parent.Direction.InlineAxis;
			visitor.Enter(this, origin);
		}

		/// <summary>
		/// Each text shadow whose offsets resolve to numbers is drawn before the main text, with
		/// its y offset negated. The glyphs are then drawn in the element's color.
		/// </summary>
		public void ProcessAttributes(BackgroundPainter painter, DoublePoint origin)
		{
			FontFamilyValue shadows = this.element[FoNames.TextShadow] as FontFamilyValue;
			if(shadows != null)
			{
				foreach(IXmlAttribute attribute in shadows.Items)
				{
					ShadowValue shadow = (ShadowValue)attribute;
					NumericAttribute length = shadow[ShadowValue.OffsetX].Apply(this.layout, double.NaN);
					double offsetX = length.Measure();
					double offsetY = shadow[ShadowValue.OffsetY].Apply(this.layout, double.NaN).Measure();
					if(!double.IsNaN(offsetX) && !double.IsNaN(offsetY))
					{
						RenderGlyphs(painter.Area, origin + new DoublePoint(offsetX, -offsetY), shadow[ShadowValue.Color] as ColorValue);
					}
				}
			}
			RenderGlyphs(painter.Area, origin, this.element[FoNames.Color].Convert(this.layout) as ColorValue);
		}

		/// <summary>
		/// Sets the fill color when one is given, then writes the run's visible glyphs through a
		/// LineWriter that uses the run's spacing and adjustment. Spaces before the first letter
		/// are skipped, and the writer starts at the first non-space glyph. A hyphen is appended
		/// when the glyph after the run needs one and IsLastInFlow allows it. The writer is flushed
		/// only if it was started.
		/// </summary>
		private void RenderGlyphs(PageBase area, DoublePoint origin, ColorValue color)
		{
			if(area != null)
			{
				if(color != null)
				{
					area.ContentElement.SetFillColor(color.Create(area.ContentElement.Parent.Document.Resources));
				}
				origin -= this.direction.InlineAxis * this.layoutBox.Box.Start;
				LineWriter writer = LineWriter.Create(area.ContentElement, wordSpacing, this.letterSpacing, this.spaceWidth, this.adjustment);
				Axis axis = Axis.Default;
				FontAnchor dominant = this.baselines.Dominant;
				bool first = true;
				for(int i = this.runs.startIndex; i <= this.runs.endIndex; i++)
				{
					CharacterBuffer.Glyph glyph = this.runs.Characters[i];
					if(glyph.IsVisible())
					{
						if(glyph.CharCode == 32)
						{
							if(first)
							{
								continue;
							}
						}
						else if(first)
						{
							writer.Begin(this.direction, origin);
							first = false;
						}
						double shift = this.baselines[glyph.GetBaseline(axis, this.direction)] - glyph.GetBaselineOffset(dominant, axis, this.direction);
						writer.Append(glyph.CharCode, glyph.GlyphIndex, glyph.Level, glyph.Font, glyph.Size, glyph.Scale, shift);
					}
				}
				if(this.runs.Characters[this.runs.EndIndex + 1].NeedsHyphen && this.IsLastInFlow())
				{
					CharacterBuffer.Glyph hyphen;
					hyphen = this.runs.Characters.CreateHyphen(this.runs.EndIndex, area.ContentElement.Parent.Document.Resources, this.element.Language);
					FontAnchor anchor = hyphen.GetBaseline(axis, this.direction);
					double shift = this.baselines[anchor] - hyphen.GetBaselineOffset(dominant, axis, this.direction);
					if(hyphen.IsVisible())
					{
						writer.Append(hyphen.CharCode, hyphen.GlyphIndex, hyphen.Level, hyphen.Font, hyphen.Size, hyphen.Scale, shift);
					}
				}
				if(!first)
				{
					writer.Flush();
				}
			}
		}

		/// <summary>
		/// True whenever the run stops before the element's end. Otherwise it climbs the parents
		/// and requires the node to be the last child at each level, checking the last row for a
		/// child table. The result is true on reaching a FlowRoot and false on any mismatch, on an
		/// empty child collection, or when there are no more parents.
		/// </summary>
		private bool IsLastInFlow()
		{
			if(!this.AtLineEnd)
			{
				return true;
			}
			FlowNode child = this;
			for(FlowNode node = this.parent; node != null; node = node.Parent)
			{
				ICollection children = node.Children;
				if(children == null || children.Count == 0)
				{
					return false;
				}
				if(children is IList && ((IList)children)[children.Count - 1] != child)
				{
					return false;
				}
				FlowRoot.ChildTable table = children as FlowRoot.ChildTable;
				if(table != null && table.Rows.Count > 0)
				{
					IList lastChildren = table[table.Rows.Count - 1].Children;
					return lastChildren != null && lastChildren.Count > 0 && lastChildren[lastChildren.Count - 1] == child;
				}
				if(node is FlowRoot)
				{
					return true;
				}
				child = node;
			}
			return false;
		}

		public void Clear2(ClearancePainter painter, DoublePoint origin)
		{
		}

		public System.Collections.ICollection Children
		{
			get
			{
				return null;
			}
		}

		public double FontSize
		{
			get
			{
				// Resolves the element's font size against the size of the environment's font.
				return this.element.GetFontSize(this.layout.Environment.Font.Size);
			}
		}

		public IFontFace Style
		{
			get
			{
				return this.element.Style;
			}
		}
		public int Depth
		{
			get
			{
				return 0;
			}
		}
		public NodeOwner Owner
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Moves a box from local to parent coordinates by the run's offset within the parent box.
		/// Example: offset 30 and parent start 10 add 20 to Start and take 20 from End. A reversed
		/// run converts the box to its own direction afterwards.
		/// </summary>
		public FormattingContext ToParentBox(FormattingContext box)
		{
			box = box.Clone();
			double shift = (this.offset - this.parent.Box.Start);
			box.Start += shift;
			box.End -= shift;
			if(this.direction != this.parent.Direction)
			{
				return box.Clone(this.direction);
			}
			return box;
		}
		/// <summary>
		/// The inverse of ToParentBox: it converts the direction first, then removes the same
		/// offset shift.
		/// </summary>
		public FormattingContext ToLocalBox(FormattingContext box)
		{
			box = box.Clone();
			if(this.direction != this.parent.Direction)
			{
				box = box.Clone(this.parent.Direction);
			}
			double shift = (this.offset - this.parent.Box.Start);
			box.Start -= shift;
			box.End += shift;
			return box;
		}
	}
}
