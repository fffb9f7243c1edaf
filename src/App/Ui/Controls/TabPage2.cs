namespace App.Ui.Controls
{
	/// <summary>
	/// A page of a tab control, built from a TabItem.
	/// </summary>
	internal class TabPage2 : TabItem
	{
	}
}
