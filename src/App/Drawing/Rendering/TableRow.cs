using System;
using System.Collections;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// mtr and mlabeledtr: the cells of a row; an element that is no mtd stands in a cell of its
	/// own. The first cell of mlabeledtr is its label.
	/// </summary>
	internal class TableRow : ElementBase
	{
		public TableRow(MathMlParser parser) : base(parser)
		{
		}

		public TableRow(MathMlParser parser, MathMlEntityReader reader) : base(parser, reader)
		{
			for(int index = 0; index < Nodes.Count; index++)
			{
				if(!(Nodes[index] is TableCell) && !(Nodes[index] is RuleElement))
				{
					TableCell cell = new TableCell(parser);
					cell.Contents.Add(Nodes[index]);
					Nodes[index] = cell;
				}
			}
		}

		public ArrayList Contents
		{
			get { return Nodes; }
		}

		public bool IsLabelled
		{
			get { return Name == "mlabeledtr" && Nodes.Count > 0; }
		}

		/// <summary>
		/// The columns the row's cells cover.
		/// </summary>
		public int CellCount
		{
			get
			{
				int count = 0;
				foreach(object node in Nodes)
				{
					TableCell cell = node as TableCell;
					if(cell != null)
						count += Math.Max(cell.ColumnSpan.Value, 1);
				}
				return count;
			}
		}
	}
}
