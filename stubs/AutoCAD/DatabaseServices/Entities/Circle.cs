// Stands in for AutoCAD's API (Autodesk.AutoCAD.DatabaseServices.Circle): center, radius and normal.
// Written from the add-in's callers.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Circle : Curve
    {
        private Point3d center;
        private double radius;
        private Vector3d normal = Vector3d.ZAxis;

        public Circle()
        {
        }

        public Circle(Point3d center, Vector3d normal, double radius)
        {
            this.center = center;
            this.normal = normal.GetNormal();
            this.radius = radius;
        }

        public Point3d Center
        {
            get => center;
            set { AssertWriteEnabled(); center = value; }
        }

        public double Radius
        {
            get => radius;
            set { AssertWriteEnabled(); radius = value; }
        }

        /// <summary>The point at angle 0 of the circle's object coordinate system (start and end alike).</summary>
        public override Point3d StartPoint
        {
            get => center + CurveGeometry.OcsXAxis(normal) * radius;
            set => throw new NotImplementedException();
        }

        public override Point3d EndPoint
        {
            get => StartPoint;
            set => throw new NotImplementedException();
        }

        internal override List<CurvePiece> GetPieces() =>
            new List<CurvePiece> { CurvePiece.Arc(center.X, center.Y, radius, 0, 2 * Math.PI) };

        public override Extents3d GeometricExtents => ComputeExtents() ?? throw new Runtime.Exception(Runtime.ErrorStatus.InvalidExtents);

        internal Extents3d? ComputeExtents()
        {
            var extents = new Extents3d(StartPoint, StartPoint);
            CurveGeometry.AddArcExtents(ref extents, center, radius, CurveGeometry.OcsXAxis(normal), CurveGeometry.OcsYAxis(normal), 0, 2 * Math.PI);
            return extents;
        }

        public override void TransformBy(Matrix3d transform)
        {
            AssertWriteEnabled();
            // Nothing checks for non-uniform scaling here: the radius takes the length of the
            // transformed X axis alone. AutoCAD refuses to scale a circle non-uniformly and
            // throws.
            radius *= CurveGeometry.ScaleOf(transform, out _);
            center = center.TransformBy(transform);
            normal = normal.TransformBy(transform).GetNormal();
        }

        protected internal override bool SubWorldDraw(GraphicsInterface.WorldDraw wd)
        {
            wd.Geometry.Circle(center, radius, normal);
            return true;
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WritePoint3d(center);
            filer.WriteDouble(radius);
            filer.WriteVector3d(normal);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            center = filer.ReadPoint3d();
            radius = filer.ReadDouble();
            normal = filer.ReadVector3d();
        }
    }
}
