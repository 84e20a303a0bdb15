// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.Extents3d (an axis-aligned bounding box), written from the
// add-in's callers.
using System;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
	public struct Extents3d : IEquatable<Extents3d>
	{
		private Point3d min;
		private Point3d max;

		// False in default(Extents3d): an empty box, which the first AddPoint or AddExtents sets.
		private bool set;

		public Extents3d(Point3d min, Point3d max)
		{
			this.min = new Point3d(Math.Min(min.X, max.X), Math.Min(min.Y, max.Y), Math.Min(min.Z, max.Z));
			this.max = new Point3d(Math.Max(min.X, max.X), Math.Max(min.Y, max.Y), Math.Max(min.Z, max.Z));
			set = true;
		}

		public Point3d MinPoint => min;

		public Point3d MaxPoint => max;

		public void AddPoint(Point3d point)
		{
			this = set ? new Extents3d(
				new Point3d(Math.Min(min.X, point.X), Math.Min(min.Y, point.Y), Math.Min(min.Z, point.Z)),
				new Point3d(Math.Max(max.X, point.X), Math.Max(max.Y, point.Y), Math.Max(max.Z, point.Z)))
				: new Extents3d(point, point);
		}

		public void AddExtents(Extents3d extents)
		{
			if (extents.set)
			{
				AddPoint(extents.min);
				AddPoint(extents.max);
			}
		}

		/// <summary>The box holding <paramref name="total"/> (none yet: nothing) and <paramref name="extents"/>.</summary>
		internal static Extents3d Add(Extents3d? total, Extents3d extents)
		{
			var sum = total ?? extents;
			sum.AddExtents(extents);
			return sum;
		}

		/// <summary>Transforms the eight corners and boxes them again.</summary>
		public void TransformBy(Matrix3d matrix)
		{
			if (!set)
			{
				return;
			}

			Point3d a = min, b = max;
			var result = new Extents3d();
			for (int i = 0; i < 8; i++)
			{
				var corner = new Point3d((i & 1) == 0 ? a.X : b.X, (i & 2) == 0 ? a.Y : b.Y, (i & 4) == 0 ? a.Z : b.Z);
				result.AddPoint(corner.TransformBy(matrix));
			}

			this = result;
		}

		public bool Equals(Extents3d other) => set == other.set && min.Equals(other.min) && max.Equals(other.max);

		public override bool Equals(object obj) => obj is Extents3d other && Equals(other);

		public override int GetHashCode() => min.GetHashCode() * 397 ^ max.GetHashCode();

		public override string ToString() => $"({min},{max})";
	}
}
