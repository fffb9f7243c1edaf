namespace App.Ui.Rendering
{
	/// <summary>
	/// A callback type that takes no arguments and returns nothing.
	/// </summary>
	internal delegate void CollectionResetHandler();
}
