/*
 * Animation setting with two values, None and System.
 */
namespace App.Ui.Rendering
{
	internal enum AnimationStyle
	{
		None,
		System
	}
}
