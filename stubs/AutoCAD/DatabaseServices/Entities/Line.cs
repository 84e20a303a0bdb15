// Stands in for AutoCAD's API (Autodesk.AutoCAD.DatabaseServices.Line): a line segment between two WCS points.
// Written from the add-in's callers.
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class Line : Curve
    {
        private Point3d startPoint;
        private Point3d endPoint;

        /// <summary>
        /// This constructor is private here, so callers can't write new Line(); AutoCAD's Line has
        /// a public parameterless constructor.
        /// </summary>
        private Line()
        {
        }

        public Line(Point3d pointer1, Point3d pointer2)
        {
            startPoint = pointer1;
            endPoint = pointer2;
        }

        public override Point3d StartPoint
        {
            get => startPoint;
            set { AssertWriteEnabled(); startPoint = value; }
        }

        public override Point3d EndPoint
        {
            get => endPoint;
            set { AssertWriteEnabled(); endPoint = value; }
        }

        /// <summary>A line is extended both ways when Intersect asks for it.</summary>
        internal override List<CurvePiece> GetPieces()
        {
            var piece = CurvePiece.Line(startPoint.X, startPoint.Y, endPoint.X, endPoint.Y);
            piece.ExtendStart = piece.ExtendEnd = true;
            return new List<CurvePiece> { piece };
        }

        public override Extents3d GeometricExtents => ComputeExtents() ?? throw new Runtime.Exception(Runtime.ErrorStatus.InvalidExtents);

        internal Extents3d? ComputeExtents()
        {
            var extents = new Extents3d(startPoint, startPoint);
            extents.AddPoint(endPoint);
            return extents;
        }

        public override void TransformBy(Matrix3d transform)
        {
            AssertWriteEnabled();
            startPoint = startPoint.TransformBy(transform);
            endPoint = endPoint.TransformBy(transform);
        }

        protected internal override bool SubWorldDraw(GraphicsInterface.WorldDraw wd)
        {
            wd.Geometry.WorldLine(startPoint, endPoint);
            return true;
        }

        public override void DwgOutFields(DwgFiler filer)
        {
            base.DwgOutFields(filer);
            filer.WritePoint3d(startPoint);
            filer.WritePoint3d(endPoint);
        }

        public override void DwgInFields(DwgFiler filer)
        {
            base.DwgInFields(filer);
            startPoint = filer.ReadPoint3d();
            endPoint = filer.ReadPoint3d();
        }
    }
}
