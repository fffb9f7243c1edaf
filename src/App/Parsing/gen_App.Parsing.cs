/*
 * Three outcomes, with Continue as the zero, default value.
 */
namespace App.Parsing
{
    internal enum ParseResult
    {
        Continue,
        Skip,
        Stop
    }
}
