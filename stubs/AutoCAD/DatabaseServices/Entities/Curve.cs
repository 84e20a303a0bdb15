// Stands in for AutoCAD's API (Autodesk.AutoCAD.DatabaseServices.Curve): start/end points, offset curves and
// the intersections of curves; the other curve queries are only named by the add-in's wrapper (compile only).
// Written from the add-in's callers.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class Curve : Entity
    {
        public virtual Point3d StartPoint
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        public virtual Point3d EndPoint
        {
            get => throw new NotImplementedException();
            set => throw new NotImplementedException();
        }

        /// <summary>The curve cut into lines and arcs in the WCS XY plane (for intersections).</summary>
        internal abstract List<CurvePiece> GetPieces();

        public virtual DBObjectCollection GetOffsetCurves(double offsetDist) => throw new NotImplementedException();

        public virtual Point3d GetClosestPointTo(Point3d givenPoint, bool extend) => throw new NotImplementedException();

        public virtual double GetDistAtPoint(Point3d point) => throw new NotImplementedException();

        public virtual double GetParameterAtPoint(Point3d point) => throw new NotImplementedException();

        public virtual Point3d GetPointAtDist(double value) => throw new NotImplementedException();

        public virtual Point3d GetPointAtParameter(double value) => throw new NotImplementedException();

        public virtual Vector3d GetFirstDerivative(Point3d point) => throw new NotImplementedException();

        public virtual DBObjectCollection GetSplitCurves(Point3dCollection points) => throw new NotImplementedException();

        public virtual Curve GetOrthoProjectedCurve(Plane planeToProjectOn) => throw new NotImplementedException();

        public virtual Curve3d GetGeCurve() => throw new NotImplementedException();

        /// <summary>Intersections with another curve in the XY plane, at this curve's elevation.</summary>
        public override void IntersectWith(Entity entity, Intersect intersectType, Point3dCollection points, IntPtr thisGraphicSystemMarker, IntPtr otherGraphicSystemMarker)
        {
            if (!(entity is Curve other))
            {
                return;
            }
            bool extendThis = intersectType == Intersect.ExtendThis || intersectType == Intersect.ExtendBoth;
            bool extendOther = intersectType == Intersect.ExtendArgument || intersectType == Intersect.ExtendBoth;
            double z = StartPoint.Z;
            foreach (var p in CurveGeometry.Intersect(GetPieces(), other.GetPieces(), extendThis, extendOther))
            {
                points.Add(new Point3d(p.X, p.Y, z));
            }
        }
    }
}
