// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry.Point2dCollection (a list of points), written from the add-in's callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Autodesk.AutoCAD.Geometry
{
	public class Point2dCollection : Collection<Point2d>, IDisposable
	{
		public Point2dCollection()
		{
		}

		public Point2dCollection(IEnumerable<Point2d> points)
		{
			foreach (Point2d point in points)
			{
				Add(point);
			}
		}

		public Point2d[] ToArray()
		{
			var points = new Point2d[Count];
			CopyTo(points, 0);
			return points;
		}

		public void Dispose()
		{
		}
	}
}
