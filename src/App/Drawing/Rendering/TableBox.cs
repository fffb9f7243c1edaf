/*
 * Lays out and paints a table. Format runs in fixed stages. It formats each row and adds vertical
 * spacing, then builds per-column metrics from the column widths and sets column paddings. Next it
 * widens columns to fit their cells, resolves fractional columns against the table width and
 * shares out leftover width. Finally it places cells horizontally, optionally equalises rows,
 * aligns each cell within its column and rows, and sets the table's baseline before stacking the
 * rows. Paint draws the frame and the lines between columns and rows. It uses the columns, offsets
 * and line_width that Format left behind, so Format must run first.
 */
using System;
using Reader.Drawing;
using Reader.Drawing.Colors;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;


namespace App.Drawing.Rendering
{
	///////////////////////////////////////////////////
	// TableBox
	///////////////////////////////////////////////////

	internal class TableBox: LayoutBox
	{
		/// <summary>
		/// One entry per column, rebuilt by ComputeColumnWidths on each Format and read again by
		/// Paint.
		/// </summary>
		private ColumnMetrics[] columns;

		/// <summary>
		/// Holds the element's maximum font size from ComputeMaxSize. It serves as the first
		/// reference value in every measure conversion.
		/// </summary>
		private double total_width;
		private double em_size;
		/// <summary>
		/// Frame and rule thickness, a fifteenth of em_size, shared by Format and Paint.
		/// </summary>
		private double line_width;


		///////////////////////////////////////////////////
		// TableBox::initializator                               
		///////////////////////////////////////////////////

		public TableBox(LayoutBox Parent, Table Source):base(Parent, Source)
		{
		}


		///////////////////////////////////////////////////
		// TableBox::Format                               
		///////////////////////////////////////////////////

		protected override void Format(XpsDrawingContext context)
		{
			Table ObjectSource = this.Element as Table;

			total_width = MathFontSpec.ComputeMaxSize(this.Element);
			double height = 0;

			for (int row_index = 0; row_index < ObjectSource.Contents.Count; row_index++)
			{
				RowBox cell = this.FormatChild(ObjectSource.Contents[row_index] as TableRow, context) as RowBox;
				// Every row starts at the table's left edge.
				cell.OffsetX = 0;

				// The first row fixes the font, em_size and line_width, and every later spacing
				// uses them. For example, 12 times an EmScale of 1.25 gives an em_size of 15 and a
				// line_width of 1.
				if (row_index == 0)
				{
					this.Font = cell.Font;
					if (this.Font == null)
					{
						MathFontSpec sharedState = new MathFontSpec(this.Element.MathVariant, this.Element.FontWeight,
							this.Element.FontStyle, this.Element.FontFamily, this.Element.Parser.Root);
						bool resolved = true;
						this.Font = context.ResolveElement(sharedState, 49, false, ref resolved);
					}

					em_size = total_width * this.Font.Metrics.EmScale();
					line_width = em_size / 15;
				}

				if (row_index > 0)
				{
					cell.TopSpacing = ObjectSource.RowSpacing.ToDouble(row_index - 1, this.total_width, em_size) / 2;
					if (ObjectSource.RowLines.GetItem(row_index - 1).Value != 0)
					{
						cell.TopSpacing += this.line_width / 2;
					}
					cell.Ascent += cell.TopSpacing;
				}
				else
				{
					// The first row gets the full vertical frame spacing on top, plus a whole line
					// when a frame is drawn. The last row gets the same at the bottom.
					cell.TopSpacing = ObjectSource.FrameSpacing.Vertical.ToDouble(this.total_width, em_size, 0);
					if (ObjectSource.Frame.Value != 0)
					{
						cell.TopSpacing += this.line_width;
					}
					cell.Ascent += cell.TopSpacing;
				}

				if (row_index < ObjectSource.Contents.Count - 1)
				{
					cell.BottomSpacing = ObjectSource.RowSpacing.ToDouble(row_index, this.total_width, em_size) / 2;
					if (ObjectSource.RowLines.GetItem(row_index).Value != 0)
					{
						cell.BottomSpacing += this.line_width / 2;
					}
					cell.Descent += cell.BottomSpacing;
				}
				else
				{
					cell.BottomSpacing = ObjectSource.FrameSpacing.Vertical.ToDouble(this.total_width, em_size, 0);
					if (ObjectSource.Frame.Value != 0)
					{
						cell.BottomSpacing += this.line_width;
					}
					cell.Descent += cell.BottomSpacing;
				}

				// Running total of row heights, spacing included. Alignment uses it later.
				height += cell.Height;

				// A provisional width only. End is rebuilt from the column widths further down.
				this.End = Math.Max(this.End, cell.End);
			}



			double width = ObjectSource.Width.ToDouble(total_width, em_size, 0, 0);
			// The return value is the sum of the fractional column weights, capped at 1.
			double widthRestLength = this.ComputeColumnWidths();


			int first_column = 0;
			int last_column = ObjectSource.ColumnCount - 1;

			// With labels, the first and last columns hold labels and are left out of the inner
			// column range. The side value decides which label column gets the minimum label
			// spacing as padding.
			if (ObjectSource.HasLabels)
			{
				first_column = 1;
				last_column = ObjectSource.ColumnCount - 2;

				if (ObjectSource.Side.Value == 0 || ObjectSource.Side.Value == 2)
				{
					columns[0].RightPadding = ObjectSource.MinLabelSpacing.ToDouble(total_width, em_size, 0);
				}
				else
				{
					columns[ObjectSource.ColumnCount - 1].LeftPadding = ObjectSource.MinLabelSpacing.ToDouble(total_width, em_size, 0);
				}
			}

			// Column padding mirrors the row spacing. Inner gaps are split in half, with half a
			// line added for a drawn column line. The outer edges get the horizontal frame
			// spacing, plus a full line when there is a frame.
			for (int col = first_column; col <= last_column; col++)
			{
				if (col > first_column)
				{
					columns[col].LeftPadding = ObjectSource.ColumnSpacing.ToDouble(col - 1, total_width, em_size) / 2;
					if (ObjectSource.ColumnLines.GetItem(col - 1).Value != 0)
					{
						columns[col].LeftPadding += this.line_width / 2;
					}
				}
				else
				{
					columns[col].LeftPadding = ObjectSource.FrameSpacing.Horizontal.ToDouble(total_width, em_size, 0);
					if (ObjectSource.Frame.Value != 0)
					{
						columns[col].LeftPadding += this.line_width;
					}
				}

				if (col < last_column)
				{
					columns[col].RightPadding = ObjectSource.ColumnSpacing.ToDouble(col, total_width, em_size) / 2;
					if (ObjectSource.ColumnLines.GetItem(col).Value != 0)
					{
						columns[col].RightPadding += this.line_width / 2;
					}
				}
				else
				{
					columns[col].RightPadding = ObjectSource.FrameSpacing.Horizontal.ToDouble(total_width, em_size, 0);
					if (ObjectSource.Frame.Value != 0)
					{
						columns[col].RightPadding += this.line_width;
					}
				}
			}




			// Widens each column to hold its cells. A cell spanning n columns is split into n
			// equal shares. The first column takes its share plus left padding. Each following
			// column is marked spanned and takes a share, and the last also takes its right
			// padding. For example, width 30 with span 3 gives 10 each. A column that grows and
			// has no fixed fraction is marked NeedsGrowth.
			for (int row_index = 0; row_index < Children.Count; row_index++)
			{
				RowBox row_box = Children[row_index] as RowBox;
				for (int i = 0; i < ObjectSource.ColumnCount; i++)
				{
					CellBox cell_box = row_box.Children[i] as CellBox;
					if (cell_box != null)
					{
						double cell_width = cell_box.Width;
						TableCell cell_source = cell_box.Element as TableCell;
						if (cell_source.ColumnSpan.Value > 1)
						{
							cell_width /= cell_source.ColumnSpan.Value;
							for (int j = 1; j < cell_source.ColumnSpan.Value; j++)
							{
								columns[i + j].IsSpanned = true;
								double newWidth = cell_width;
								if (j == cell_source.ColumnSpan.Value - 1)
								{
									newWidth += columns[i + j].RightPadding;
								}
								if (newWidth > columns[i + j].Width)
								{
									columns[i + j].Width = newWidth;
									if (!columns[i + j].HasFixedWidth)
									{
										columns[i + j].NeedsGrowth = true;
									}
								}
							}
						}
						cell_width += columns[i].LeftPadding;
						if (cell_source.ColumnSpan.Value == 1)
						{
							cell_width += columns[i].RightPadding;
						}
						if (cell_width > columns[i].Width)
						{
							columns[i].Width = cell_width;
							if (!columns[i].HasFixedWidth)
							{
								columns[i].NeedsGrowth = true;
							}
						}
					}
				}
			}

			double totalWithoutRestLenColumns = 0;
			for (int i = 0; i < ObjectSource.ColumnCount; i++)
			{
				if (!columns[i].HasFixedWidth)
				{
					totalWithoutRestLenColumns += columns[i].Width;
				}
			}

			// A fixed column of width 20 and weight 0.25 forces the table to at least 80.
			for (int i = 0; i < ObjectSource.ColumnCount; i++)
			{
				if (columns[i].HasFixedWidth)
				{
					width = Math.Max(width, columns[i].Width / columns[i].WidthWeight);
				}
			}

			// The other columns must fit in the fraction left over. With 60 of such width and
			// weights summing to 0.4, the table needs at least 100. A full sum of 1 is skipped so
			// this never divides by zero.
			if (widthRestLength != 1)
			{
				width = Math.Max(width, totalWithoutRestLenColumns / (1 - widthRestLength));
			}


			double growable_total_width = 0;
			int growable_n_of_columns = 0;
			double sum_width = 0;



			// Fixed columns now take their share of the final width, and the NeedsGrowth columns
			// are totalled so they can be widened.
			for (int i = 0; i < ObjectSource.ColumnCount; i++)
			{
				if (columns[i].HasFixedWidth)
				{
					columns[i].Width = width * columns[i].WidthWeight;
				}
				else if (columns[i].NeedsGrowth)
				{
					growable_n_of_columns++;
					growable_total_width += columns[i].Width;
				}
				sum_width += columns[i].Width;
			}
			// Leftover width is shared in proportion to current width. For example, with a target
			// of 100, a sum of 80 and growable columns of 10 and 30, they gain 5 and 15. If no
			// column is growable, every column grows proportionally.
			if (sum_width < width)
			{
				if (growable_n_of_columns > 0)
				{
					for (int i = 0; i < ObjectSource.ColumnCount; i++)
					{
						if (columns[i].NeedsGrowth)
						{
							columns[i].Width += (width - sum_width) * columns[i].Width / growable_total_width;
						}
					}
				}
				else
				{
					for (int i = 0; i < ObjectSource.ColumnCount; i++)
					{
						columns[i].Width += (width - sum_width) * columns[i].Width / sum_width;
					}
				}
			}


			// Only the inner, non-label columns are made as wide as the widest of them.
			if (ObjectSource.EqualColumns.Value)
			{
				double max_width = 0;
				for (int i = first_column; i <= last_column; i++)
				{
					max_width = Math.Max(max_width, columns[i].Width);
				}
				for (int i = first_column; i <= last_column; i++)
				{
					columns[i].Width = max_width;
				}
			}


			// Columns are laid end to end. Start is the running total of earlier widths, and End
			// becomes the table's full width.
			this.End = 0;
			for (int i = 0; i < ObjectSource.ColumnCount; i++)
			{
				columns[i].Start = this.End;
				this.End += columns[i].Width;
			}


			for (int row_index = 0; row_index < Children.Count; row_index++)
			{
				RowBox row_box = Children[row_index] as RowBox;
				for (int i = 0; i < ObjectSource.ColumnCount; i++)
				{
					CellBox cell_box = row_box.Children[i] as CellBox;
					if (cell_box != null)
					{
						// A cell's content begins after its column's left padding.
						cell_box.OffsetX = columns[i].Start + columns[i].LeftPadding;
					}
				}
			}



			// Each row is padded equally above and below to the tallest row's height. For example,
			// rows of 10 and 16 give the first row 3 more on each side, and the total height
			// becomes 32.
			if (ObjectSource.EqualRows.Value)
			{
				double max_height = 0;
				for (int row_index = 0; row_index < ObjectSource.Contents.Count; row_index++)
				{
					RowBox cell = Children[row_index] as RowBox;
					if (cell.Height > max_height)
					{
						max_height = cell.Height;
					}
				}
				for (int row_index = 0; row_index < ObjectSource.Contents.Count; row_index++)
				{
					RowBox cell = Children[row_index] as RowBox;

					double diff = max_height - cell.Height;

					cell.Ascent += diff / 2;
					cell.Descent += diff / 2;
				}
				height = max_height * ObjectSource.Contents.Count;
			}






			// En las columnas donde hay alguna celda con alineación vertical inferior o superior y
			// vertical_metric == 0 hay que añadir espacio vertical para llenarla
			// Para ello hay que conocer, por formatear, el alto de cada fila
			for (int row_index = 0; row_index < ObjectSource.Contents.Count; row_index++)
			{
				RowBox row_box = Children[row_index] as RowBox;
				RowBox current_row = row_box;
				TableRow row = row_box.Element as TableRow;
				for (int i = 0; i < ObjectSource.ColumnCount; i++)
				{
					CellBox cell_box = current_row.Children[i] as CellBox;
					if (cell_box != null)
					{
						TableCell cell_source = cell_box.Element as TableCell;
						int column_align;
						// The horizontal alignment comes from the cell first, then from the row's
						// first value, then from the table's value for this column.
						if (cell_source.ColumnAlign.IsSet)
						{
							column_align = cell_source.ColumnAlign.GetValue(0);
						}
						else if (row.ColumnAlign.IsSet)
						{
							column_align = row.ColumnAlign.GetValue(0);
						}
						else
						{
							column_align = ObjectSource.ColumnAlign.GetValue(i);
						}
						if (column_align != 0)
						{
							// Free space covers every spanned column, less the first column's left
							// padding and the last column's right padding. For example, a column
							// of 40 with paddings of 2 and a cell of 26 leaves 10. Value 2 moves
							// the cell by all of it and other non-zero values by half.
							double free_space = columns[i].Width - columns[i].LeftPadding - cell_box.Width;
							int span = cell_source.ColumnSpan.Value;
							for (int j = 1; j < span; j++)
							{
								free_space += columns[i + j].Width;
							}
							free_space -= columns[i + span - 1].RightPadding;
							if (column_align == 2)
							{
								cell_box.OffsetX += free_space;
							}
							else
							{
								cell_box.OffsetX += free_space / 2;
							}
						}

						// el de metric vertical
						int row_align;
						// The vertical alignment comes from the cell first, then from the row,
						// then from the table's value for this row index.
						if (cell_source.RowAlign.IsSet)
						{
							row_align = cell_source.RowAlign.GetValue(0);
						}
						else if (row.RowAlign.IsSet)
						{
							row_align = row.RowAlign.GetValue(0);
						}
						else
						{
							row_align = ObjectSource.RowAlign.GetValue(row_index);
						}

						int row_span = cell_source.RowSpan.Value;
						// A cell spanning rows cannot use values 3 or 4, which leave the cell in
						// place, so it falls back to 2.
						if (row_span > 1)
						{
							if (row_align == 3 || row_align == 4)
							{
								row_align = 2;
							}
						}

						switch (row_align)
						{
							case 3:
							case 4:
								break;

							case 0:
								// Lifts the cell so its ascent meets the row's content top. For
								// example, a row ascent of 12 with top spacing 2 and a cell ascent
								// of 7 reduces OffsetY by 3.
								double shift = row_box.Ascent - row_box.TopSpacing - cell_box.Ascent;
								cell_box.OffsetY -= shift;
								break;

							case 1:
								// Drops the cell so its descent ends at the content bottom of the
								// last spanned row. Spanned rows past the table's end are ignored.
								double descent_extent = row_box.Descent - cell_box.Descent;
								for (int j = 1; j < row_span; j++)
								{
									if (row_index + j >= Children.Count) break;
									descent_extent += Children[row_index + j].Height;
								}
								if (row_index + row_span - 1 < Children.Count)
								{
									descent_extent -= (Children[row_index + row_span - 1] as RowBox).BottomSpacing;
								}
								cell_box.OffsetY += descent_extent;
								break;
							case 2:
								// The cell is centred within the span, excluding the first row's
								// top spacing and the last row's bottom spacing.
								double span_height = row_box.Height - row_box.TopSpacing;
								for (int j = 1; j < row_span; j++)
								{
									if (row_index + j >= Children.Count) break;
									span_height += Children[row_index + j].Height;
								}
								if (row_index + row_span - 1 < Children.Count)
								{
									span_height -= (Children[row_index + row_span - 1] as RowBox).BottomSpacing;
								}
								cell_box.OffsetY -= row_box.Ascent - row_box.TopSpacing - span_height / 2 - cell_box.Ascent + cell_box.Height / 2;
								break;
						}
					}
				}

			}



			// A negative row number counts from the end, so -1 with 5 rows gives 5. Out-of-range
			// numbers become 0, meaning no row.
			int align_row = ObjectSource.Align.RowNumber;

			if (align_row < 0)
			{
				align_row += ObjectSource.Contents.Count + 1;
			}

			if (align_row > ObjectSource.Contents.Count)
			{
				align_row = 0;
			}

			// With no row given and an odd row count, align value 3 uses the middle row, so 5 rows
			// give row 3.
			if (ObjectSource.Align.Value == 3 && align_row == 0 && ObjectSource.Contents.Count % 2 == 1)
			{
				align_row = ObjectSource.Contents.Count / 2 + 1;
			}



			// The offset is the total height of the rows above the alignment row.
			double offset = 0;
			for (int row_index = 0; row_index < align_row - 1; row_index++)
			{
				offset += Children[row_index].Height;
			}


			// Sets where the baseline crosses the table. Values 2 and 4 put it through the middle
			// of the alignment row. Value 3 puts it on that row's baseline, value 0 on its top
			// edge, and value 1 on its bottom edge, or on the table's bottom when there is no row.
			// For example, rows of 10, 20 and 10 with row 2 under value 2 give ascent 20 and
			// descent 20.
			switch (ObjectSource.Align.Value)
			{
				case 2:
				case 4:
					if (align_row > 0)
					{
						offset += Children[align_row - 1].Height / 2;
						this.Ascent = offset;
						this.Descent = height - offset;
					}
					else
					{
						this.Ascent = (height - offset) / 2;
						this.Descent = (height + offset) / 2;
					}
					break;

				case 3:
					if (align_row > 0)
					{
						offset += Children[align_row - 1].Ascent;
						this.Ascent = offset;
						this.Descent = height - offset;
					}
					else
					{
						this.Ascent = (height - offset) / 2;
						this.Descent = (height + offset) / 2;
					}
					break;

				case 0:
					this.Ascent = offset;
					this.Descent = height - offset;
					break;

				case 1:
					this.Ascent = align_row > 0 ? offset + Children[align_row - 1].Height : height;
					this.Descent = height - this.Ascent;
					break;
			}

			// Stacks the rows downward from the table's top. For example, with a table ascent of
			// 20 and a first row of height 10 and descent 4, that row's OffsetY is 10 - 20 - 4 =
			// -14.
			double accumulated = 0;
			for (int row_index = 0; row_index < ObjectSource.Contents.Count; row_index++)
			{
				RowBox row_box = Children[row_index] as RowBox;
				double height_pp = row_box.Height;
				accumulated += height_pp;
				row_box.OffsetY = accumulated - this.Ascent - row_box.Descent;
			}
		}


		///////////////////////////////////////////////////
		// TableBox::ComputeColumnWidths                               
		///////////////////////////////////////////////////

		private double ComputeColumnWidths()
		{
			// Rebuilds the column metrics from the listed widths and returns the summed fraction
			// weights. A relative measure, while the total is under 1, marks the column fixed with
			// its evaluated Fraction as its weight. The weight that crosses 1 is trimmed, so 0.6
			// followed by 0.6 gives 0.6 and 0.4. Other measures become absolute widths. Columns
			// beyond the list copy the last listed entry, turning into absolute columns once the
			// fractions are used up.
			Table ObjectSource = this.Element as Table;
			this.columns = new ColumnMetrics[ObjectSource.ColumnCount];

			for (int j = 0; j < ObjectSource.ColumnCount; j++)
			{
				columns[j] = new ColumnMetrics();
			}
			double widthRestLen = 0;
			for (int i = 0; i < ObjectSource.ColumnCount; i++)
			{
				if (i < ObjectSource.ColumnWidths.Values.Count)
				{
					Measure width_measure = ObjectSource.ColumnWidths.Values[i] as Measure;
					if (width_measure.IsRelative && widthRestLen < 1)
					{
						columns[i].HasFixedWidth = true;
						width_measure.Evaluate(total_width, em_size);
						columns[i].WidthWeight = width_measure.Fraction;
						widthRestLen += columns[i].WidthWeight;
						if (widthRestLen > 1)
						{
							columns[i].WidthWeight -= widthRestLen - 1;
							widthRestLen = 1;
						}
					}
					else
					{
						columns[i].Width = width_measure.ToDouble(total_width, em_size, 0, 0, 0);
					}
				}
				else
				{
					columns[i].HasFixedWidth = columns[ObjectSource.ColumnWidths.Values.Count - 1].HasFixedWidth;
					if (columns[i].HasFixedWidth && widthRestLen < 1)
					{
						columns[i].WidthWeight = columns[ObjectSource.ColumnWidths.Values.Count - 1].WidthWeight;
						widthRestLen += columns[i].WidthWeight;
						if (widthRestLen > 1)
						{
							columns[i].WidthWeight -= widthRestLen - 1;
							widthRestLen = 1;
						}
					}
					else
					{
						columns[i].HasFixedWidth = false;
						columns[i].Width = columns[ObjectSource.ColumnWidths.Values.Count - 1].Width;
					}
				}
			}
			return widthRestLen;
		}


		public override void Paint(PageBase page, double origin)
		{
			// The children are painted first, and the lines are drawn over them.
			base.Paint(page, origin);

			page.ContentElement.SetLineWidth(this.line_width);
			IColor colour = this.Element.Color.Resolve(page.Resources);
			page.ContentElement.SetStrokeColor(colour);
			Table source = this.Element as Table;


			page.ContentElement.SetLineWidth(this.line_width);


			double left_compensation = 0;
			double right_compensation = 0;
			int columns_index_init = 0;
			int columns_limit_ind = source.ColumnCount - 1;

			// With labels, the frame and row lines skip the label columns' widths, and column
			// lines skip the label columns.
			if (source.HasLabels)
			{
				left_compensation = this.columns[0].Width;
				right_compensation = this.columns[source.ColumnCount - 1].Width;
				columns_index_init = 1;
				columns_limit_ind = source.ColumnCount - 2;
			}

			// Page y runs opposite to layout y, hence origin - AbsoluteY. The frame is inset by
			// half a line width so its stroke stays inside the box. A dashed frame uses dashes of
			// 2·line+2 with gaps of line+1, and the dash is reset afterwards.
			if (source.Frame.Value != LineStyle.None)
			{
					if (source.Frame.Value == LineStyle.Dashed)
				{
					page.ContentElement.SetDash(line_width * 2 + 2, line_width + 1, 0);
				}
		

				page.ContentElement.MoveTo(this.AbsoluteX + this.line_width / 2 + left_compensation, origin - this.AbsoluteY + this.Ascent);
				page.ContentElement.LineTo(this.AbsoluteX + this.line_width / 2 + left_compensation, origin - this.AbsoluteY - this.Descent);
				page.ContentElement.LineTo(this.AbsoluteX + this.End - this.line_width / 2 - right_compensation, origin - this.AbsoluteY - this.Descent);
				page.ContentElement.LineTo(this.AbsoluteX + this.End - this.line_width / 2 - right_compensation, origin - this.AbsoluteY + this.Ascent);
				page.ContentElement.LineTo(this.AbsoluteX + this.line_width / 2 + left_compensation, origin - this.AbsoluteY + this.Ascent);
				
				page.ContentElement.Stroke(PageOptions2.Printable);


				

				if (source.Frame.Value == LineStyle.Dashed)
				{
					page.ContentElement.SetDash(0);
				}
			}

			// A single column-lines value applies to every gap. None skips the loop. Dashed sets
			// the dash once and strokes all lines together afterwards. Any other style also defers
			// the stroke until after the loop. With several values, each gap is checked on its own
			// and strokes immediately.
			bool none = false;
			bool dash = false;
			bool cell_1_sep_metric = false;
			if (source.ColumnLines.Values.Count == 1)
			{
				if (source.ColumnLines.GetItem(0).Value == LineStyle.None)
				{
					none = true;
				}
				else if (source.ColumnLines.GetItem(0).Value == LineStyle.Dashed)
				{
					dash = true;
				}
				else
				{
					cell_1_sep_metric = true;
				}
			}

			if (dash)
			{
				page.ContentElement.SetDash(line_width * 2 + 2, line_width + 1, 0);
			}
			// Lines are drawn at the start of each inner column after the first, using the style
			// of the gap before it.
			for (int col = columns_index_init + 1; col <= columns_limit_ind && none == false; col++)
			{
				bool isPaint = true;
				if (cell_1_sep_metric == false && dash == false)
				{

					isPaint = source.ColumnLines.GetItem(col - 1).Value != LineStyle.None;
					if (isPaint)
					{
						if (source.ColumnLines.GetItem(col - 1).Value == LineStyle.Dashed)
						{
							page.ContentElement.SetDash(line_width * 2 + 2, line_width + 1, 0);
						}
					}
				}

				if (isPaint)
				{
					RowBox row_box;
					// An unspanned column gets one line running line_width past the top and
					// bottom. A spanned column gets segments only in rows whose entry at that
					// index is a cell, leaving gaps where a spanning cell covers it.
					if (columns[col].IsSpanned == false)
					{
						page.ContentElement.MoveTo(this.AbsoluteX + columns[col].Start, origin - this.AbsoluteY + this.Ascent + this.line_width);
						page.ContentElement.LineTo(this.AbsoluteX + columns[col].Start, origin - this.AbsoluteY - this.Descent - this.line_width);
					}
					else
					{
						for (int row_index = 0; row_index < source.Contents.Count; row_index++)
						{
							row_box = Children[row_index] as RowBox;
							CellBox cell_box = row_box.Children[col] as CellBox;
							if (cell_box != null)
							{
								page.ContentElement.MoveTo(this.AbsoluteX + columns[col].Start, origin - row_box.AbsoluteY + row_box.Ascent);
								page.ContentElement.LineTo(this.AbsoluteX + columns[col].Start, origin - row_box.AbsoluteY - row_box.Descent);
							}
						}
					}
					if (!dash && !cell_1_sep_metric)
					{
						page.ContentElement.Stroke(PageOptions2.Printable);
					}
					if (!dash && source.ColumnLines.GetItem(col - 1).Value == LineStyle.Dashed)
					{
						page.ContentElement.SetDash(0);
					}
				}
			}
	
			if (cell_1_sep_metric)
			{
				page.ContentElement.Stroke(PageOptions2.Printable);
			}
			else if (dash)
			{
				page.ContentElement.Stroke(PageOptions2.Printable);
				page.ContentElement.SetDash(0);
			}
			
			
			{
				// The row lines reuse the column-line scheme, drawing each line at the top of
				// every row after the first.
				none = false;
				dash = false;
				cell_1_sep_metric = false;
				if (source.RowLines.Values.Count == 1)
				{
					if (source.RowLines.GetItem(0).Value == LineStyle.None)
					{
						none = true;
					}
					else if (source.RowLines.GetItem(0).Value == LineStyle.Dashed)
					{
						dash = true;
					}
					else
					{
						cell_1_sep_metric = true;
					}
				}

				if (dash)
				{
					page.ContentElement.SetDash(line_width * 2 + 2, line_width + 1, 0);
				}
				for (int row_index = 1; row_index < this.Children.Count && none == false; row_index++)
				{
					bool isPaint = true;
					if (cell_1_sep_metric == false && dash == false)
					{

						isPaint = source.RowLines.GetItem(row_index - 1).Value != LineStyle.None;
						if (isPaint)
						{
							if (source.RowLines.GetItem(row_index - 1).Value == LineStyle.Dashed)
							{
								page.ContentElement.SetDash(line_width * 2 + 2, line_width + 1, 0);
							}
						}
					}

					if (isPaint)
					{
						RowBox row_box = Children[row_index] as RowBox;

						// A row without a rule gets one full line inset by line_width. A row with
						// a rule gets a segment for each cell, from its column's start to the next
						// column's start. In the last column the segment runs to the table's end.
						if (row_box.HasRule == false)
						{
							page.ContentElement.MoveTo(this.AbsoluteX + this.line_width + left_compensation, origin - row_box.AbsoluteY + row_box.Ascent);
							page.ContentElement.LineTo(this.AbsoluteX - this.line_width + this.End - right_compensation, origin - row_box.AbsoluteY + row_box.Ascent);
						}
						else
						{
							for (int col = columns_index_init; col <= columns_limit_ind; col++)
							{
								if (row_box.Children[col] is CellBox)
								{
									if (col != source.ColumnCount - 1)
									{
										page.ContentElement.MoveTo(this.AbsoluteX + columns[col].Start, origin - row_box.AbsoluteY + row_box.Ascent);
										page.ContentElement.LineTo(this.AbsoluteX + columns[col + 1].Start, origin - row_box.AbsoluteY + row_box.Ascent);
									}
									else
									{
										page.ContentElement.MoveTo(this.AbsoluteX + columns[col].Start, origin - row_box.AbsoluteY + row_box.Ascent);
										page.ContentElement.LineTo(this.AbsoluteX + this.End, origin - row_box.AbsoluteY + row_box.Ascent);
									}
								}
							}
						}
						if (!dash && !cell_1_sep_metric)
						{
							page.ContentElement.Stroke(PageOptions2.Printable);
						}
						if (!dash && source.RowLines.GetItem(row_index - 1).Value == LineStyle.Dashed)
						{
							page.ContentElement.SetDash(0);
						}
					}
				}

				if (cell_1_sep_metric)
				{
					page.ContentElement.Stroke(PageOptions2.Printable);
				}
				else if (dash)
				{
					page.ContentElement.Stroke(PageOptions2.Printable);
					page.ContentElement.SetDash(0);
				}
			}
		}

		/// <summary>
		/// The thickness computed in Format. It stays 0 until Format has run.
		/// </summary>
		public double LineWidth
		{
			get
			{
				return this.line_width;
			}
		}


		///////////////////////////////////////////////////
		// TableBox::ColumnMetrics                               
		///////////////////////////////////////////////////

		private class ColumnMetrics
		{
			/// <summary>
			/// Width includes both paddings. Start is the column's x position from the table's left
			/// edge.
			/// </summary>
			public double Width;
			public double Start;
			public double LeftPadding;
			public double RightPadding;

			/// <summary>
			/// A fixed column takes WidthWeight times the table width. NeedsGrowth columns share
			/// leftover width, and IsSpanned columns get line segments instead of one full line.
			/// </summary>
			public bool HasFixedWidth = false;
			public double WidthWeight;
			public bool NeedsGrowth = false;
			public bool IsSpanned = false;
		}
	}
}
