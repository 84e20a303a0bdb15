/*
 * Wraps a point prompt's result, holding a typed PromptPointResult beside the base's PromptResult
 * so Value returns the entered point without casting; null fails in the base constructor.
 */
using System;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

namespace Vellara.Wrappers.AutoCAD
{
    internal class PromptPointResultWrapper : PromptResultWrapper, IPromptPointResultWrapper
    {
        public PromptPointResult PromptPointResult { get; }

        public Point3d Value => PromptPointResult.Value;

        public PromptPointResultWrapper(PromptPointResult result) : base(result)
        {
            PromptPointResult = result ?? throw new ArgumentNullException(nameof(result));
        }
    }
}
