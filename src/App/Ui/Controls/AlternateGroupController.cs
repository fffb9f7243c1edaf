namespace App.Ui.Controls
{
	/// <summary>
	/// Level painter of the grouped look (ViewControllers = Alternate).
	/// </summary>
	internal class AlternateGroupController : TreeNodePainter
	{
	}
}
