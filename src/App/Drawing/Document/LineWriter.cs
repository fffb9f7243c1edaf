/*
 * Draws a line of glyphs on a drawing canvas, using one of three writers that Create picks from
 * the word and letter spacing ranges. Callers call Begin with a direction and start point, then
 * Append each glyph, and emit pending output with Flush or SetCenter; Center reports the pen
 * position after the emitted runs. The buffered and justified writers gather consecutive glyphs
 * that share font, rotation, scale and spacing into an items array. They draw that run when an
 * incompatible glyph arrives and move the center by the run's advance. The graphics writer encodes
 * each glyph as a record in a GraphicsBuffer and adds a GraphicsBlock to the builder on Flush.
 */
using System;
using System.Collections;
using App.Core;
using Reader.Drawing;
using Core.Drawing.Document.Alt;
using Core.Drawing.Document.Alt.Graphics;
using App.Drawing.Charting;
using Xml.Layout.Spans;

using GraphicsBuffer = Core.Drawing.Document.Alt.Graphics.GraphicsBlock.GraphicsBuffer;
using Cursor = Core.Drawing.Document.Alt.Graphics.GraphicsBlock.GraphicsBuffer.Cursor;

namespace App.Drawing.Document {
	internal abstract class LineWriter {
		/// <summary>
		/// The nested writer classes read this private field directly, which nested types may do.
		/// </summary>
		private DrawingContext canvas;
		public abstract DoublePoint Center { get; }
		public abstract void SetCenter(DoublePoint point);
		public abstract void Begin(BidiDirection direction, DoublePoint start);//init
		/// <summary>
		/// The buffered and justified writers skip items whose index is 65535 when drawing and
		/// never merge a glyph onto one.
		/// </summary>
		public abstract void Append(int character, int index, byte rotation, 
			IFontFace source, double scale, double offset, double spacing);
		public abstract void Flush();
		/// <summary>
		/// Fixed, absent or all-zero spacing needs no per-space adjustment, so a constant-spacing
		/// writer is used; any other range goes to the justified writer, which resolves spacing per
		/// run of spaces.
		/// </summary>
		public static LineWriter Create(DrawingContext canvas, 
			ExtentRange wordSpacing, ExtentRange letterSpacing, double spaceWidth, double fontSize) {
			if((wordSpacing == null || wordSpacing.IsFixed || ExtentRange.IsNone(wordSpacing)) 
				&& (letterSpacing.IsFixed || ExtentRange.IsNone(letterSpacing) 
				|| letterSpacing.Maximum == 0 && letterSpacing.Optimum == 0 
				&& letterSpacing.Minimum == 0)) {
				// The canvas adds word spacing on top of the space glyph's own width, so that
				// width is subtracted: a word spacing of 5 with a space width of 3 gives 2.
				double wordSpace = (wordSpacing == null ? 0 : wordSpacing.ToDouble(fontSize)) 
					- spaceWidth;
				double letterSpace = letterSpacing.ToDouble(fontSize);
				if(canvas is AltGraphicsBuilder) {
					return new GraphicsLineWriter(canvas as AltGraphicsBuilder, letterSpace * 2, wordSpace);
				} else {
					// noWordSpacing is true only when the word spacing resolves exactly to the
					// space width; CanMerge then lets spaces in bitmap fonts stay inside a run.
					return new BufferedLineWriter(canvas, wordSpace, letterSpace * 2, wordSpace == 0);
				}
			} else {
				return new JustifiedLineWriter(canvas, wordSpacing, letterSpacing, fontSize, spaceWidth);
			}
		}
		public LineWriter(DrawingContext canvas) {
			this.canvas = canvas;
		}
		/// <summary>
		/// One appended glyph, holding its font, glyph index, quarter-turn rotation, scale, offset
		/// and block-axis spacing.
		/// </summary>
		struct LineItem {
			public int Character, Index;
			public byte Rotation;
			public IFontFace Source;
			public double Scale, Offset, Spacing;
			public double Width(bool vertical) {
				// Width is used when the vertical flag matches the rotation being odd, otherwise
				// Height: horizontal with rotation 0 uses Width, horizontal with rotation 1 uses
				// Height, and vertical with rotation 1 uses Width.
				if(!(vertical ^ !(Rotation % 2 == 0))) {
					return Scale * (Source.Metrics[Index].Width - Offset);
				} else {
					return Scale * (Source.Metrics[Index].Height - Offset);
				}
			}
		}
		/// <summary>
		/// Applies constant word and letter spacing through the canvas and draws each run of merged
		/// glyphs either as one text call or glyph by glyph.
		/// </summary>
		class BufferedLineWriter : LineWriter {
			double wordSpacing, letterSpacing;
			bool noWordSpacing;
			DoublePoint center;
			BidiDirection direction;
			/// <summary>
			/// Number of valid entries in items; Append and SetCenter reset it after a Flush, and
			/// Flush itself leaves it unchanged.
			/// </summary>
			int count = 0;
			/// <summary>
			/// The most recently appended glyph, compared against the next one in CanMerge; Flush
			/// reads its font, scale and rotation for the whole run.
			/// </summary>
			LineWriter.LineItem current;
			LineItem[] items = new LineWriter.LineItem[10];
			public BufferedLineWriter(DrawingContext canvas, double wordSpacing, double letterSpacing, 
				bool noWordSpacing) : base(canvas) {
					this.letterSpacing = letterSpacing;
					this.wordSpacing = wordSpacing;
					this.noWordSpacing = noWordSpacing;
			}
			private void Add(ref LineItem item) {
				if(count >= items.Length) {
					// Capacity grows from 10 to 21 to 43, so appends stay cheap on long runs.
					LineItem[] grown = new LineWriter.LineItem[items.Length * 2 + 1];
					items.CopyTo(grown, 0);
					items = grown;
				}
				items[count++] = item;
			}
			/// <summary>
			/// A glyph joins the current run only if the previous glyph is drawable, shares font,
			/// rotation, scale and spacing, and has zero offset.
			/// </summary>
			private bool CanMerge(IFontFace source, double scale, int rotation, double spacing) {
				if(current.Index == 65535 || current.Source != source 
					|| current.Rotation != rotation 
					|| current.Scale != scale || current.Offset != 0) return false;
				if(current.Spacing != spacing) return false;
				// When the previous glyph is a space in a font without outlines and word spacing
				// is nonzero, the run is broken at that space.
				if(current.Character == 32 && current.Source != null 
					&& !current.Source.HasOutlines 
					&& !noWordSpacing) return false;
				return true;
			}
			public override void Begin(BidiDirection direction, DoublePoint start) {
				this.direction = direction;
				center = start;
				// Spacing is set on the canvas once per line, because every run in this writer
				// uses the same values.
				canvas.SetWordSpacing(wordSpacing);
				canvas.SetCharacterSpacing(letterSpacing);
			}
			public override void Append(int character, int index, byte rotation, IFontFace source, double scale, double offset, double spacing) {
				bool merge = CanMerge(source, scale, rotation, spacing);
				if(!merge) {
					// The old run is drawn before count is cleared, so the new glyph starts a
					// fresh run.
					Flush();
					count = 0;
				}
				current.Character = character;
				current.Index = index;
				current.Rotation = rotation;
				current.Source = source;
				current.Scale = scale;
				current.Offset = offset;
				current.Spacing = spacing;
				Add(ref current);
			}
			public override void Flush() {
				// Before the first Append, current has no font, so Flush draws nothing.
				if(current.Source == null || current.Index == 65535) return;
				BidiDirection rotated = BidiDirection.Rotate(direction, 
					current.Rotation * 90);
				// This choice decides whether glyphs are positioned one by one or drawn as a
				// single text call, based on bold and the alignment kind of the rotated direction.
				bool positionEach;
				if(current.Source.IsBold) {
					positionEach = rotated.Kind != Alignment2.End;
				} else {
					positionEach = rotated.Kind != Alignment2.Start;
				}
				// The run is shifted back along the rotated block axis by its spacing value.
				DoublePoint origin = center - rotated.BlockAxis * current.Spacing;
				DoublePoint step = rotated.InlineAxis;
				double advance = 0;
				// For rotated runs, the canvas state is saved and a quarter-turn rotation about
				// the center is applied, then restored after drawing.
				if(current.Rotation != 0) {
					canvas.SaveState();
					canvas.SetTransform(AffineTransform.CreateRotationAbout(
						current.Rotation * Math.PI / 2, 
						center.X, center.Y));
				}
				if(positionEach) {
					ArrayList glyphs = new ArrayList(), characters = new ArrayList();
					// One-element lists are reused for each glyph, with slot 0 overwritten inside
					// the loop.
					glyphs.Add(current.Index);
					characters.Add(current.Character);
					for(int i = 0; i < count; i++) {
						LineItem item = items[i];
						if(item.Source != null && item.Index != 65535) {
							DoublePoint position;
							// Start and End kinds place the glyph at the running advance; other
							// kinds also add its width and scaled offset.
							switch(rotated.Kind) {
							case Alignment2.Start:
							case Alignment2.End:
								position = origin + step * advance;
								break;
							default:
								position = origin + step * (advance 
									+ item.Width(rotated.IsVertical) 
									+ item.Offset * item.Scale);
								break;
							}
							// Vertical non-bold glyphs are moved back by half their box, and
							// horizontal bold glyphs are moved forward by the same amounts.
							if(rotated.IsVertical && !current.Source.IsBold) {
								GlyphBox box = current.Source.Metrics[item.Index];
								position.Y -= box.HalfHeightTop * item.Scale;
								position.X -= box.HalfWidthLeft * item.Scale;
							}
							if(rotated.IsHorizontal && current.Source.IsBold) {
								GlyphBox box = current.Source.Metrics[item.Index];
								position.Y += box.HalfHeightTop * item.Scale;
								position.X += box.HalfWidthLeft * item.Scale;
							}
							glyphs[0] = item.Source.GetGlyphIndex(item.Index);
							characters[0] = item.Character;
							// Bitmap fonts the document does not support draw themselves through
							// DrawText; any other font goes through SetFont, MoveTo and ShowText.
							if(item.Source.HasBitmaps 
								&& !canvas.Parent.Document.IsSupported(item.Source)) {
								item.Source.DrawText(
									position.X, 
									position.Y, canvas, glyphs, characters, current.Scale);
							} else {
								canvas.SetFont(current.Source, current.Scale);
								canvas.MoveTo(position.X, position.Y);
								canvas.ShowText(glyphs, characters);
							}
							// A glyph 5 wide with letter spacing 1 adds 6; a space 3 wide with
							// word spacing 2 adds 1 + 2 + 3 = 6.
							if(item.Character != 32) {
								advance += letterSpacing + item.Width(direction.IsVertical);
							} else {
								advance += letterSpacing + wordSpacing 
									+ item.Width(direction.IsVertical);
							}
						}
					}
				} else {
					// The whole run goes out in one text call at origin, and the canvas spacing
					// set in Begin lays out the glyphs.
					ArrayList glyphs = new ArrayList(), characters = new ArrayList();
					for(int i = 0; i < count; i++) {
						LineItem item = items[i];
						if(item.Source != null && item.Index != 65535) {
							glyphs.Add(item.Source.GetGlyphIndex(item.Index));
							characters.Add(item.Character);
							if(item.Character != 32) {
								advance += letterSpacing 
									+ item.Width(direction.IsVertical);
							} else {
								advance += wordSpacing + letterSpacing 
									+ item.Width(direction.IsVertical);
							}
						}
					}
					if(current.Source.HasBitmaps && !canvas.Parent.Document.IsSupported(
						current.Source)) {
						current.Source.DrawText(origin.X, origin.Y, canvas, 
							glyphs, characters, current.Scale);
					} else {
						canvas.MoveTo(origin.X, origin.Y);
						canvas.SetFont(current.Source, current.Scale);
						canvas.ShowText(glyphs, characters);
					}
				}
				// The center moves along the unrotated line direction by the run's total advance.
				center += direction.InlineAxis * advance;
				if(current.Rotation != 0) {
					canvas.RestoreState();
				}
			}
			public override DoublePoint Center { 
				get {
					return center;
				}
			}
			/// <summary>
			/// Pending glyphs are drawn at the old position before the pen jumps.
			/// </summary>
			public override void SetCenter(DoublePoint point) {
				Flush();
				count = 0;
				center = point;
			}
		}
		/// <summary>
		/// Records glyphs into a GraphicsBuffer owned by an AltGraphicsBuilder instead of drawing
		/// them, and adds one GraphicsBlock per flushed run.
		/// </summary>
		class GraphicsLineWriter : LineWriter {
			AltGraphicsBuilder builder;
			GraphicsBuffer buffer = null;
			DoublePoint center;
			BidiDirection direction;
			double wordSpacing, letterSpacing, advance;
			Cursor cursor;
			byte rotation = 0;
			public GraphicsLineWriter(AltGraphicsBuilder canvas, 
				double letterSpacing, double wordSpacing) : base(canvas) {
				builder = canvas;
				buffer = new GraphicsBuffer(1);
				// The cursor writes records into the buffer it was built on, so the two are always
				// replaced together.
				cursor = new Cursor(buffer);
				this.letterSpacing = letterSpacing;
				this.wordSpacing = wordSpacing;
			}
			public override DoublePoint Center { 
				get {
					return center;
				}
			}
			public override void SetCenter(DoublePoint point) {
				Flush();
				center = point;
			}
			public override void Begin(BidiDirection direction, DoublePoint start) {
				center = start;
				this.direction = direction;
			}
			public override void Append(int character, int index, byte rotation, IFontFace source, double scale, double offset, double spacing) {
				// A block carries a single rotation, so a rotation change ends the current block
				// first.
				if(this.rotation != rotation && buffer.Count > 0) {
					Flush();
				}
				// Each Write call records in flags which fields the record holds, and EndRecord
				// stores the flags with it.
				byte flags = 0;
				cursor.WriteCharacter(ref flags, character);
				cursor.WriteIndex(ref flags, index);
				// The font is stored as the builder's resource key for the face, not as the face
				// itself.
				cursor.WriteFont(ref flags, builder.resources[source]);
				cursor.WriteScale(ref flags, scale);
				cursor.WriteSpacing(ref flags, spacing);
				cursor.WriteOffset(ref flags, offset);
				cursor.WriteLetterSpacing(ref flags, letterSpacing);
				cursor.WriteWordSpacing(ref flags, wordSpacing);
				cursor.EndRecord(flags);
				buffer.Count++;
				this.rotation = rotation;
				// Advance is summed at append time with the same width rule as LineItem.Width;
				// spaces also add word spacing.
				if(character != 32) {
					advance += letterSpacing + scale 
						* ((direction.IsHorizontal ^ rotation % 2 == 0 
						? source.Metrics[index].Height 
						: source.Metrics[index].Width) - offset);
				} else {
					advance += letterSpacing + wordSpacing + scale 
						* ((direction.IsHorizontal ^ rotation % 2 == 0 
						? source.Metrics[index].Height 
						: source.Metrics[index].Width) - offset);
				}
			}
			public override void Flush() {
				// The center moves by the run's advance before MoveTo, so the pen ends up at the
				// end of the run.
				center += direction.InlineAxis * advance;
				advance = 0;
				canvas.SetFont(null, 1);
				canvas.MoveTo(center.X, center.Y);
				builder.currentState.Elements.Add(GraphicsBlock.Create(builder.Owner, 
					builder.resources, buffer, rotation, direction));
				// A fresh buffer and cursor are created so the block just added keeps its own
				// records.
				buffer = new GraphicsBuffer(1);
				cursor = new Cursor(buffer);
			}
		}
		/// <summary>
		/// Resolves letter and word spacing ranges at the font size and sets canvas word spacing
		/// per space. Consecutive spaces each get the extra spacing that the growing combined range
		/// adds.
		/// </summary>
		class JustifiedLineWriter : LineWriter {
			bool wordSpacingMatchesSpace;
			ExtentRange wordSpacing, letterSpacing;
			BidiDirection direction;
			DoublePoint center;
			LineItem current;
			int count = 0;
			/// <summary>
			/// Resolved spacing added after every glyph.
			/// </summary>
			double letterGap;
			/// <summary>
			/// Extra spacing added after a space glyph in addition to letterGap and its width.
			/// </summary>
			double wordGap;
			/// <summary>
			/// Combined range for the current run of spaces; each extra consecutive space extends
			/// it.
			/// </summary>
			ExtentRange accumulatedSpacing;
			double defaultWordGap;
			double spaceWidth;
			double fontSize;
			/// <summary>
			/// Number of consecutive spaces seen, starting at 1.
			/// </summary>
			int spaceRun;
			LineItem[] items = new LineWriter.LineItem[10];
			public JustifiedLineWriter(DrawingContext canvas, ExtentRange wordSpacing, ExtentRange letterSpacing, 
				double fontSize, double spaceWidth) : base(canvas) {
					this.wordSpacing = wordSpacing;
					this.letterSpacing = letterSpacing;
					this.fontSize = fontSize;
					this.spaceWidth = spaceWidth;
					letterGap = ExtentRange.Combine(letterSpacing, letterSpacing, false)
						.ToDouble(fontSize);
					defaultWordGap = ExtentRange.Combine(false, letterSpacing, letterSpacing, wordSpacing, letterSpacing, letterSpacing)
						.ToDouble(fontSize) - 2 * letterGap;
					// True when the resolved word spacing equals the space width, which lets
					// bitmap-font spaces stay in a run.
					wordSpacingMatchesSpace = wordSpacing.ToDouble(this.fontSize) == spaceWidth;
				}
				private void Add(ref LineItem item) {
					if(count >= items.Length) {
						LineItem[] grown = new LineWriter.LineItem[items.Length * 2 + 1];
						items.CopyTo(grown, 0);
						items = grown;
					}
					items[count++] = item;
				}
				public override void Begin(BidiDirection direction, DoublePoint start) {
					this.direction = direction;
					center = start;
					canvas.SetCharacterSpacing(letterGap);
					canvas.SetWordSpacing(defaultWordGap - spaceWidth);
					spaceRun = 1;
					accumulatedSpacing = ExtentRange.Combine(false, letterSpacing, letterSpacing, wordSpacing, letterSpacing, letterSpacing);
					// If the combined range resolves to 14, with letterGap 2 and space width 4,
					// wordGap is 14 - 4 - 4 = 6.
					wordGap = accumulatedSpacing.ToDouble(fontSize) - 2 * letterGap - spaceWidth;
				}
				private bool CanMerge(IFontFace source, byte rotation, double scale, double spacing, int character) {
					if(current.Index == 65535 || current.Source != source 
						|| current.Rotation != rotation 
						|| current.Scale != scale || current.Offset != 0) return false;
					if(spacing != current.Spacing) return false;
					// After a space, another space or an ongoing space sequence always starts a
					// new run, so each space can get its own spacing.
					if(current.Character == 32) {
						if(character == 32 || spaceRun != 1) return false;
						if(current.Source != null && !current.Source.HasOutlines 
							&& !wordSpacingMatchesSpace)
							return false;
					}
					return true;
				}
				public override void Append(int character, int index, byte rotation, IFontFace source, double scale, double offset, double spacing) {
					bool merge = CanMerge(source, rotation, scale, spacing, character);
					if(!merge) {
						Flush();
						if(character == 32) {
							// Each further consecutive space gets only the increase in the
							// combined range: going from 14 to 20 with space width 4 and letterGap
							// 2 gives 20 - 14 - 4 - 2 = 0.
							if(current.Character == 32) {
								spaceRun++;
								wordGap = accumulatedSpacing.ToDouble(fontSize);
								accumulatedSpacing = ExtentRange.Combine(false, accumulatedSpacing, letterSpacing, 
									wordSpacing, letterSpacing);
								wordGap = accumulatedSpacing.ToDouble(fontSize) - wordGap 
									- spaceWidth - letterGap;
								canvas.SetWordSpacing(wordGap);
							}
						} else if(current.Character == 32) {
							// After two or more spaces, the default spacing and range are restored
							// for the next word.
							if(spaceRun != 1) {
								canvas.SetWordSpacing(defaultWordGap - spaceWidth);
								accumulatedSpacing = ExtentRange.Combine(false, 
									letterSpacing, letterSpacing, wordSpacing, letterSpacing, letterSpacing);
								wordGap = accumulatedSpacing.ToDouble(fontSize) 
									- 2 * letterGap - spaceWidth;
							}
							spaceRun = 1;
						}
						// The count is cleared only after the spacing state is updated for the new
						// glyph.
						count = 0;
					}
					current.Character = character;
					current.Index = index;
					current.Rotation = rotation;
					current.Source = source;
					current.Scale = scale;
					current.Offset = offset;
					current.Spacing = spacing;
					Add(ref current);
				}
				public override void Flush() {
					if(current.Source == null 
						|| current.Character == 65535) return;
					IFontFace font = current.Source;
					BidiDirection rotated = BidiDirection.Rotate(direction, 
						current.Rotation * 90);
					bool positionEach;
					if(font.IsBold) {
						positionEach = rotated.Kind != Alignment2.End;
					} else {
						positionEach = rotated.Kind != Alignment2.Start;
					}
					DoublePoint origin = center - rotated.BlockAxis * current.Spacing;
					DoublePoint step = rotated.InlineAxis;
					double advance = 0;
					if(current.Rotation != 0) {
						canvas.SaveState();
						canvas.SetTransform(AffineTransform.CreateRotationAbout(
							current.Rotation * Math.PI / 2, 
							center.X, center.Y));
					}
					// The per-glyph and single-call branches match the buffered writer, except
					// that spacing comes from letterGap and wordGap.
					if(positionEach) {
						ArrayList glyphs = new ArrayList();
						ArrayList characters = new ArrayList();
						glyphs.Add(current);
						characters.Add(current.Character);
						for(int i = 0; i < count; i++) {
							LineItem item = items[i];
							if(item.Source != null && item.Index != 65535) {
								DoublePoint position;
								switch(rotated.Kind) {
								case Alignment2.Start:
								case Alignment2.End:
									position = origin + step * advance;
									break;
								default:
									position = origin + step * (advance 
										+ item.Width(rotated.IsVertical) 
										+ item.Offset * item.Scale);
									break;
								}
								if(rotated.IsVertical && !font.IsBold) {
									GlyphBox box = font.Metrics[item.Index];
									position.Y -= box.HalfHeightTop * item.Scale;
									position.X -= box.HalfWidthLeft * item.Scale;
								}
								if(rotated.IsHorizontal && font.IsBold) {
									GlyphBox box = font.Metrics[item.Index];
									position.Y += box.HalfHeightTop * item.Scale;
									position.X += box.HalfWidthLeft * item.Scale;
								}
								glyphs[0] = item.Source.GetGlyphIndex(item.Index);
								characters[0] = item.Character;
								if(font.HasBitmaps 
									&& !canvas.Parent.Document.IsSupported(item.Source)) {
									font.DrawText(
										position.X, 
										position.Y, canvas, glyphs, characters, current.Scale);
								} else {
									canvas.SetFont(font, current.Scale);
									canvas.MoveTo(position.X, position.Y);
									canvas.ShowText(glyphs, characters);
								}
								// Advance here uses the rotated direction's vertical flag to pick
								// width or height.
								if(item.Character != 32) {
									advance += letterGap + item.Width(rotated.IsVertical);
								} else {
									advance += wordGap + letterGap 
										+ item.Width(rotated.IsVertical);
								}
							}
						}
					} else {
						ArrayList glyphs = new ArrayList();
						ArrayList characters = new ArrayList();
						for(int i = 0; i < count; i++) {
							LineItem item = items[i];
							if(item.Source != null && item.Index != 65535) {
								glyphs.Add(item.Source.GetGlyphIndex(item.Index));
								characters.Add(item.Character);
								if(item.Character != 32) {
									advance += letterGap + item.Width(rotated.IsVertical);
								} else {
									advance += wordGap + letterGap 
										+ item.Width(rotated.IsVertical);
								}
							}
						}
						if(font.HasBitmaps && !canvas.Parent.Document.IsSupported(font)) {
							font.DrawText(origin.X, origin.Y, canvas, 
								glyphs, characters, current.Scale);
						} else {
							canvas.SetFont(font, current.Scale);
							canvas.MoveTo(origin.X, origin.Y);
							canvas.ShowText(glyphs, characters);
						}
					}
					// The center moves along the unrotated line direction by the run's total
					// advance.
					center += direction.InlineAxis * advance;
					if(current.Rotation != 0) {
						canvas.RestoreState();
					}
				}
				public override DoublePoint Center { 
					get {
						return center;
					}
				}
				/// <summary>
				/// Draws pending glyphs at the old position before moving the pen.
				/// </summary>
				public override void SetCenter(DoublePoint point) {
					Flush();
					count = 0;
					center = point;
				}
		}
	}
}
