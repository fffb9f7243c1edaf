/*
 * The null value; PdfValue.Adopt returns it as it is, without setting a parent.
 */
namespace App.Markers
{
	internal interface PdfNull : PdfObject
	{
	}
}
