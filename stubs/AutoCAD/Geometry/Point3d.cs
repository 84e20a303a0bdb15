// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry.Point3d (an immutable 3D point), written from the add-in's callers.
using System;

namespace Autodesk.AutoCAD.Geometry
{
	/// <summary>
	/// Immutable 3D point with vector arithmetic, whose TransformBy goes through Matrix3d.Apply and
	/// whose Convert2d goes through PlanarEntity.ParametersOf. Here == and != hold when the
	/// distance is within EqualPoint of Tolerance.Global, while Equals and GetHashCode compare all
	/// three coordinates exactly.
	/// </summary>
	public struct Point3d : IEquatable<Point3d>
	{
		public Point3d(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public static Point3d Origin => new Point3d(0.0, 0.0, 0.0);

		public double X { get; }

		public double Y { get; }

		public double Z { get; }

		public Point3d Add(Vector3d vector) => new Point3d(X + vector.X, Y + vector.Y, Z + vector.Z);

		public Vector3d GetVectorTo(Point3d point) => new Vector3d(point.X - X, point.Y - Y, point.Z - Z);

		public double DistanceTo(Point3d point) => GetVectorTo(point).Length;

		public Point3d TransformBy(Matrix3d matrix) => matrix.Apply(this);

		public bool IsEqualTo(Point3d point) => IsEqualTo(point, Tolerance.Global);

		public bool IsEqualTo(Point3d point, Tolerance tolerance) => DistanceTo(point) <= tolerance.EqualPoint;

		public Vector3d GetAsVector() => new Vector3d(X, Y, Z);

		/// <summary>The point's (u,v) parameters in the plane (its projection onto the plane, in the plane's axes).</summary>
		public Point2d Convert2d(PlanarEntity plane) => plane.ParametersOf(this);

		public bool Equals(Point3d other) => X == other.X && Y == other.Y && Z == other.Z;

		public override bool Equals(object obj) => obj is Point3d other && Equals(other);

		public override int GetHashCode() => (X.GetHashCode() * 397 ^ Y.GetHashCode()) * 397 ^ Z.GetHashCode();

		public override string ToString() => FormattableString.Invariant($"({X},{Y},{Z})");

		public static Point3d operator +(Point3d point, Vector3d vector) => point.Add(vector);

		public static Point3d operator -(Point3d point, Vector3d vector) => new Point3d(point.X - vector.X, point.Y - vector.Y, point.Z - vector.Z);

		public static Vector3d operator -(Point3d a, Point3d b) => b.GetVectorTo(a);

		public static Point3d operator /(Point3d point, double divisor) => new Point3d(point.X / divisor, point.Y / divisor, point.Z / divisor);

		public static bool operator ==(Point3d a, Point3d b) => a.IsEqualTo(b);

		public static bool operator !=(Point3d a, Point3d b) => !a.IsEqualTo(b);
	}
}
