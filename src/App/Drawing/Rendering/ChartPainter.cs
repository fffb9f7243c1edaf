using System;
using App.Drawing.Document.Loaders;
using Reader.Drawing;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// Lays out the formula a parser read and draws it: Format builds the box tree, Paint draws it
	/// with its left edge at the page's left and its bottom at the page's bottom. Offset and
	/// Extent are the formula's height above and depth below its baseline.
	/// </summary>
	internal class ChartPainter
	{
		private MathMlParser parser;
		private LayoutBox root;

		public ChartPainter(MathMlParser parser)
		{
			this.parser = parser;
		}

		public void Format(XpsDrawingContext context)
		{
			root = new LayoutBox(null, null);
			foreach(ElementBase element in parser.Contents)
			{
				element.Inherit(parser.FontState);
				LayoutBox box = root.FormatChild(element, context);
				root.End = root.End + box.Width;
				root.Ascent = Math.Max(root.Ascent, box.Ascent);
				root.Descent = Math.Max(root.Descent, box.Descent);
			}
		}

		public void Paint(PageBase page)
		{
			root.Paint(page, page.Bounds.Bottom + root.Descent);
		}

		public double Width
		{
			get { return root.Width; }
		}

		public double Height
		{
			get { return root.Height; }
		}

		public double Offset
		{
			get { return root.Ascent; }
		}

		public double Extent
		{
			get { return root.Descent; }
		}
	}
}
