/*
 * Declares a selection result, a status and the selected set; it does not extend the common prompt
 * result.
 */
namespace Vellara.Wrappers.AutoCAD
{
    public interface IPromptSelectionResultWrapper
    {
        PromptStatusWrapper Status { get; }
        ISelectionSetWrapper Value { get; }
    }
}
