/*
 * Declares the base prompt result, a status and a string, which the typed results extend.
 */
namespace Vellara.Wrappers.AutoCAD
{
    public interface IPromptResultWrapper
    {
        PromptStatusWrapper Status { get; }
        string StringResult { get; }
    }
}
