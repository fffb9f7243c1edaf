namespace App.Ui.Rendering
{
	/// <summary>
	/// Whether a drag started by one of the kit's controls is under way.
	/// </summary>
	internal class DragState
	{
		public static bool IsDragging;
	}
}
