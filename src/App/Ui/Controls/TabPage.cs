namespace App.Ui.Controls
{
	/// <summary>
	/// One page of a pane's tab control.
	/// </summary>
	internal class TabPage : System.Windows.Forms.TabPage
	{
		public TabPage(string text) : base(text)
		{
		}
	}
}
