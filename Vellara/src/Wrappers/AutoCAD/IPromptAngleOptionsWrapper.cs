/*
 * Declares prompt options for an angle, optionally measured from a base point.
 */
using Autodesk.AutoCAD.Geometry;

namespace Vellara.Wrappers.AutoCAD
{
    public interface IPromptAngleOptionsWrapper
    {
        Point3d BasePoint { get; set; }
        bool UseBasePoint { get; set; }
    }
}
