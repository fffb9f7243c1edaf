/*
 * Three open modes, numbered from zero: Create, Read and Append.
 */
namespace App.Markers
{
	internal enum OpenMode
	{
		Create = 0,
		Read = 1,
		Append = 2,
	}
}
