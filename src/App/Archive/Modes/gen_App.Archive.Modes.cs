/*
 * A three-valued mode whose zero, and so default, value is Default.
 */
namespace App.Archive.Modes
{
    internal enum Mode
    {
        Default = 0,
        Fastest = 1,
        Smallest = 2
    }
}
