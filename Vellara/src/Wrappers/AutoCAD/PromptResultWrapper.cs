/*
 * Base wrapper for prompt results; it holds the non-null PromptResult that the derived result
 * wrappers cast or reference.
 */
using System;

using Autodesk.AutoCAD.EditorInput;

namespace Vellara.Wrappers.AutoCAD
{
    public class PromptResultWrapper : IPromptResultWrapper
    {
        public PromptResult PromptResult { get; }

        /// <summary>
        /// A plain enum cast, so PromptStatusWrapper's numeric values must match PromptStatus
        /// member for member.
        /// </summary>
        public PromptStatusWrapper Status => (PromptStatusWrapper)PromptResult.Status;

        public string StringResult => PromptResult.StringResult;

        public PromptResultWrapper(PromptResult result)
        {
            PromptResult = result ?? throw new ArgumentNullException(nameof(result));
        }
    }
}
