namespace App.Model
{
	/// <summary>
	/// The metrics of a single character.
	/// </summary>
	internal class CharMetric
	{
		public int Code;
		public double Width;
		/// <summary>
		/// Each metric starts with a four-element box, all zeros until it is set.
		/// </summary>
		public int[] BBox = new int[4];
	}
}
