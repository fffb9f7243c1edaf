/*
 * Holds constant strings for a missed-character message and a library prefix.
 */
namespace App.Markers
{
	internal sealed class ErrorMessages
	{
		public const string MissedCharacter = "Missed character";
		public const string LibraryPrefix = "Dalronia.PDFP";
	}
}
