using System.Collections;

namespace App.Rendering
{
	/// <summary>
	/// One point of a polyline or polygon.
	/// </summary>
	internal class SvgPointAttribute
	{
		private SvgNumberAttribute x;
		private SvgNumberAttribute y;

		public SvgPointAttribute(double x, double y)
		{
			this.x = new SvgNumberAttribute(x);
			this.y = new SvgNumberAttribute(y);
		}

		public SvgNumberAttribute X
		{
			get { return x; }
		}

		public SvgNumberAttribute Y
		{
			get { return y; }
		}

		/// <summary>
		/// The points of a points attribute; an odd coordinate at the end is dropped.
		/// </summary>
		public static ArrayList ParseList(string text)
		{
			ArrayList numbers = SvgNode.ParseNumbers(text);
			ArrayList points = new ArrayList();
			for (int i = 0; i + 1 < numbers.Count; i += 2)
				points.Add(new SvgPointAttribute((double)numbers[i], (double)numbers[i + 1]));
			return points;
		}
	}
}
