namespace App.Ui.Controls
{
	/// <summary>
	/// Node behaviour of the grouped look (ViewControllers = Alternate).
	/// </summary>
	internal class AlternateNodeController : NodeRenderer
	{
	}
}
