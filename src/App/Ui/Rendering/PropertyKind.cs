namespace App.Ui.Rendering
{
	/// <summary>
	/// The display property a docking pane passes on to its windows.
	/// </summary>
	internal enum PropertyKind
	{
		BackColor,
		CaptionFont,
		ActiveTextColor,
		InactiveTextColor
	}
}
