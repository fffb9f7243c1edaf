using System;
using App.Core;

namespace Xml.Layout.Spans
{
	/// <summary>
	/// A glyph's turn, in degrees counter-clockwise (a multiple of 90), within a writing mode.
	/// </summary>
	internal struct Orientation
	{
		private int angle;
		private BidiDirection direction;

		public Orientation(int angle, BidiDirection direction)
		{
			this.angle = angle;
			this.direction = direction;
		}

		public int Angle
		{
			get { return angle; }
		}

		public BidiDirection Direction
		{
			get { return direction; }
		}

		/// <summary>
		/// The writing mode turned by the angle.
		/// </summary>
		public BidiDirection Rotated
		{
			get { return BidiDirection.Rotate(direction, angle); }
		}
	}
}
