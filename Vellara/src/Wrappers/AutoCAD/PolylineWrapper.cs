/*
 * Exposes an AutoCAD lightweight polyline through IPolylineWrapper, forwarding every property and
 * vertex operation to the Polyline held by the CurveWrapper base. Nothing is cached, so each read
 * goes to the live entity. ID results come back as new ObjectIdWrapper instances. Vertex indices
 * are passed straight through. Only SetPointAt checks an index itself; every other range check is
 * left to the Polyline methods.
 */
using System;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;

namespace Vellara.Wrappers.AutoCAD
{
    internal class PolylineWrapper : CurveWrapper, IPolylineWrapper
    {
        /// <summary>
        /// Casts the DBObject stored by the base class on every use, so the wrapped object must be
        /// a Polyline, which the constructor's parameter type ensures.
        /// </summary>
        public Polyline Polyline => (Polyline)DBObject;

        public bool Closed
        {
            get { return Polyline.Closed; }
            set { Polyline.Closed = value; }
        }

        public int NumberOfVertices => Polyline.NumberOfVertices;

        public bool HasWidth => Polyline.HasWidth;

        public double ConstantWidth
        {
            get { return Polyline.ConstantWidth; }
            set { Polyline.ConstantWidth = value; }
        }

        public double Length => Polyline.Length;

        public double Area => Polyline.Area;

        public bool HasBulges => Polyline.HasBulges;

        public bool IsOnlyLines => Polyline.IsOnlyLines;

        public Vector3d Normal => Polyline.Normal;

        /// <summary>
        /// A new ObjectIdWrapper is built on each read, so two reads give distinct wrapper objects
        /// for the same block ID.
        /// </summary>
        public IObjectIdWrapper BlockId => new ObjectIdWrapper(Polyline.BlockId);

        public double Elevation { get => Polyline.Elevation; set => Polyline.Elevation = value; }

        public PolylineWrapper(Polyline polyline) : base(polyline)
        {
        }

        /// <summary>
        /// Has the same effect as assigning the ConstantWidth setter.
        /// </summary>
        public void SetWidth(double width)
        {
            Polyline.ConstantWidth = width;
        }

        public Point2d GetPoint2dAt(int vertexIndex)
        {
            return Polyline.GetPoint2dAt(vertexIndex);
        }

        public void SetPointAt(int index, Point2d point)
        {
            // Negative indices are rejected here, with the parameter name. Indices past the last
            // vertex are passed on for Polyline.SetPointAt to handle.
            if(index < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            Polyline.SetPointAt(index, point);
        }

        public double GetBulgeAt(int vertexIndex)
        {
            return Polyline.GetBulgeAt(vertexIndex);
        }

        public void AddVertexAt(int vertexIndex, Point2d point, double bulge, double startWidth, double endWidth)
        {
            Polyline.AddVertexAt(vertexIndex, point, bulge, startWidth, endWidth);
        }

        /// <summary>
        /// Inserts a straight vertex: the bulge is 0 and both widths are copied from the current
        /// ConstantWidth. For example, on a polyline of constant width 2.0, the new vertex gets
        /// start and end widths of 2.0.
        /// </summary>
        public void AddVertexAt(int vertexIndex, Point2d point)
        {
            Polyline.AddVertexAt(vertexIndex, point, 0, Polyline.ConstantWidth, Polyline.ConstantWidth);
        }

        public void MaximizeMemory()
        {
            Polyline.MaximizeMemory();
        }

        public Point3d GetPoint3dAt(int vertexIndex)
        {
            return Polyline.GetPoint3dAt(vertexIndex);
        }

        public CircularArc2d GetArcSegment2dAt(int index)
        {
            return Polyline.GetArcSegment2dAt(index);
        }

        public LineSegment3d GetLineSegmentAt(int vertexIndex)
        {
            return Polyline.GetLineSegmentAt(vertexIndex);
        }

        public CircularArc3d GetArcSegmentAt(int vertexIndex)
        {
            return Polyline.GetArcSegmentAt(vertexIndex);
        }

        public SegmentType GetSegmentType(int vertexIndex)
        {
            // Vellara's SegmentType (Arc, Line) is not ordered as AutoCAD's (Line, Arc, Coincident, Point, Empty):
            // mapped by name, a segment that is not an arc being a (possibly degenerate) line.
            return Polyline.GetSegmentType(vertexIndex) == Autodesk.AutoCAD.DatabaseServices.SegmentType.Arc ? SegmentType.Arc : SegmentType.Line;
        }

        public LineSegment2d GetLineSegment2dAt(int vertexIndex)
        {
            return Polyline.GetLineSegment2dAt(vertexIndex);
        }

        public void MinimizeMemory()
        {
            Polyline.MinimizeMemory();
        }

        public void SetBulgeAt(int vertexIndex, double bulge)
        {
            Polyline.SetBulgeAt(vertexIndex, bulge);
        }

        public void RemoveVertexAt(int vertexIndex)
        {
            Polyline.RemoveVertexAt(vertexIndex);
        }

        public double GetStartWidthAt(int vertexIndex)
        {
            return Polyline.GetStartWidthAt(vertexIndex);
        }

        public double GetEndWidthAt(int vertexIndex)
        {
            return Polyline.GetEndWidthAt(vertexIndex);
        }

        public bool OnSegmentAt(int vertexIndex, Point2d pt2d, double value)
        {
            return Polyline.OnSegmentAt(vertexIndex, pt2d, value);
        }

        public void ConvertFrom(IEntityWrapper entity, bool transferId)
        {
            // Null is rejected before the cast. A non-null entity that is not an EntityWrapper
            // fails the cast with InvalidCastException. transferId reaches Polyline.ConvertFrom
            // unchanged.
            if(entity == null)
            {
                throw new ArgumentNullException(nameof(entity));
            }
            Polyline.ConvertFrom(((EntityWrapper)entity).Entity, transferId);
        }

        public void Extend(bool extendStart, Point3d toPoint)
        {
            Polyline.Extend(extendStart, toPoint);
        }
    }
}
