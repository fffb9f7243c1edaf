using App.Ui.Rendering;

namespace App.Ui.Captions
{
	/// <summary>
	/// The IDE caption's names for the display properties the manager passes on.
	/// </summary>
	internal enum ThemeAttribute
	{
		TextFont = PropertyKind.CaptionFont,
		CaptionTextActive = PropertyKind.ActiveTextColor,
		CaptionTextInactive = PropertyKind.InactiveTextColor
	}
}
