using System;
using System.Collections;
using Reader.Xml.Parsing;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// Where a table or a list item goes on: the first row not yet laid out to its end, and the
	/// positions of the cells (or the label and the body) of that row that stopped at a page end;
	/// a cell laid out to its end keeps its ended position.
	/// </summary>
	internal class GridPosition : BlockObject
	{
		private FoElement element;
		private int row;
		private int rowCount;
		private Hashtable cells = new Hashtable();

		public GridPosition(FoElement element)
		{
			this.element = element;
		}

		/// <summary>
		/// The finish handler of tables and list items.
		/// </summary>
		public static BlockObject Create(FoElement element, BlockObject parent, ContentContext context)
		{
			return new GridPosition(element);
		}

		/// <summary>
		/// The first row to lay out.
		/// </summary>
		public int Row
		{
			get { return row; }
		}

		/// <summary>
		/// Set by the table once it knows its rows (a list item has one).
		/// </summary>
		public int RowCount
		{
			get { return rowCount; }
			set { rowCount = value; }
		}

		/// <summary>
		/// True before anything of the element is laid out.
		/// </summary>
		public bool IsFresh
		{
			get { return row == 0 && cells.Count == 0; }
		}

		/// <summary>
		/// The position the cell goes on from, or a new one at its start.
		/// </summary>
		public BlockObject Get(FoElement cell, ContentContext context)
		{
			BlockObject position = cells[cell] as BlockObject;
			return position != null ? position : cell.CreatePosition(context, this);
		}

		public void Set(FoElement cell, BlockObject position)
		{
			cells[cell] = position;
		}

		/// <summary>
		/// Goes on at row, the rows before it laid out.
		/// </summary>
		public void MoveTo(int row)
		{
			this.row = row;
			cells.Clear();
		}

		public bool IsValid()
		{
			return row < Math.Max(rowCount, 1);
		}

		public void Reset()
		{
			MoveTo(0);
		}

		public BlockObject Next(ContentContext context)
		{
			MoveTo(row + 1);
			return IsValid() ? this : null;
		}

		public FlowNode CreateText(FlowNode parent, ContentContext context)
		{
			return null;
		}

		public BlockObject Clone(BlockObject parent)
		{
			GridPosition copy = (GridPosition)MemberwiseClone();
			copy.cells = new Hashtable();
			foreach(DictionaryEntry entry in cells)
				copy.cells[entry.Key] = ((BlockObject)entry.Value).Clone(copy);
			return copy;
		}

		public bool HasPrevious()
		{
			return !IsFresh;
		}

		public void SkipToEnd()
		{
			MoveTo(Math.Max(rowCount, 1));
		}

		public bool IsComplete
		{
			get { return !IsValid(); }
		}

		public FoElement Element
		{
			get { return element; }
		}

		public void SetElement(FoElement element)
		{
			this.element = element;
			MoveTo(0);
		}
	}
}
