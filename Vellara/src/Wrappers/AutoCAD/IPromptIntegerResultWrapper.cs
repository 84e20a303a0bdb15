/*
 * Declares a prompt result carrying an integer beside the common status and string.
 */
namespace Vellara.Wrappers.AutoCAD
{
    public interface IPromptIntegerResultWrapper : IPromptResultWrapper
    {
        int Value { get; }
    }
}
