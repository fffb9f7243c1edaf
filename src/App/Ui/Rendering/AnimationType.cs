/*
 * Animation kind with two values, None and System.
 */
namespace App.Ui.Rendering
{
	internal enum AnimationType
	{
		None,
		System
	}
}
