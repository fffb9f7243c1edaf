/*
 * Lays out one table row. Each entry is formatted, each cell's width is added to End, and the
 * row's ascent and descent grow to hold the cells. A cell spanning one row raises them by maximum.
 * A cell spanning several rows stores on its source cell a per-row height, equal to its height
 * divided by RowSpan. If that height exceeds the row, the row grows equally above and below. A
 * rule entry grows the row the same way and sets HasRule. The table later fills in and adds the
 * spacing fields.
 */
using System;
using Reader.Drawing;


namespace App.Drawing.Rendering
{


	///////////////////////////////////////////////////
	// RowBox
	///////////////////////////////////////////////////

	internal class RowBox: LayoutBox
	{
		/// <summary>
		/// True when the row holds a rule entry. TableBox.Paint then draws this row's line in
		/// segments, one per cell, instead of one full line.
		/// </summary>
		public bool HasRule;
		/// <summary>
		/// Space above the content, set by TableBox and already included in Ascent. BottomSpacing
		/// plays the same role in Descent.
		/// </summary>
		public double TopSpacing;
		public double BottomSpacing;


		///////////////////////////////////////////////////
		// RowBox::initializator                               
		///////////////////////////////////////////////////

		public RowBox(LayoutBox Parent, TableRow Source):base(Parent, Source)
		{
		}


		///////////////////////////////////////////////////
		// RowBox::Format                               
		///////////////////////////////////////////////////

		protected override void Format(XpsDrawingContext context)
		{
			TableRow RowSource = this.Element as TableRow;

			this.Ascent = double.NegativeInfinity;
			this.Descent = double.NegativeInfinity;

			for(int index = 0; index < RowSource.Contents.Count; index++)
			{
				TableCell CellSource = RowSource.Contents[index] as TableCell;
				LayoutBox Cell = this.FormatChild(CellSource, context);

				if (CellSource != null)
				{
					this.End += Cell.Width;

					if (CellSource.RowSpan.Value == 1)
					{
						this.Ascent = Math.Max(this.Ascent, Cell.Ascent);
						this.Descent = Math.Max(this.Descent, Cell.Descent);
					}
					else
					{
						// Worked example: a cell of height 30 spanning 3 rows gives 10 per row. If
						// the row is 6 high, its ascent and descent each grow by 2.
						CellSource.Height = Cell.Height / CellSource.RowSpan.Value;
						if (CellSource.Height > this.Height)
						{
							// While nothing has given the row a height, it is still negative
							// infinity and cannot be grown by a difference, so the height is split
							// in half.
							if (double.IsNegativeInfinity(this.Height))
							{
								this.Ascent = CellSource.Height / 2;
								this.Descent = CellSource.Height / 2;
							}
							else
							{
								this.Ascent += (CellSource.Height - this.Height) / 2;
								this.Descent += (CellSource.Height - this.Height) / 2;
							}
						}
					}
				}
				else
				{
					RuleElement RowMetricSeparatorSource = RowSource.Contents[index] as RuleElement;
					if (RowMetricSeparatorSource != null)
					{
						if (RowMetricSeparatorSource.Bounds.Height > this.Height)
						{
							if (double.IsNegativeInfinity(this.Height))
							{
								this.Ascent = RowMetricSeparatorSource.Bounds.Height / 2;
								this.Descent = RowMetricSeparatorSource.Bounds.Height / 2;
							}
							else
							{
								this.Ascent += (RowMetricSeparatorSource.Bounds.Height - this.Height) / 2;
								this.Descent += (RowMetricSeparatorSource.Bounds.Height - this.Height) / 2;
							}
						}
						this.HasRule = true;
					}
				}
			}

			// The row takes its font from its first child. An empty row gets tiny non-zero
			// metrics.
			if (Children.Count > 0)
			{
				this.Font = ((LayoutBox)Children[0]).Font;
			}
			else
			{
				this.Ascent = this.Descent = this.Start = this.End = 0.001;
			}
		}
	}
}
