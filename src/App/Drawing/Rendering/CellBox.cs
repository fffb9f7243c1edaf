/*
 * Lays out a cell's contents side by side. Each content element is formatted in turn and its width
 * added to End. Non-stretchy children raise the ascent and descent, and the code remembers which
 * child set each one. Stretchy symbols are collected with their position and stretched once every
 * child has been measured, against the tallest and deepest children found. The cell takes its font
 * from its first child.
 */
using System;
using System.Collections;
using Reader.Drawing;


namespace App.Drawing.Rendering
{


	///////////////////////////////////////////////////
	// CellBox                                     
	///////////////////////////////////////////////////

	internal class CellBox: LayoutBox
	{

		///////////////////////////////////////////////////
		// CellBox::initializator                               
		///////////////////////////////////////////////////

		public CellBox(LayoutBox Parent, MathRow Source):base(Parent, Source)
		{
		}


		///////////////////////////////////////////////////
		// CellBox::Format                               
		///////////////////////////////////////////////////

		protected override void Format(XpsDrawingContext context)
		{
			MathRow CellSource = this.Element as MathRow;

			// Both start at negative infinity so that the first child measured sets them outright.
			this.Ascent = this.Descent = double.NegativeInfinity;

			ArrayList stretchy_items = new ArrayList();

			LayoutBox tallest = null;
			LayoutBox deepest = null;
		
			for (int index = 0; index < CellSource.Contents.Count; index++)
			{
				ElementBase element = CellSource.Contents[index] as ElementBase;

				LayoutBox child = this.FormatChild(element, context);

				if (child != null)
				{
					SymbolElement symbol = child as SymbolElement;
					if (symbol != null && symbol.IsStretchy)
					{
						// Stores the symbol's position in the contents, so it can be matched to
						// its source entry after stretching.
						symbol.StretchIndex = index;
						stretchy_items.Add(symbol);
						// A floating stretchy symbol adds only its width and never changes the
						// cell's vertical extent.
						if (symbol.IsFloating == false)
						{
							Ascent = Math.Max(Ascent, child.Ascent);
							Descent = Math.Max(Descent, child.Descent);
						}
					}
					else
					{
						// The strict comparison keeps the earlier child as tallest or deepest when
						// heights tie.
						if (Ascent < child.Ascent)
						{
							Ascent = child.Ascent;
							tallest = child;
						}
						if (Descent < child.Descent)
						{
							Descent = child.Descent;
							deepest = child;
						}
					}

					End += child.Width;
				}
				else
				{
					// Both metrics are overwritten with 0.001 here, and any later child can raise
					// them again.
					this.Ascent = this.Descent = 0.001;
				}
			}

			if (stretchy_items.Count > 0)
			{
				bool first = true;
				foreach (SymbolElement placeholder in stretchy_items)
				{
					// Only the first symbol gets true. `tallest` or `deepest` is still null when
					// no non-stretchy child raised that metric.
					placeholder.Stretch(tallest, deepest, first);
					first = false;
				}
			}
			

			if (Children.Count > 0)
			{
				this.Font = ((LayoutBox)Children[0]).Font;
			}
			else
			{
				// A cell with no children gets tiny non-zero metrics instead of zero or negative
				// infinity.
				this.Ascent = this.Descent = this.Start = this.End = 0.001;
			}
		}
	}
}
