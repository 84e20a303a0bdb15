/*
 * Wraps a selection prompt's result. Value is null when the result has no selection set; otherwise
 * each read wraps the set anew. Status is converted by enum cast.
 */
using Autodesk.AutoCAD.EditorInput;

namespace Vellara.Wrappers.AutoCAD
{
    internal class PromptSelectionResultWrapper : IPromptSelectionResultWrapper
    {
        public PromptSelectionResult Result { get; }

        public ISelectionSetWrapper Value => Result.Value == null ? null : new SelectionSetWrapper(Result.Value);

        public PromptStatusWrapper Status => (PromptStatusWrapper)Result.Status;

        public PromptSelectionResultWrapper(PromptSelectionResult result)
        {
            Result = result;
        }
    }
}
