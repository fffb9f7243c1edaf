namespace App.Ui.Controls
{
	/// <summary>
	/// The drop shadow of a popup; Depth is its width in pixels.
	/// </summary>
	internal class PopupShadow
	{
		public int Depth;
	}
}
