namespace App.Core
{
	/// <summary>
	/// The four corners of a box, kept as a quadrilateral so that a rotated or sheared box keeps
	/// its shape. Corners go counter-clockwise from the lower left.
	/// </summary>
	internal class BoundsTransform
	{
		public double X1, Y1, X2, Y2, X3, Y3, X4, Y4;

		public BoundsTransform(BoundingBox box)
		{
			X1 = box.Left; Y1 = box.Bottom;
			X2 = box.Right; Y2 = box.Bottom;
			X3 = box.Right; Y3 = box.Top;
			X4 = box.Left; Y4 = box.Top;
		}

		/// <summary>
		/// The smallest upright box holding the four corners.
		/// </summary>
		public BoundingBox Bounds
		{
			get
			{
				return new BoundingBox(System.Math.Min(System.Math.Min(X1, X2), System.Math.Min(X3, X4)), System.Math.Min(System.Math.Min(Y1, Y2), System.Math.Min(Y3, Y4)),
					System.Math.Max(System.Math.Max(X1, X2), System.Math.Max(X3, X4)), System.Math.Max(System.Math.Max(Y1, Y2), System.Math.Max(Y3, Y4)));
			}
		}
	}
}
