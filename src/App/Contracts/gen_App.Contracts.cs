/*
 * Contract for a string transform with a priority and an on/off check.
 */
namespace App.Contracts
{
    internal interface ITextTransform
    {
        string Transform(string text);
        int GetPriority();
        bool IsEnabled();
    }
}
