/*
 * Wraps the JigPrompts a jig receives while sampling, so point acquisition during a drag goes
 * through wrapper types. Null is rejected at construction.
 */
using System;
using Autodesk.AutoCAD.EditorInput;

namespace Vellara.Wrappers.AutoCAD
{
    internal class JigPromptsWrapper : IJigPromptsWrapper
    {
        public JigPrompts JigPrompts { get; }

        public JigPromptsWrapper(JigPrompts jigPrompts)
        {
            JigPrompts = jigPrompts ?? throw new ArgumentNullException(nameof(jigPrompts));
        }

        public IPromptPointResultWrapper AcquirePoint(IJigPromptPointOptionsWrapper options)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            // The options must be a JigPromptPointOptionsWrapper. The native result is wrapped in
            // the same point result type that Editor prompts return.
            return new PromptPointResultWrapper(JigPrompts.AcquirePoint(((JigPromptPointOptionsWrapper)options).JigPromptPointOptions));
        }
    }
}
