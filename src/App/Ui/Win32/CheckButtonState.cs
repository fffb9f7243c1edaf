namespace App.Ui.Win32
{
	/// <summary>
	/// States of the Button check box and radio parts of the visual styles.
	/// </summary>
	internal enum CheckButtonState
	{
		UncheckedEnabled = 1,
		UncheckedDisabled = 4,
		CheckedEnabled = 5,
		CheckedDisabled = 8,
		MixedEnabled = 9,
		MixedDisabled = 12
	}
}
