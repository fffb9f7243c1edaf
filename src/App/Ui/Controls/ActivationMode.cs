namespace App.Ui.Controls
{
	/// <summary>
	/// What moving through the tree with the keys does: select the node, or only focus it.
	/// </summary>
	internal enum ActivationMode
	{
		Select,
		FocusOnly
	}
}
