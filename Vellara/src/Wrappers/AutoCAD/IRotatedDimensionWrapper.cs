/*
 * Declares a rotated linear dimension: rotation, normal, the two extension-line points, the
 * dimension-line point and the read-only measurement, plus the text, Dimpost and style settings.
 * DimBlockId and DimBlockPosition have no setters, so the dimension's block can be read but not
 * replaced through this contract.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Vellara.Wrappers.AutoCAD
{
    public interface IRotatedDimensionWrapper : IEntityWrapper, IDBObjectWrapper, IDisposable
    {
        double Rotation { get; set; }
        Vector3d Normal { get; }
        Point3d XLine1Point { get; set; }
        Point3d XLine2Point { get; set; }
        double Measurement { get; }
        string DimensionStyleName { get; }
        Point3d DimLinePoint { get; set; }
        string DimensionText { get; set; }
        string Dimpost { get; set; }
        IObjectIdWrapper DimensionStyle { get; set; }
        Point3d DimBlockPosition { get; }
        IObjectIdWrapper DimBlockId { get; }
    }
}
