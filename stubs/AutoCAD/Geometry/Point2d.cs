// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry.Point2d (an immutable 2D point), written from the add-in's callers.
using System;

namespace Autodesk.AutoCAD.Geometry
{
	/// <summary>
	/// Immutable 2D point with vector arithmetic, whose TransformBy goes through Matrix2d.Apply.
	/// Here == and != hold when the distance is within EqualPoint of Tolerance.Global, while Equals
	/// and GetHashCode compare coordinates exactly.
	/// </summary>
	public struct Point2d : IEquatable<Point2d>
	{
		public Point2d(double x, double y)
		{
			X = x;
			Y = y;
		}

		public static Point2d Origin => new Point2d(0.0, 0.0);

		public double X { get; }

		public double Y { get; }

		public Point2d Add(Vector2d vector) => new Point2d(X + vector.X, Y + vector.Y);

		public Vector2d GetVectorTo(Point2d point) => new Vector2d(point.X - X, point.Y - Y);

		public double GetDistanceTo(Point2d point) => GetVectorTo(point).Length;

		public Point2d TransformBy(Matrix2d matrix) => matrix.Apply(this);

		public bool IsEqualTo(Point2d point) => IsEqualTo(point, Tolerance.Global);

		public bool IsEqualTo(Point2d point, Tolerance tolerance) => GetDistanceTo(point) <= tolerance.EqualPoint;

		public Vector2d GetAsVector() => new Vector2d(X, Y);

		public double[] ToArray() => new[] { X, Y };

		public bool Equals(Point2d other) => X == other.X && Y == other.Y;

		public override bool Equals(object obj) => obj is Point2d other && Equals(other);

		public override int GetHashCode() => X.GetHashCode() * 397 ^ Y.GetHashCode();

		public override string ToString() => FormattableString.Invariant($"({X},{Y})");

		public static Point2d operator +(Point2d point, Vector2d vector) => point.Add(vector);

		public static Point2d operator -(Point2d point, Vector2d vector) => new Point2d(point.X - vector.X, point.Y - vector.Y);

		public static Vector2d operator -(Point2d a, Point2d b) => b.GetVectorTo(a);

		public static Point2d operator /(Point2d point, double divisor) => new Point2d(point.X / divisor, point.Y / divisor);

		public static bool operator ==(Point2d a, Point2d b) => a.IsEqualTo(b);

		public static bool operator !=(Point2d a, Point2d b) => !a.IsEqualTo(b);
	}
}
