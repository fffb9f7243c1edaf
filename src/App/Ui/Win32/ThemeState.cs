namespace App.Ui.Win32
{
	/// <summary>
	/// States of a themed border part.
	/// </summary>
	internal enum ThemeState
	{
		Normal = 1,
		Disabled = 4
	}
}
