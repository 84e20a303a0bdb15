/*
 * Declares the contract for a lightweight polyline: closure, widths, length, area, normal and
 * per-vertex access to 2D and 3D points, bulges and line or arc segments. Vertices and the
 * segments that start at them share one index.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Vellara.Wrappers.AutoCAD
{
    public interface IPolylineWrapper : ICurveWrapper, IEntityWrapper, IDBObjectWrapper, IDisposable
    {
        /// <summary>
        /// Exposes the underlying Polyline itself, so callers can work outside the wrapper.
        /// </summary>
        Polyline Polyline { get; }
        bool Closed { get; set; }
        int NumberOfVertices { get; }
        bool HasWidth { get; }
        double ConstantWidth { get; set; }
        double Length { get; }
        double Area { get; }
        bool HasBulges { get; }
        bool IsOnlyLines { get; }
        Vector3d Normal { get; }
        IObjectIdWrapper BlockId { get; }
        void SetWidth(double width);
        Point2d GetPoint2dAt(int index);
        void SetPointAt(int index, Point2d point);
        double GetBulgeAt(int vertexIndex);
        /// <summary>
        /// Besides the position, this overload sets the bulge of the segment that starts here and
        /// its start and end widths; the two-argument overload gives only the position.
        /// </summary>
        void AddVertexAt(int vertexIndex, Point2d point, double bulge, double startWidth, double endWidth);
        void AddVertexAt(int vertexIndex, Point2d point);
        void MaximizeMemory();
        Point3d GetPoint3dAt(int vertexIndex);
        CircularArc2d GetArcSegment2dAt(int vertexIndex);
        LineSegment3d GetLineSegmentAt(int vertexIndex);
        CircularArc3d GetArcSegmentAt(int vertexIndex);
        /// <summary>
        /// The segment type tells callers which segment getter applies: the line getters for a line
        /// segment, the arc getters for an arc.
        /// </summary>
        SegmentType GetSegmentType(int vertexIndex);
        LineSegment2d GetLineSegment2dAt(int vertexIndex);
        void MinimizeMemory();
        void SetBulgeAt(int vertexIndex, double bulge);
    }
}
