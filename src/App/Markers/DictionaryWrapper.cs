namespace App.Markers
{
	/// <summary>
	/// Base of the small views over one dictionary or array (ranges, pairs, article beads).
	/// </summary>
	internal class DictionaryWrapper : PdfWrapper
	{
		public DictionaryWrapper(PdfObject obj) : base(obj)
		{
		}
	}
}
