/*
 * Lists four font styles, from plain to combined bold italic.
 */
namespace App.Drawing.Charting
{
	internal enum FontStyle
	{
		/// <summary>
		/// Zero, so a FontStyle left unset reads as Normal.
		/// </summary>
		Normal,
		Italic,
		Bold,
		BoldItalic
	}
}
