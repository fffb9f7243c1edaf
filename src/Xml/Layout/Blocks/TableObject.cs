using System;
using System.Collections;
using App.Xml.Formatting.PageLayout;
using Core.Xml;
using Reader.Xml.Parsing;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// An fo:table. Its columns take the widths of its table-columns (fixed lengths, percentages
	/// of the table, proportional-column-width() shares of what the fixed ones leave; a column
	/// without a width takes one share). The cells stand in a grid of rows, each a block area of
	/// its columns and rows (spans), drawn as high as its rows; the borders stand apart by
	/// border-separation, or collapse onto the grid lines, each cell reaching half its border
	/// over them; the backgrounds of the header, footer, bodies and rows lie under the cells
	/// they hold. The header opens and the footer closes the table on every page it runs
	/// over; rows go to the next page whole (with the rows their cells span) unless a row does
	/// not fit on an empty page, where its cells go on on the next one.
	/// </summary>
	internal class TableObject : AreaNode
	{
		private const int Top = 0;
		private const int Bottom = 1;
		private const int LeftSide = 2;
		private const int RightSide = 3;

		private double[] columns;
		private double[] columnStarts;
		private double separation;
		private bool collapse;

		public TableObject(FlowNode parent, FoElement element, FormattingState state) : base(parent, element, state)
		{
		}

		/// <summary>
		/// The assemble handler of fo:table.
		/// </summary>
		public static FlowNode Create(FoElement element, FlowNode parent, ContentContext context)
		{
			return new TableObject(parent, element, context.State);
		}

		/// <summary>
		/// A cell in the grid: its first column and row, and how many of each it spans.
		/// </summary>
		private class Cell
		{
			public FoElement Element;
			public FoElement RowElement;
			public FoElement Group;
			public int Column;
			public int Row;
			public int Columns;
			public int Rows;
		}

		public override FormatResult Format(ContentContext context, BlockObject position)
		{
			GridPosition at = (GridPosition)position;
			bool fresh = at.IsFresh;
			Open(context, fresh);
			double given = FoFunctions.Length(element, FoObjectNames.Width, contentWidth);
			if(!double.IsNaN(given) && given < contentWidth)
			{
				// A table of a given width has its borders around that width.
				ContentContext narrow = new ContentContext(state);
				narrow.Width = context.Width - contentWidth + given;
				narrow.Available = context.Available;
				narrow.HasContent = context.HasContent;
				context = narrow;
				Open(context, fresh);
			}
			collapse = element[FoObjectNames.BorderCollapse].Type != 3;
			separation = collapse ? 0 : FoFunctions.Length(element, FoObjectNames.BorderSeparation, double.NaN);
			if(double.IsNaN(separation))
				separation = 0;
			ArrayList header = new ArrayList();
			ArrayList footer = new ArrayList();
			ArrayList body = new ArrayList();
			int count = 0;
			foreach(FoElement part in element.Contents)
			{
				switch(part.Name.Name)
				{
					case "table-header":
						count = Math.Max(count, Grid(part, header));
						break;
					case "table-footer":
						count = Math.Max(count, Grid(part, footer));
						break;
					case "table-body":
						count = Math.Max(count, Grid(part, body));
						break;
				}
			}
			int rowCount = body.Count == 0 ? 0 : ((Cell)body[body.Count - 1]).Row + 1;
			at.RowCount = rowCount;
			SetColumns(count);
			double room = ContentRoom(context);
			double y = separation;
			bool placed = false;
			if(header.Count > 0 && (fresh || element[FoObjectNames.TableOmitHeaderAtBreak].Type != 2))
				y = PlaceRows(header, 0, int.MaxValue, null, y, double.PositiveInfinity, true, context) + separation;
			double footerHeight = 0;
			bool withFooter = footer.Count > 0;
			if(withFooter)
				footerHeight = PlaceRows(footer, 0, int.MaxValue, null, 0, double.PositiveInfinity, false, context) + separation;
			FormatStatus status = FormatStatus.Complete;
			int row = at.Row;
			while(row < rowCount)
			{
				int end = GroupEnd(body, row);
				double left = room - y - footerHeight;
				double height = PlaceRows(body, row, end, at, y, double.PositiveInfinity, false, context) - y;
				if(height <= left)
				{
					PlaceRows(body, row, end, at, y, double.PositiveInfinity, true, context);
					y += height + separation;
					at.MoveTo(end);
					row = end;
					placed = true;
					continue;
				}
				status = FormatStatus.Break;
				if(!placed && !context.HasContent)
				{
					// Rows that do not fit on an empty page: their cells go on on the next.
					y = PlaceRows(body, row, end, at, y, left, true, context) + separation;
					placed = true;
				}
				else if(!placed)
				{
					// Nothing goes here: the table asks for the room of its first rows.
					y += height;
					withFooter = false;
				}
				break;
			}
			if(status == FormatStatus.Break && placed && element[FoObjectNames.TableOmitFooterAtBreak].Type == 2)
				withFooter = false;
			if(withFooter)
				y = PlaceRows(footer, 0, int.MaxValue, null, y, double.PositiveInfinity, true, context) + separation;
			return Close(context, y, status, placed);
		}

		/// <summary>
		/// Adds the cells of the rows of a header, footer or body to the grid, below the rows
		/// already in it, each in the first column no cell above spans; gives the count of
		/// columns.
		/// </summary>
		private int Grid(FoElement part, ArrayList cells)
		{
			int first = cells.Count == 0 ? 0 : ((Cell)cells[cells.Count - 1]).Row + 1;
			int row = first;
			int count = 0;
			foreach(FoElement child in part.Contents)
			{
				if(child.Name.Name == "table-cell")
				{
					state.Warn("Cells straight in a table-body are not laid out; put them in table-rows.", child);
					continue;
				}
				if(child.Name.Name != "table-row")
					continue;
				int column = 0;
				foreach(FoElement item in child.Contents)
				{
					if(item.Name.Name != "table-cell")
						continue;
					Cell cell = new Cell();
					cell.Element = item;
					cell.RowElement = child;
					cell.Group = part;
					cell.Row = row;
					cell.Columns = Math.Max(1, Count(item, FoObjectNames.NumberColumnsSpanned));
					cell.Rows = Math.Max(1, Count(item, FoObjectNames.NumberRowsSpanned));
					int number = Count(item, FoObjectNames.ColumnNumber);
					if(number > 0)
						column = number - 1;
					while(Covered(cells, first, row, column))
						column++;
					cell.Column = column;
					column += cell.Columns;
					count = Math.Max(count, column);
					cells.Add(cell);
				}
				row++;
			}
			return count;
		}

		private static bool Covered(ArrayList cells, int first, int row, int column)
		{
			foreach(Cell cell in cells)
				if(cell.Row >= first && cell.Row < row && cell.Row + cell.Rows > row && cell.Column <= column && cell.Column + cell.Columns > column)
					return true;
			return false;
		}

		private static int Count(FoElement element, QualifiedName name)
		{
			double value = FoFunctions.Length(element, name, double.NaN);
			return double.IsNaN(value) ? 0 : (int)value;
		}

		/// <summary>
		/// The row after the rows that the cells from row on span together.
		/// </summary>
		private static int GroupEnd(ArrayList cells, int row)
		{
			int end = row + 1;
			foreach(Cell cell in cells)
				if(cell.Row >= row && cell.Row < end)
					end = Math.Max(end, cell.Row + cell.Rows);
			return end;
		}

		/// <summary>
		/// The column widths: table-column widths, proportional shares of what is left, a share
		/// for a column without one.
		/// </summary>
		private void SetColumns(int count)
		{
			ArrayList specified = new ArrayList();
			foreach(FoElement child in element.Contents)
			{
				if(child.Name.Name != "table-column")
					continue;
				if(child.Attributes != null && child.Attributes[FoNames.BackgroundColor] != null)
					state.Warn("The background of a table-column is not drawn.", child);
				int number = Count(child, FoObjectNames.ColumnNumber);
				int index = number > 0 ? number - 1 : specified.Count;
				for(int i = 0; i < Math.Max(1, Count(child, FoObjectNames.NumberColumnsRepeated)); i++)
				{
					while(specified.Count <= index + i)
						specified.Add(null);
					specified[index + i] = child[FoObjectNames.ColumnWidth];
				}
			}
			count = Math.Max(count, specified.Count);
			double available = contentWidth - separation * (count + 1);
			columns = new double[count];
			double[] shares = new double[count];
			double fixedWidth = 0;
			double shareCount = 0;
			for(int i = 0; i < count; i++)
			{
				IXmlAttribute value = i < specified.Count ? (IXmlAttribute)specified[i] : null;
				double fontSize = FontSize;
				if(value is FunctionValue)
					shares[i] = FoFunctions.Length(value, fontSize, available, 1);
				else
				{
					columns[i] = FoFunctions.Length(value, fontSize, available, double.NaN);
					if(double.IsNaN(columns[i]))
					{
						shares[i] = 1;
						if(element[FoObjectNames.TableLayout].Type != 2)
							state.Warn("A column without a width takes an equal share of the table; the widths of its content are not measured.", element);
					}
				}
				if(double.IsNaN(shares[i]))
				{
					state.Warn("The column-width " + value + " is not used; the column takes one share.", element);
					shares[i] = 1;
				}
				if(shares[i] > 0)
					columns[i] = 0;
				fixedWidth += columns[i];
				shareCount += shares[i];
			}
			double unit = shareCount > 0 ? Math.Max(0, available - fixedWidth) / shareCount : 0;
			columnStarts = new double[count + 1];
			double x = separation;
			for(int i = 0; i < count; i++)
			{
				columns[i] += shares[i] * unit;
				columnStarts[i] = x;
				x += columns[i] + separation;
			}
			columnStarts[count] = x;
		}

		/// <summary>
		/// Lays the rows from first to end out from y, the cells in at most room; places them when
		/// place is set. Gives the y below the last row. Without a grid position the cells start
		/// anew; with one, they go on from where they stopped, and the position keeps where
		/// those that do not fit stop.
		/// </summary>
		private double PlaceRows(ArrayList cells, int first, int end, GridPosition at, double y, double room, bool place, ContentContext context)
		{
			ArrayList rowHeights = new ArrayList();
			ArrayList laidOut = new ArrayList();
			ArrayList nodes = new ArrayList();
			foreach(Cell cell in cells)
			{
				if(cell.Row < first || cell.Row >= end)
					continue;
				while(rowHeights.Count <= cell.Row - first)
					rowHeights.Add(0.0);
				int lastColumn = Math.Min(cell.Column + cell.Columns, columns.Length);
				if(cell.Column >= lastColumn)
				{
					state.Warn("A cell beyond the table's columns is left out.", cell.Element);
					continue;
				}
				double[] borders = Borders(cell.Element);
				ContentContext cellContext = new ContentContext(state);
				cellContext.Width = columnStarts[lastColumn] - separation - columnStarts[cell.Column] + (borders[LeftSide] + borders[RightSide]) / 2;
				cellContext.Available = room - (borders[Top] + borders[Bottom]) / 2;
				// Cells given a limited room are on a page of their own: they go on with at least
				// their first block.
				cellContext.HasContent = double.IsPositiveInfinity(room);
				BlockObject cellPosition = at == null ? cell.Element.CreatePosition(context, null) : at.Get(cell.Element, context);
				if(!place)
					cellPosition = cellPosition.Clone(at);
				FlowObject node = new FlowObject(this, cell.Element, state);
				node.Format(cellContext, cellPosition);
				if(at != null && place)
					at.Set(cell.Element, cellPosition);
				laidOut.Add(cell);
				nodes.Add(node);
				if(cell.Rows == 1)
					rowHeights[cell.Row - first] = Math.Max((double)rowHeights[cell.Row - first], node.Box.BlockProgressionDimension - (borders[Top] + borders[Bottom]) / 2);
			}
			// A cell over several rows makes the last of them as high as it needs.
			for(int i = 0; i < laidOut.Count; i++)
			{
				Cell cell = (Cell)laidOut[i];
				if(cell.Rows == 1)
					continue;
				int last = Math.Min(cell.Row + cell.Rows, end) - first - 1;
				while(rowHeights.Count <= last)
					rowHeights.Add(0.0);
				double[] borders = Borders(cell.Element);
				double need = ((FlowNode)nodes[i]).Box.BlockProgressionDimension - (borders[Top] + borders[Bottom]) / 2 - RowsHeight(rowHeights, cell.Row - first, last);
				if(need > 0)
					rowHeights[last] = (double)rowHeights[last] + need;
			}
			if(place)
			{
				PlaceBands(laidOut, first, rowHeights, y);
				for(int i = 0; i < laidOut.Count; i++)
				{
					Cell cell = (Cell)laidOut[i];
					FlowNode node = (FlowNode)nodes[i];
					double[] borders = Borders(cell.Element);
					int last = Math.Min(cell.Row + cell.Rows, end) - first - 1;
					double top = y + RowTop(rowHeights, cell.Row - first);
					// The cell's area is drawn as high as its rows, its content aligned in it.
					double natural = node.Box.BlockProgressionDimension;
					node.Box.After = RowsHeight(rowHeights, cell.Row - first, last) + (borders[Top] + borders[Bottom]) / 2 - node.Box.Before;
					((FlowObject)node).ContentOffset = BlockContainer.Align(cell.Element, node.Box.BlockProgressionDimension - natural);
					Add(node, columnStarts[cell.Column] - borders[LeftSide] / 2, top - borders[Top] / 2);
				}
			}
			return y + RowsHeight(rowHeights, 0, rowHeights.Count - 1);
		}

		/// <summary>
		/// The top of the row below the first row laid out.
		/// </summary>
		private double RowTop(ArrayList rowHeights, int row)
		{
			return row == 0 ? 0 : RowsHeight(rowHeights, 0, row - 1) + separation;
		}

		/// <summary>
		/// The backgrounds (and borders) of the table-header, -footer or -body and of the rows
		/// the cells stand in, across the columns, under the cells: each a frame of its element
		/// as high as its rows here.
		/// </summary>
		private void PlaceBands(ArrayList cells, int first, ArrayList rowHeights, double y)
		{
			ArrayList parts = new ArrayList();
			Hashtable rows = new Hashtable();
			foreach(Cell cell in cells)
			{
				foreach(FoElement part in new FoElement[] { cell.Group, cell.RowElement })
				{
					int[] range = rows[part] as int[];
					if(range == null)
					{
						rows[part] = new int[] { cell.Row - first, cell.Row - first };
						parts.Add(part);
					}
					else
						range[1] = Math.Max(range[1], cell.Row - first);
				}
			}
			foreach(FoElement part in parts)
			{
				if(part.Attributes == null || part.Attributes[FoNames.BackgroundColor] == null && part.Attributes[FoNames.BackgroundImage] == null)
					continue;
				int[] range = (int[])rows[part];
				FlowObject frame = new FlowObject(this, part, state);
				frame.Box.Start = 0;
				frame.Box.End = columnStarts[columns.Length] - separation - columnStarts[0];
				frame.Box.Before = 0;
				frame.Box.After = RowsHeight(rowHeights, range[0], range[1]);
				Add(frame, columnStarts[0], y + RowTop(rowHeights, range[0]));
			}
		}

		/// <summary>
		/// The height of the rows from first to last and the separations between them.
		/// </summary>
		private double RowsHeight(ArrayList rowHeights, int first, int last)
		{
			double height = 0;
			for(int i = first; i <= last; i++)
				height += (double)rowHeights[i] + (i > first ? separation : 0);
			return height;
		}

		/// <summary>
		/// In the collapsing model, the widths of the cell's borders (each cell reaches half of
		/// them over its grid lines); none in the separate model.
		/// </summary>
		private double[] Borders(FoElement cell)
		{
			double[] widths = new double[4];
			if(!collapse)
				return widths;
			QualifiedName[] styles = { FoNames.BorderTopStyle, FoNames.BorderBottomStyle, FoNames.BorderLeftStyle, FoNames.BorderRightStyle };
			QualifiedName[] names = { FoNames.BorderTopWidth, FoNames.BorderBottomWidth, FoNames.BorderLeftWidth, FoNames.BorderRightWidth };
			for(int side = 0; side < 4; side++)
			{
				IXmlAttribute style = cell[styles[side]];
				if(style == null || style.Type <= 1)
					continue;
				IXmlAttribute width = cell[names[side]];
				// thin, medium and thick are 0.5, 1 and 2 points, as FlowObject draws them.
				widths[side] = width.Type > 0 ? new double[] { 0, 0.5, 1, 2 }[width.Type] : FoFunctions.Length(width, FontSize, double.NaN, double.NaN);
				if(double.IsNaN(widths[side]))
					widths[side] = 0;
			}
			return widths;
		}
	}
}
