using System;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// mtd: a row of content with the rows and columns it spans. Height is the share of its height
	/// each spanned row must give it, set while the row is formatted.
	/// </summary>
	internal class TableCell : MathRow
	{
		private IntegerAttribute rowSpan;
		private IntegerAttribute columnSpan;
		private double height;

		public TableCell(MathMlParser parser) : base(parser)
		{
		}

		public TableCell(MathMlParser parser, MathMlEntityReader reader) : base(parser, reader)
		{
		}

		protected override void ReadAttribute(string name, string value)
		{
			switch(name)
			{
				case "rowspan": rowSpan = new IntegerAttribute(Parser, value); break;
				case "columnspan": columnSpan = new IntegerAttribute(Parser, value); break;
				default: base.ReadAttribute(name, value); break;
			}
		}

		public IntegerAttribute RowSpan
		{
			get { return rowSpan != null ? rowSpan : rowSpan = new IntegerAttribute(Parser, "1"); }
		}

		public IntegerAttribute ColumnSpan
		{
			get { return columnSpan != null ? columnSpan : columnSpan = new IntegerAttribute(Parser, "1"); }
		}

		public new double Height
		{
			get { return height; }
			set { height = value; }
		}
	}
}
