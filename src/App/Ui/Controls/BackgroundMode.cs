namespace App.Ui.Controls
{
	/// <summary>
	/// How a title bar fills its background: flat in the back colour, or as a gradient.
	/// </summary>
	internal enum BackgroundMode
	{
		None,
		Gradient
	}
}
