/*
 * Wraps AutoCAD angle prompt options, rejecting null, and passes BasePoint and UseBasePoint
 * straight through, so changes apply to the options used for the prompt.
 */
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;

namespace Vellara.Wrappers.AutoCAD
{
    internal class PromptAngleOptionsWrapper : IPromptAngleOptionsWrapper
    {
        public PromptAngleOptions PromptAngleOptions { get; }

        /// <summary>
        /// The prompt uses this point only when UseBasePoint is true.
        /// </summary>
        public Point3d BasePoint
        {
            get => PromptAngleOptions.BasePoint;
            set => PromptAngleOptions.BasePoint = value;
        }

        public bool UseBasePoint
        {
            get => PromptAngleOptions.UseBasePoint;
            set => PromptAngleOptions.UseBasePoint = value;
        }

        public PromptAngleOptionsWrapper(PromptAngleOptions promptAngleOptions)
        {
            PromptAngleOptions = promptAngleOptions ?? throw new ArgumentNullException(nameof(promptAngleOptions));
        }
    }
}
