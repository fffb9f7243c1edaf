namespace App.Ui.Controls
{
	/// <summary>
	/// How many nodes of a tree can be selected.
	/// </summary>
	internal enum NodeSelectionMode
	{
		None,
		Single,
		Multiple
	}
}
