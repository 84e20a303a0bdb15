/*
 * Declares prompt options for a distance: base point, default, 2D-only measuring and base point
 * use.
 */
using Autodesk.AutoCAD.Geometry;

namespace Vellara.Wrappers.AutoCAD
{
    public interface IPromptDistanceOptionsWrapper
    {
        Point3d BasePoint { get; set; }
        double DefaultValue { get; set; }
        bool Only2d { get; set; }
        bool UseBasePoint { get; set; }
    }
}
