/*
 * Declares a prompt result carrying a real number beside the common status and string.
 */
namespace Vellara.Wrappers.AutoCAD
{
    public interface IPromptDoubleResultWrapper : IPromptResultWrapper
    {
        double Value { get; }
    }
}
