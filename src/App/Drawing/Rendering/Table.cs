/*
 * Builds an mtable's grid while parsing. Children that are not rows are wrapped in a row with one
 * cell, and row labels are pulled out. Cells are then laid into columns, with null placeholders
 * where a span covers a position, and short rows are padded with empty cells. If any row is
 * labelled, every row gains a label column at each end. ReadAttribute keeps the table attributes,
 * and each property returns the parsed one or creates and caches a default.
 */
using System;
using System.Collections;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// mtable: rows of cells with the table attributes. Every row is filled up to the same
	/// number of cells with empty ones; with labelled rows the labels take a column of their own
	/// at the side the side attribute names, the other end getting an empty column.
	/// </summary>
	internal class Table : ElementBase
	{
		/// <summary>
		/// A value's position in this array is the stored Side value; ReadAttribute maps anything
		/// not listed to 0, so an unknown side means left.
		/// </summary>
		private static readonly string[] sides = { "left", "right", "leftoverlap", "rightoverlap" };

		private AlignAttr align;
		private SpacingAttr rowSpacing;
		private SpacingAttr columnSpacing;
		private BorderAttr rowLines;
		private BorderAttr columnLines;
		private BorderAttr frame;
		private PositionAttr frameSpacing;
		private ListAttr columnWidths;
		private BooleanAttribute equalRows;
		private BooleanAttribute equalColumns;
		private IntegerAttribute side;
		private SizeAttr minLabelSpacing;
		/// <summary>
		/// The widest row after span expansion, in columns; the constructor adds 2 when labels get
		/// columns of their own.
		/// </summary>
		private int columnCount;
		private bool hasLabels;

		public Table(MathMlParser parser, MathMlEntityReader reader) : base(parser, reader)
		{
			ArrayList rows = new ArrayList();
			foreach(ElementBase node in Nodes)
			{
				TableRow row = node as TableRow;
				if(row == null)
				{
					// Anything else in a table stands in a row and cell of its own.
					row = new TableRow(parser);
					TableCell cell = new TableCell(parser);
					cell.Contents.Add(node);
					row.Contents.Add(cell);
				}
				hasLabels |= row.IsLabelled;
				rows.Add(row);
			}
			// Each column a cell covers beyond its first, in its own row or in the rows below it,
			// holds a null, so every cell stands at the index of its first column.
			ArrayList labels = new ArrayList();
			// spanned[c] counts how many more rows column c stays covered by a cell above.
			// Example: a cell with rowspan 2 and columnspan 2 at column 0 writes cell, null and
			// sets [2, 2]. The decrement leaves [1, 1], so the next row gets null, null and its
			// first cell lands at column 2.
			ArrayList spanned = new ArrayList();
			foreach(TableRow row in rows)
			{
				// Labels are kept in a list parallel to rows and taken out of their row, so they
				// take no grid column.
				labels.Add(row.IsLabelled ? row.Contents[0] : null);
				if(row.IsLabelled)
					row.Contents.RemoveAt(0);
				// The contents are copied and then cleared so the row can be rebuilt with
				// placeholders.
				ArrayList cells = new ArrayList(row.Contents);
				row.Contents.Clear();
				int column = 0;
				foreach(object item in cells)
				{
					while(column < spanned.Count && (int)spanned[column] > 0)
					{
						row.Contents.Add(null);
						column++;
					}
					row.Contents.Add(item);
					TableCell cell = item as TableCell;
					// An item that is not a cell takes one column and covers no row below; a span
					// below 1 counts as 1.
					int span = cell == null ? 1 : Math.Max(cell.ColumnSpan.Value, 1);
					for(int index = 0; index < span; index++, column++)
					{
						while(spanned.Count <= column)
							spanned.Add(0);
						spanned[column] = cell == null ? 0 : Math.Max(cell.RowSpan.Value, 1);
						if(index > 0)
							row.Contents.Add(null);
					}
				}
				// Each row uses up one row of every vertical span, never going below 0.
				for(int index = 0; index < spanned.Count; index++)
					spanned[index] = Math.Max((int)spanned[index] - 1, 0);
				columnCount = Math.Max(columnCount, row.Contents.Count);
			}
			bool labelsRight = Side.Value == 1 || Side.Value == 3;
			for(int index = 0; index < rows.Count; index++)
			{
				TableRow row = (TableRow)rows[index];
				// Each row is padded with empty cells to the widest row's width.
				while(row.Contents.Count < columnCount)
					row.Contents.Add(new TableCell(parser));
				if(hasLabels)
				{
					TableCell label = labels[index] as TableCell;
					// Labels on the left go first with an empty cell last; labels on the right go
					// last after an empty cell; a row without a label gets empty cells at both
					// ends.
					row.Contents.Insert(0, labelsRight || label == null ? new TableCell(parser) : label);
					row.Contents.Add(labelsRight && label != null ? label : new TableCell(parser));
				}
			}
			// This counts the two label columns just added to every row.
			if(hasLabels)
				columnCount += 2;
			Nodes.Clear();
			Nodes.AddRange(rows);
		}

		protected override void ReadAttribute(string name, string value)
		{
			switch(name)
			{
				case "align": align = new AlignAttr(Parser, value, name); break;
				case "rowspacing": rowSpacing = new SpacingAttr(Parser, value); break;
				case "columnspacing": columnSpacing = new SpacingAttr(Parser, value); break;
				case "rowlines": rowLines = new BorderAttr(Parser, value); break;
				case "columnlines": columnLines = new BorderAttr(Parser, value); break;
				case "frame": frame = new BorderAttr(Parser, value); break;
				case "framespacing": frameSpacing = new PositionAttr(Parser, value); break;
				case "width": width = new SizeAttr(Parser, value); break;
				case "columnwidth": columnWidths = new ListAttr(Parser, value); break;
				case "equalrows": equalRows = new BooleanAttribute(Parser, value); break;
				case "equalcolumns": equalColumns = new BooleanAttribute(Parser, value); break;
				// IndexOf gives -1 for an unknown value, which is raised to 0.
				case "side": side = new IntegerAttribute(Parser, Math.Max(Array.IndexOf(sides, value.Trim()), 0).ToString()); break;
				case "minlabelspacing": minLabelSpacing = new SizeAttr(Parser, value); break;
				default: base.ReadAttribute(name, value); break;
			}
		}

		public ArrayList Contents
		{
			get { return Nodes; }
		}

		public int ColumnCount
		{
			get { return columnCount; }
		}

		public bool HasLabels
		{
			get { return hasLabels; }
		}

		public AlignAttr Align
		{
			// Each property returns the attribute read from the element or, when it is absent,
			// creates its default once and keeps it in the field.
			get { return align != null ? align : align = new AlignAttr(Parser, "axis", "align"); }
		}

		public SpacingAttr RowSpacing
		{
			get { return rowSpacing != null ? rowSpacing : rowSpacing = new SpacingAttr(Parser, "1.0ex"); }
		}

		public SpacingAttr ColumnSpacing
		{
			get { return columnSpacing != null ? columnSpacing : columnSpacing = new SpacingAttr(Parser, "0.8em"); }
		}

		public BorderAttr RowLines
		{
			get { return rowLines != null ? rowLines : rowLines = new BorderAttr(Parser, "none"); }
		}

		public BorderAttr ColumnLines
		{
			get { return columnLines != null ? columnLines : columnLines = new BorderAttr(Parser, "none"); }
		}

		public BorderAttr Frame
		{
			get { return frame != null ? frame : frame = new BorderAttr(Parser, "none"); }
		}

		public PositionAttr FrameSpacing
		{
			get { return frameSpacing != null ? frameSpacing : frameSpacing = new PositionAttr(Parser, "0.4em 0.5ex"); }
		}

		public ListAttr ColumnWidths
		{
			get { return columnWidths != null ? columnWidths : columnWidths = new ListAttr(Parser, "auto"); }
		}

		public BooleanAttribute EqualRows
		{
			get { return equalRows != null ? equalRows : equalRows = new BooleanAttribute(Parser, "false"); }
		}

		public BooleanAttribute EqualColumns
		{
			get { return equalColumns != null ? equalColumns : equalColumns = new BooleanAttribute(Parser, "false"); }
		}

		/// <summary>
		/// 0 left, 1 right, 2 leftoverlap, 3 rightoverlap.
		/// </summary>
		public IntegerAttribute Side
		{
			// Without a side attribute, labels go on the right.
			get { return side != null ? side : side = new IntegerAttribute(Parser, "1"); }
		}

		public SizeAttr MinLabelSpacing
		{
			get { return minLabelSpacing != null ? minLabelSpacing : minLabelSpacing = new SizeAttr(Parser, "0.8em"); }
		}
	}
}
