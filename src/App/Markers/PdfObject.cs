namespace App.Markers
{
	/// <summary>
	/// A direct PDF value (null, boolean, number, string, name, array, dictionary or stream), as
	/// opposed to a PdfReference, which stands for an indirect object.
	/// </summary>
	internal interface PdfObject : PdfItem
	{
		PdfObjectType Kind { get; }
	}
}
