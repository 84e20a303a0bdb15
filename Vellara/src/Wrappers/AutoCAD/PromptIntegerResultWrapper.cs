/*
 * Wraps an integer prompt result, keeping a typed reference beside the base's PromptResult so
 * Value reads without a cast; null already fails in the base constructor.
 */
using System;

using Autodesk.AutoCAD.EditorInput;

namespace Vellara.Wrappers.AutoCAD
{
    internal class PromptIntegerResultWrapper : PromptResultWrapper, IPromptIntegerResultWrapper
    {
        public PromptIntegerResult PromptIntegerResult { get; }

        public int Value => PromptIntegerResult.Value;

        public PromptIntegerResultWrapper(PromptIntegerResult promptIntegerResult) : base(promptIntegerResult)
        {
            PromptIntegerResult = promptIntegerResult ?? throw new ArgumentNullException(nameof(promptIntegerResult));
        }
    }
}
