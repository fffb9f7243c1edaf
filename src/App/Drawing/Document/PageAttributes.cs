namespace App.Drawing.Document
{
	/// <summary>
	/// The transform that places a page view: an AffineTransform under the name the views use.
	/// </summary>
	internal class PageAttributes : Reader.Drawing.AffineTransform
	{
		public PageAttributes()
		{
		}

		public PageAttributes(double[] values) : base(values)
		{
		}
	}
}
