using App.Core;

namespace App.Rendering
{
	/// <summary>
	/// A viewBox, "min-x min-y width height"; without one (or with a size not above zero) it is
	/// empty and its box is all zero.
	/// </summary>
	internal class SvgViewBox
	{
		private BoundingBox box = new BoundingBox(0, 0, 0, 0);
		private bool isEmpty = true;

		public SvgViewBox(string text)
		{
			System.Collections.ArrayList numbers = SvgNode.ParseNumbers(text);
			if (numbers.Count == 4 && (double)numbers[2] > 0 && (double)numbers[3] > 0)
			{
				double x = (double)numbers[0], y = (double)numbers[1];
				box = new BoundingBox(x, y, x + (double)numbers[2], y + (double)numbers[3]);
				isEmpty = false;
			}
		}

		public BoundingBox Box
		{
			get { return box; }
		}

		public bool IsEmpty
		{
			get { return isEmpty; }
		}
	}
}
