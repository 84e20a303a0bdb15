// Stands in for AutoCAD's API (Autodesk.AutoCAD.DatabaseServices.Polyline): the lightweight polyline with
// bulges and widths in its object coordinate system (Normal, Elevation); segments, length and area with arcs,
// extents, offset curves, intersections, transformation. Written from the add-in's callers.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Polyline : Curve
    {
        private struct Vertex
        {
            public Point2d Point;
            public double Bulge;
            public double StartWidth;
            public double EndWidth;
        }

        private const double BulgeTolerance = 1e-10;

        private List<Vertex> vertices = new List<Vertex>();
        private bool closed;
        private double constantWidth;
        private double elevation;
        private Vector3d normal = Vector3d.ZAxis;

        public Polyline()
        {
        }

        public Polyline(int vertices)
        {
            this.vertices.Capacity = Math.Max(vertices, 0);
        }

        public int NumberOfVertices => vertices.Count;

        public bool Closed
        {
            get => closed;
            set { AssertWriteEnabled(); closed = value; }
        }

        /// <summary>The width shared by every segment (the last one set when the segments differ).</summary>
        public double ConstantWidth
        {
            get
            {
                if (vertices.Count == 0)
                {
                    return constantWidth;
                }
                double w = vertices[0].StartWidth;
                foreach (var v in vertices)
                {
                    if (v.StartWidth != w || v.EndWidth != w)
                    {
                        return constantWidth;
                    }
                }
                return w;
            }
            set
            {
                AssertWriteEnabled();
                constantWidth = value;
                for (int i = 0; i < vertices.Count; i++)
                {
                    var v = vertices[i];
                    v.StartWidth = v.EndWidth = value;
                    vertices[i] = v;
                }
            }
        }

        public double Elevation
        {
            get => elevation;
            set { AssertWriteEnabled(); elevation = value; }
        }

        public Vector3d Normal
        {
            get => normal;
            set { AssertWriteEnabled(); normal = value.GetNormal(); }
        }

        public bool HasBulges
        {
            get
            {
                foreach (var v in vertices)
                {
                    if (Math.Abs(v.Bulge) > BulgeTolerance)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool HasWidth
        {
            get
            {
                foreach (var v in vertices)
                {
                    if (v.StartWidth != 0 || v.EndWidth != 0)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsOnlyLines => !HasBulges;

        /// <summary>Inserts a vertex before <paramref name="index"/> (index = NumberOfVertices appends). A negative width takes the constant width.</summary>
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            AssertWriteEnabled();
            if (index < 0 || index > vertices.Count)
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput);
            }
            vertices.Insert(index, new Vertex
            {
                Point = pt,
                Bulge = bulge,
                StartWidth = startWidth < 0 ? constantWidth : startWidth,
                EndWidth = endWidth < 0 ? constantWidth : endWidth
            });
        }

        public void RemoveVertexAt(int index)
        {
            AssertWriteEnabled();
            CheckIndex(index);
            vertices.RemoveAt(index);
        }

        public void SetPointAt(int index, Point2d pt)
        {
            AssertWriteEnabled();
            CheckIndex(index);
            var v = vertices[index];
            v.Point = pt;
            vertices[index] = v;
        }

        public Point2d GetPoint2dAt(int index)
        {
            CheckIndex(index);
            return vertices[index].Point;
        }

        public Point3d GetPoint3dAt(int index)
        {
            CheckIndex(index);
            return ToWcs(vertices[index].Point);
        }

        public double GetBulgeAt(int index)
        {
            CheckIndex(index);
            return vertices[index].Bulge;
        }

        public void SetBulgeAt(int index, double bulge)
        {
            AssertWriteEnabled();
            CheckIndex(index);
            var v = vertices[index];
            v.Bulge = bulge;
            vertices[index] = v;
        }

        public double GetStartWidthAt(int index)
        {
            CheckIndex(index);
            return vertices[index].StartWidth;
        }

        public double GetEndWidthAt(int index)
        {
            CheckIndex(index);
            return vertices[index].EndWidth;
        }

        /// <summary>
        /// Both methods do nothing in this stub. AutoCAD uses them to change how the polyline is
        /// held in memory, and that does not change its vertices or its geometry.
        /// </summary>
        public void MaximizeMemory()
        {
        }

        public void MinimizeMemory()
        {
        }

        public override Point3d StartPoint
        {
            get => vertices.Count == 0 ? ToWcs(Point2d.Origin) : GetPoint3dAt(0);
            set => throw new NotImplementedException();
        }

        public override Point3d EndPoint
        {
            get
            {
                if (vertices.Count == 0)
                {
                    return ToWcs(Point2d.Origin);
                }
                return closed ? GetPoint3dAt(0) : GetPoint3dAt(vertices.Count - 1);
            }
            set => throw new NotImplementedException();
        }

        /// <summary>Line when the bulge is nil, Arc otherwise; Coincident for two equal points, Point for a lone vertex, Empty without vertices.</summary>
        public SegmentType GetSegmentType(int index)
        {
            if (vertices.Count == 0)
            {
                return SegmentType.Empty;
            }
            CheckIndex(index);
            if (!HasSegment(index))
            {
                return SegmentType.Point;
            }
            var p1 = vertices[index].Point;
            var p2 = vertices[(index + 1) % vertices.Count].Point;
            if (p1.IsEqualTo(p2))
            {
                return SegmentType.Coincident;
            }
            return Math.Abs(vertices[index].Bulge) > BulgeTolerance ? SegmentType.Arc : SegmentType.Line;
        }

        /// <summary>Length of all segments, arcs included.</summary>
        public double Length
        {
            get
            {
                double length = 0;
                for (int i = 0; i < vertices.Count; i++)
                {
                    if (!HasSegment(i))
                    {
                        continue;
                    }
                    var p1 = vertices[i].Point;
                    var p2 = vertices[(i + 1) % vertices.Count].Point;
                    double chord = p1.GetDistanceTo(p2);
                    double b = vertices[i].Bulge;
                    if (Math.Abs(b) > BulgeTolerance && chord > 0)
                    {
                        double angle = 4 * Math.Atan(Math.Abs(b));
                        double radius = chord * (1 + b * b) / (4 * Math.Abs(b));
                        length += radius * angle;
                    }
                    else
                    {
                        length += chord;
                    }
                }
                return length;
            }
        }

        /// <summary>Area enclosed by the polyline taken as closed, arc segments included.</summary>
        public double Area
        {
            get
            {
                int n = vertices.Count;
                if (n < 2)
                {
                    return 0;
                }
                double area = 0;
                for (int i = 0; i < n; i++)
                {
                    var p1 = vertices[i].Point;
                    var p2 = vertices[(i + 1) % n].Point;
                    area += (p1.X * p2.Y - p2.X * p1.Y) / 2;
                    double b = vertices[i].Bulge;
                    if ((closed || i < n - 1) && Math.Abs(b) > BulgeTolerance)
                    {
                        double chord = p1.GetDistanceTo(p2);
                        double angle = 4 * Math.Atan(Math.Abs(b));
                        double radius = chord * (1 + b * b) / (4 * Math.Abs(b));
                        area += Math.Sign(b) * radius * radius * (angle - Math.Sin(angle)) / 2;
                    }
                }
                return Math.Abs(area);
            }
        }

        /// <summary>The polyline moved by <paramref name="offsetDist"/> to the right of its direction (left when negative), arcs kept concentric.</summary>
        public override DBObjectCollection GetOffsetCurves(double offsetDist)
        {
            int n = vertices.Count;
            int segments = closed ? n : n - 1;
            var result = new DBObjectCollection();
            if (segments < 1)
            {
                return result;
            }
            var starts = new Point2d[segments];
            var ends = new Point2d[segments];
            for (int i = 0; i < segments; i++)
            {
                var p1 = vertices[i].Point;
                var p2 = vertices[(i + 1) % n].Point;
                double b = vertices[i].Bulge;
                if (Math.Abs(b) > BulgeTolerance && !p1.IsEqualTo(p2))
                {
                    CurveGeometry.BulgeArc(p1, p2, b, out var c, out var r, out _, out _);
                    double r2 = b > 0 ? r + offsetDist : r - offsetDist;
                    starts[i] = c + c.GetVectorTo(p1) * (r2 / r);
                    ends[i] = c + c.GetVectorTo(p2) * (r2 / r);
                }
                else
                {
                    var d = p1.GetVectorTo(p2);
                    var right = d.Length > 0 ? new Vector2d(d.Y, -d.X) * (offsetDist / d.Length) : new Vector2d(0, 0);
                    starts[i] = p1 + right;
                    ends[i] = p2 + right;
                }
            }
            var offset = new Polyline();
            offset.SetPropertiesFrom(this);
            offset.normal = normal;
            offset.elevation = elevation;
            offset.closed = closed;
            for (int k = 0; k < n; k++)
            {
                Point2d pt;
                int incoming = k - 1 < 0 ? (closed ? segments - 1 : -1) : k - 1;
                int outgoing = k < segments ? k : -1;
                if (outgoing < 0)
                {
                    pt = ends[incoming];
                }
                else if (incoming < 0 || IsArcSegment(outgoing))
                {
                    pt = starts[outgoing];
                }
                else if (IsArcSegment(incoming))
                {
                    pt = ends[incoming];
                }
                else
                {
                    pt = LineJoin(starts[incoming], ends[incoming], starts[outgoing], ends[outgoing]);
                }
                offset.vertices.Add(new Vertex { Point = pt, Bulge = vertices[k].Bulge });
            }
            result.Add(offset);
            return result;
        }

        private static Point2d LineJoin(Point2d a1, Point2d a2, Point2d b1, Point2d b2)
        {
            double d1x = a2.X - a1.X, d1y = a2.Y - a1.Y, d2x = b2.X - b1.X, d2y = b2.Y - b1.Y;
            double den = d1x * d2y - d1y * d2x;
            if (Math.Abs(den) < 1e-12)
            {
                return b1;
            }
            double t = ((b1.X - a1.X) * d2y - (b1.Y - a1.Y) * d2x) / den;
            return new Point2d(a1.X + t * d1x, a1.Y + t * d1y);
        }

        /// <summary>
        /// This method, ConvertFrom and Extend all throw NotImplementedException here. AutoCAD's
        /// polyline actually tests a point against a segment, converts another entity into itself,
        /// and extends an end to a point.
        /// </summary>
        public bool OnSegmentAt(int index, Point2d pt2d, double value) => throw new NotImplementedException();

        public void ConvertFrom(Entity entity, bool transferId) => throw new NotImplementedException();

        public void Extend(bool extendStart, Point3d toPoint) => throw new NotImplementedException();

        internal override List<CurvePiece> GetPieces()
        {
            var pieces = new List<CurvePiece>();
            int n = vertices.Count;
            int segments = closed ? n : n - 1;
            for (int i = 0; i < segments; i++)
            {
                var p1 = GetPoint3dAt(i);
                var p2 = GetPoint3dAt((i + 1) % n);
                CurvePiece piece;
                if (IsArcSegment(i))
                {
                    CurveGeometry.BulgeArc(vertices[i].Point, vertices[(i + 1) % n].Point, vertices[i].Bulge, out var c, out var r, out _, out _);
                    var c3 = ToWcs(c);
                    double a1 = Math.Atan2(p1.Y - c3.Y, p1.X - c3.X);
                    double a2 = Math.Atan2(p2.Y - c3.Y, p2.X - c3.X);
                    bool ccw = (vertices[i].Bulge > 0) == (normal.Z >= 0);
                    double start = ccw ? a1 : a2;
                    double sweep = CurveGeometry.Normalize(ccw ? a2 - a1 : a1 - a2);
                    piece = CurvePiece.Arc(c3.X, c3.Y, r, start, sweep);
                }
                else
                {
                    piece = CurvePiece.Line(p1.X, p1.Y, p2.X, p2.Y);
                }
                pieces.Add(piece);
            }
            if (!closed && pieces.Count > 0)
            {
                pieces[0].ExtendStart = true;
                pieces[pieces.Count - 1].ExtendEnd = true;
            }
            return pieces;
        }

        /// <summary>Extents of the vertices and of the arcs' extreme points (widths left out).</summary>
        public override Extents3d GeometricExtents => ComputeExtents() ?? throw new Runtime.Exception(Runtime.ErrorStatus.InvalidExtents);

        internal Extents3d? ComputeExtents()
        {
            int n = vertices.Count;
            if (n == 0)
            {
                return null;
            }
            var extents = new Extents3d(GetPoint3dAt(0), GetPoint3dAt(0));
            for (int i = 0; i < n; i++)
            {
                extents.AddPoint(GetPoint3dAt(i));
                if (HasSegment(i) && IsArcSegment(i))
                {
                    var p1 = vertices[i].Point;
                    var p2 = vertices[(i + 1) % n].Point;
                    CurveGeometry.BulgeArc(p1, p2, vertices[i].Bulge, out var c, out var r, out var a1, out var a2);
                    bool ccw = vertices[i].Bulge > 0;
                    double start = ccw ? a1 : a2;
                    double sweep = CurveGeometry.Normalize(ccw ? a2 - a1 : a1 - a2);
                    CurveGeometry.AddArcExtents(ref extents, ToWcs(c), r, CurveGeometry.OcsXAxis(normal), CurveGeometry.OcsYAxis(normal), start, sweep);
                }
            }
            return extents;
        }

        /// <summary>Moves the vertices in the WCS and expresses them again in the new object coordinate system.</summary>
        public override void TransformBy(Matrix3d transform)
        {
            AssertWriteEnabled();
            double scale = CurveGeometry.ScaleOf(transform, out bool mirrors);
            var newNormal = normal.TransformBy(transform).GetNormal();
            if (mirrors)
            {
                newNormal = newNormal.Negate();
            }
            double newElevation = elevation;
            for (int i = 0; i < vertices.Count; i++)
            {
                var p = GetPoint3dAt(i).TransformBy(transform);
                CurveGeometry.WcsToOcs(p, newNormal, out double x, out double y, out newElevation);
                var v = vertices[i];
                v.Point = new Point2d(x, y);
                v.StartWidth *= scale;
                v.EndWidth *= scale;
                if (mirrors)
                {
                    v.Bulge = -v.Bulge;
                }
                vertices[i] = v;
            }
            if (vertices.Count == 0)
            {
                CurveGeometry.WcsToOcs(ToWcs(Point2d.Origin).TransformBy(transform), newNormal, out _, out _, out newElevation);
            }
            constantWidth *= scale;
            normal = newNormal;
            elevation = newElevation;
        }

        /// <summary>Draws the segments as lines and arcs.</summary>
        protected internal override bool SubWorldDraw(GraphicsInterface.WorldDraw wd)
        {
            // Widths are never drawn here, since each segment is drawn as a thin line or arc.
            // AutoCAD draws wide segments at their width.
            int n = vertices.Count;
            int segments = closed ? n : n - 1;
            for (int i = 0; i < segments; i++)
            {
                if (IsArcSegment(i))
                {
                    var p1 = vertices[i].Point;
                    var p2 = vertices[(i + 1) % n].Point;
                    CurveGeometry.BulgeArc(p1, p2, vertices[i].Bulge, out var c, out var r, out _, out _);
                    var center = ToWcs(c);
                    var b = vertices[i].Bulge;
                    var startVector = center.GetVectorTo(GetPoint3dAt(b > 0 ? i : (i + 1) % n));
                    double sweep = 4 * Math.Atan(Math.Abs(b));
                    wd.Geometry.CircularArc(center, r, normal, startVector, sweep, GraphicsInterface.ArcType.Open);
                }
                else
                {
                    wd.Geometry.WorldLine(GetPoint3dAt(i), GetPoint3dAt((i + 1) % n));
                }
            }
            return true;
        }

        private Point2d ArcMidPoint(int index)
        {
            var p1 = vertices[index].Point;
            var p2 = vertices[(index + 1) % vertices.Count].Point;
            CurveGeometry.BulgeArc(p1, p2, vertices[index].Bulge, out var c, out var r, out var a1, out _);
            double mid = a1 + 2 * Math.Atan(vertices[index].Bulge);
            return new Point2d(c.X + r * Math.Cos(mid), c.Y + r * Math.Sin(mid));
        }

        private Point3d ToWcs(Point2d p) => CurveGeometry.OcsToWcs(p.X, p.Y, elevation, normal);

        private bool HasSegment(int index) => index >= 0 && (index < vertices.Count - 1 || (closed && index == vertices.Count - 1 && vertices.Count > 1));

        private bool IsArcSegment(int index) =>
            Math.Abs(vertices[index].Bulge) > BulgeTolerance && !vertices[index].Point.IsEqualTo(vertices[(index + 1) % vertices.Count].Point);

        private void CheckIndex(int index)
        {
            if (index < 0 || index >= vertices.Count)
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput);
            }
        }

        private void CheckSegment(int index)
        {
            CheckIndex(index);
            if (!HasSegment(index))
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput);
            }
        }

        private void CheckArc(int index)
        {
            CheckSegment(index);
            if (!IsArcSegment(index))
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable);
            }
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WriteBoolean(closed);
            filer.WriteDouble(constantWidth);
            filer.WriteDouble(elevation);
            filer.WriteVector3d(normal);
            filer.WriteInt32(vertices.Count);
            foreach (var v in vertices)
            {
                filer.WritePoint2d(v.Point);
                filer.WriteDouble(v.Bulge);
                filer.WriteDouble(v.StartWidth);
                filer.WriteDouble(v.EndWidth);
            }
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            closed = filer.ReadBoolean();
            constantWidth = filer.ReadDouble();
            elevation = filer.ReadDouble();
            normal = filer.ReadVector3d();
            var list = new List<Vertex>();
            for (int i = filer.ReadInt32(); i > 0; i--)
            {
                list.Add(new Vertex { Point = filer.ReadPoint2d(), Bulge = filer.ReadDouble(), StartWidth = filer.ReadDouble(), EndWidth = filer.ReadDouble() });
            }
            vertices = list;
        }
    }
}
