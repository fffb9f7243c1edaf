namespace App.Ui.Controls
{
	/// <summary>
	/// The header of one tab, as an ITabRenderer draws it.
	/// </summary>
	internal class TabHeader : TabItem
	{
	}
}
