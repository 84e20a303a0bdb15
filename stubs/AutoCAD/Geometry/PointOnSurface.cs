// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry.PointOnSurface and PointOnCurve2d (a point found on a surface or a
// curve), written from the add-in's callers.
using System;

namespace Autodesk.AutoCAD.Geometry
{
	public class PointOnSurface : IDisposable
	{
		private readonly Point3d point;

		internal PointOnSurface(Point3d point, Point2d parameter)
		{
			this.point = point;
			Parameter = parameter;
		}

		/// <summary>The point's (u,v) parameters on the surface.</summary>
		public Point2d Parameter { get; }

		public Point3d GetPoint() => point;

		public void Dispose()
		{
		}
	}

	public class PointOnCurve2d : IDisposable
	{
		internal PointOnCurve2d(Point2d point)
		{
			Point = point;
		}

		public Point2d Point { get; }

		public void Dispose()
		{
		}
	}
}
