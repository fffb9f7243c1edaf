/*
 * Holds two static methods, Begin and Finish, that do nothing.
 */
namespace Core.Drawing.Pdf.Alt
{
	internal class PdfNoOp
	{
		public static void Begin ()
		{
		}

		public static void Finish ()
		{
		}
	}
}
