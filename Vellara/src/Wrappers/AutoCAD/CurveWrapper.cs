/*
 * Wraps any AutoCAD curve and forwards geometric queries to it: distance, parameter, point,
 * closest point, derivative and projection. The curve collections AutoCAD returns from splitting
 * and offsetting become sequences of curve wrappers. Arc and circle wrappers derive from this
 * class and get their own type back by casting the stored object.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Vellara.Wrappers.AutoCAD
{
	public class CurveWrapper : EntityWrapper, ICurveWrapper
	{
		public Curve Curve => (Curve)DBObject;
		public Point3d StartPoint
		{
			get => Curve.StartPoint;
			set => Curve.StartPoint = value;
		}
		public Point3d EndPoint
		{
			get => Curve.EndPoint;
			set => Curve.EndPoint = value;
		}

		public CurveWrapper(Curve curve) : base(curve)
		{
		}

		public double GetDistAtPoint(Point3d point)
		{
			return Curve.GetDistAtPoint(point);
		}

		public double GetParameterAtPoint(Point3d point)
		{
			return Curve.GetParameterAtPoint(point);
		}

		public Point3d GetPointAtDist(double distance)
		{
			return Curve.GetPointAtDist(distance);
		}

		public IEnumerable<ICurveWrapper> GetSplitCurves(Point3dCollection points)
		{
			// The method is an iterator, so AutoCAD splits the curve only when enumeration starts.
			// The using block disposes the returned collection when the loop ends or the caller
			// stops early. Each piece is passed to CreateWrapper and the result is cast to
			// ICurveWrapper.
			using (var curves = Curve.GetSplitCurves(points))
			{
				foreach (DBObject c in curves)
				{
					yield return (ICurveWrapper)c.CreateWrapper();
				}
			}
		}

		public Point3d GetClosestPointTo(Point3d point, bool extend)
		{
			return Curve.GetClosestPointTo(point, extend);
		}

		public ICurveWrapper GetOrthoProjectedCurve(Plane planeToProjectOn)
		{
			// The projected curve is wrapped as a plain CurveWrapper, whatever its actual type.
			return new CurveWrapper(Curve.GetOrthoProjectedCurve(planeToProjectOn));
		}

		public Point3d GetPointAtParameter(double value)
		{
			return Curve.GetPointAtParameter(value);
		}

		public Curve3d GetGeCurve()
		{
			return Curve.GetGeCurve();
		}

		public IEnumerable<ICurveWrapper> GetOffsetCurves(double offset)
		{
			using (var curves = Curve.GetOffsetCurves(offset))
			{
				// The foreach casts each item to Curve, so an item that is not a curve throws
				// here.
				foreach (Curve c in curves)
				{
					yield return (ICurveWrapper)c.CreateWrapper();
				}
			}
		}

		public Vector3d GetFirstDerivative(Point3d point)
		{
			return Curve.GetFirstDerivative(point);
		}
	}
}
