/*
 * Wraps AutoCAD distance prompt options, rejecting null, and forwards the base point, default
 * value, 2D-only flag and base-point switch. Each setter writes straight to the wrapped options
 * used for the prompt.
 */
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;

namespace Vellara.Wrappers.AutoCAD
{
    internal class PromptDistanceOptionsWrapper : IPromptDistanceOptionsWrapper
    {
        public PromptDistanceOptions PromptDistanceOptions { get; }

        /// <summary>
        /// The prompt measures from this point only when UseBasePoint is true.
        /// </summary>
        public Point3d BasePoint
        {
            get => PromptDistanceOptions.BasePoint;
            set => PromptDistanceOptions.BasePoint = value;
        }

        public double DefaultValue
        {
            get => PromptDistanceOptions.DefaultValue;
            set => PromptDistanceOptions.DefaultValue = value;
        }

        /// <summary>
        /// When true, the distance is measured in the XY plane, ignoring Z.
        /// </summary>
        public bool Only2d
        {
            get => PromptDistanceOptions.Only2d;
            set => PromptDistanceOptions.Only2d = value;
        }

        public bool UseBasePoint
        {
            get => PromptDistanceOptions.UseBasePoint;
            set => PromptDistanceOptions.UseBasePoint = value;
        }

        public PromptDistanceOptionsWrapper(PromptDistanceOptions promptDistanceOptions)
        {
            PromptDistanceOptions = promptDistanceOptions ?? throw new ArgumentNullException(nameof(promptDistanceOptions));
        }
    }
}
