/*
 * Tab positions with explicit numbers, from None = 0 to Floating = 4.
 */
namespace App.Ui.Controls
{
	internal enum TabPlacement
	{
		None = 0,
		Auto = 1,
		Top = 2,
		Bottom = 3,
		Floating = 4
	}
}
