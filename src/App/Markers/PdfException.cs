/*
 * The exception NameValidator returns for an empty name or one holding NUL.
 */
namespace App.Markers
{
	internal class PdfException : System.Exception
	{
		public PdfException(string message) : base(message)
		{
		}
	}
}
