/*
 * Declares a named view record with its width, height, view direction, target, twist and center
 * point.
 */
using Autodesk.AutoCAD.Geometry;

namespace Vellara.Wrappers.AutoCAD
{
    public interface IViewTableRecordWrapper : ISymbolTableRecordWrapper
    {
        double Width { get; set; }
        double Height { get; set; }
        Vector3d ViewDirection { get; set; }
        Point3d Target { get; set; }
        double ViewTwist { get; set; }
        Point2d CenterPoint { get; set; }
    }
}
