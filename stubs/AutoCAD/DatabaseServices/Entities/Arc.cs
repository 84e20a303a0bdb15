// Stands in for AutoCAD's API (Autodesk.AutoCAD.DatabaseServices.Arc): a circular arc, counter-clockwise about
// its normal from StartAngle to EndAngle (angles in its object coordinate system). Written from the add-in's callers.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Arc : Curve
    {
        private Point3d center;
        private double radius;
        private double startAngle;
        private double endAngle;
        private Vector3d normal = Vector3d.ZAxis;

        /// <summary>
        /// The only constructor is private, unlike AutoCAD's Arc, which has public constructors,
        /// among them one taking center, radius and angles.
        /// </summary>
        private Arc()
        {
        }

        /// <summary>
        /// Center, Radius, StartAngle and EndAngle can only be read here, whereas AutoCAD's Arc
        /// lets each be set.
        /// </summary>
        public Point3d Center => center;

        public double Radius => radius;

        public double StartAngle => startAngle;

        public double EndAngle => endAngle;

        /// <summary>Swept angle, in (0, 2π].</summary>
        public double TotalAngle
        {
            get
            {
                double sweep = CurveGeometry.Normalize(endAngle - startAngle);
                return sweep == 0 ? 2 * Math.PI : sweep;
            }
        }

        public override Point3d StartPoint
        {
            get => CurveGeometry.ArcPoint(center, radius, CurveGeometry.OcsXAxis(normal), CurveGeometry.OcsYAxis(normal), startAngle);
            set => throw new NotImplementedException();
        }

        public override Point3d EndPoint
        {
            get => CurveGeometry.ArcPoint(center, radius, CurveGeometry.OcsXAxis(normal), CurveGeometry.OcsYAxis(normal), endAngle);
            set => throw new NotImplementedException();
        }

        internal override List<CurvePiece> GetPieces()
        {
            var start = StartPoint;
            var end = EndPoint;
            double a1 = Math.Atan2(start.Y - center.Y, start.X - center.X);
            double a2 = Math.Atan2(end.Y - center.Y, end.X - center.X);
            bool ccw = normal.Z >= 0;
            return new List<CurvePiece> { CurvePiece.Arc(center.X, center.Y, radius, ccw ? a1 : a2, TotalAngle) };
        }

        public override Extents3d GeometricExtents => ComputeExtents() ?? throw new Runtime.Exception(Runtime.ErrorStatus.InvalidExtents);

        internal Extents3d? ComputeExtents()
        {
            var extents = new Extents3d(StartPoint, StartPoint);
            CurveGeometry.AddArcExtents(ref extents, center, radius, CurveGeometry.OcsXAxis(normal), CurveGeometry.OcsYAxis(normal), startAngle, TotalAngle);
            return extents;
        }

        public override void TransformBy(Matrix3d transform)
        {
            AssertWriteEnabled();
            var start = StartPoint.TransformBy(transform);
            var end = EndPoint.TransformBy(transform);
            // Nothing checks for non-uniform scaling here: the radius takes the length of the
            // transformed X axis alone. AutoCAD refuses to scale an arc non-uniformly and throws.
            double scale = CurveGeometry.ScaleOf(transform, out bool mirrors);
            center = center.TransformBy(transform);
            radius *= scale;
            normal = normal.TransformBy(transform).GetNormal();
            if (mirrors)
            {
                normal = normal.Negate();
            }
            startAngle = AngleOf(mirrors ? end : start);
            endAngle = AngleOf(mirrors ? start : end);
        }

        private double AngleOf(Point3d p)
        {
            var v = center.GetVectorTo(p);
            return CurveGeometry.Normalize(Math.Atan2(v.DotProduct(CurveGeometry.OcsYAxis(normal)), v.DotProduct(CurveGeometry.OcsXAxis(normal))));
        }

        protected internal override bool SubWorldDraw(GraphicsInterface.WorldDraw wd)
        {
            wd.Geometry.CircularArc(center, radius, normal, center.GetVectorTo(StartPoint), TotalAngle, GraphicsInterface.ArcType.Open);
            return true;
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WritePoint3d(center);
            filer.WriteDouble(radius);
            filer.WriteDouble(startAngle);
            filer.WriteDouble(endAngle);
            filer.WriteVector3d(normal);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            center = filer.ReadPoint3d();
            radius = filer.ReadDouble();
            startAngle = filer.ReadDouble();
            endAngle = filer.ReadDouble();
            normal = filer.ReadVector3d();
        }
    }
}
