namespace App.Ui.Win32
{
	/// <summary>
	/// Parts of the Button class of the visual styles.
	/// </summary>
	internal enum CheckPart
	{
		Radio = 2,
		Checkbox = 3
	}
}
