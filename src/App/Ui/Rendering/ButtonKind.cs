namespace App.Ui.Rendering
{
	/// <summary>
	/// Toolstrip is the toggle button under the name the painter reads, so a pushed toggle draws
	/// checked.
	/// </summary>
	internal enum ButtonKind
	{
		PushButton,
		ToggleButton,
		Toolstrip = ToggleButton
	}
}
