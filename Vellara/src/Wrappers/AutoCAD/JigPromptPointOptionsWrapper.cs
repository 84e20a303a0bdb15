/*
 * Carries a native JigPromptPointOptions through the wrapper interface so that
 * JigPromptsWrapper.AcquirePoint can unwrap it. Null is rejected at construction.
 */
using System;
using Autodesk.AutoCAD.EditorInput;

namespace Vellara.Wrappers.AutoCAD
{
    internal class JigPromptPointOptionsWrapper : IJigPromptPointOptionsWrapper
    {
        public JigPromptPointOptions JigPromptPointOptions { get; }

        public JigPromptPointOptionsWrapper(JigPromptPointOptions jigPromptPointOptions)
        {
            JigPromptPointOptions = jigPromptPointOptions ?? throw new ArgumentNullException(nameof(jigPromptPointOptions));
        }
    }
}
