// Stand-in for the bases of AutoCAD's geometry entities (Autodesk.AutoCAD.Geometry.Entity2d, Entity3d, Curve2d,
// Curve3d, Surface, PlanarEntity), written from the add-in's callers: value objects used in `using` blocks.
using System;

namespace Autodesk.AutoCAD.Geometry
{
	public abstract class Entity2d : IDisposable
	{
		public void Dispose()
		{
		}
	}

	public abstract class Entity3d : IDisposable
	{
		public void Dispose()
		{
		}
	}

	public abstract class Curve2d : Entity2d
	{
	}

	public abstract class Curve3d : Entity3d
	{
	}

	public abstract class Surface : Entity3d
	{
	}

	/// <summary>A plane given by a point and two axes: a point's parameters (u,v) give origin + u·U + v·V.</summary>
	public abstract class PlanarEntity : Surface
	{
		internal PlanarEntity(Point3d origin, Vector3d uAxis, Vector3d vAxis)
		{
			PointOnPlane = origin;
			UAxis = uAxis;
			VAxis = vAxis;
			Normal = uAxis.CrossProduct(vAxis).GetNormal();
		}

		internal Point3d PointOnPlane { get; }

		internal Vector3d Normal { get; }

		internal Vector3d UAxis { get; }

		internal Vector3d VAxis { get; }

		/// <summary>Unsigned distance from the point to the plane.</summary>
		public double DistanceTo(Point3d point) => Math.Abs(PointOnPlane.GetVectorTo(point).DotProduct(Normal));

		/// <summary>The foot of the perpendicular from the point on the plane, with its (u,v) parameters.</summary>
		public PointOnSurface GetClosestPointTo(Point3d point)
		{
			Point2d parameters = ParametersOf(point);
			return new PointOnSurface(PointOnPlane + UAxis * parameters.X + VAxis * parameters.Y, parameters);
		}

		/// <summary>Parameters (u,v) of the point's projection on the plane.</summary>
		internal Point2d ParametersOf(Point3d point)
		{
			Vector3d w = PointOnPlane.GetVectorTo(point);
			double uu = UAxis.DotProduct(UAxis), uv = UAxis.DotProduct(VAxis), vv = VAxis.DotProduct(VAxis);
			double wu = w.DotProduct(UAxis), wv = w.DotProduct(VAxis);
			double det = uu * vv - uv * uv;
			return new Point2d((wu * vv - wv * uv) / det, (wv * uu - wu * uv) / det);
		}
	}
}
