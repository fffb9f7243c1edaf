namespace App.Ui.Controls
{
	/// <summary>
	/// Normal runs a title bar gradient from the back colour to the gradient colour; Reversed the other way.
	/// </summary>
	internal enum GradientStyle
	{
		Normal,
		Reversed
	}
}
