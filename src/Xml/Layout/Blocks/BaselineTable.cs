using System;
using App.Core;
using App.Drawing.Charting;
using Xml.Layout.Spans;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// The baselines of a font at a size, each as its offset from the dominant baseline in
	/// points, in the font's orientation; BaselineShift moves them all.
	/// </summary>
	internal class BaselineTable
	{
		private IFontMetrics metrics;
		private FontAnchor dominant;
		private double size;
		private bool vertical;
		private double baselineShift;

		public BaselineTable(Orientation orientation, IFontMetrics metrics, FontAnchor dominant, double size)
		{
			this.metrics = metrics;
			this.dominant = dominant;
			this.size = size;
			this.vertical = orientation.Rotated.IsVertical;
		}

		public double this[FontAnchor anchor]
		{
			get
			{
				if(metrics == null || anchor == dominant)
					return 0;
				return (metrics.MeasureAnchor(anchor, Axis.Default, vertical) - metrics.MeasureAnchor(dominant, Axis.Default, vertical)) * size;
			}
		}

		public FontAnchor Dominant
		{
			get { return dominant; }
		}

		public double BaselineShift
		{
			get { return baselineShift; }
			set { baselineShift = value; }
		}
	}
}
