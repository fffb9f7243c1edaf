/*
 * A callback that takes an error message as its only argument.
 */
namespace App.Markers
{
	internal delegate void ErrorHandler(string message);
}
