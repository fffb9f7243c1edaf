namespace App.Ui.Win32
{
	/// <summary>
	/// States of the TreeView glyph part of the visual styles.
	/// </summary>
	internal enum ToggleState
	{
		Closed = 1,
		Open = 2
	}
}
