// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry.Vector2d (an immutable 2D vector), written from the add-in's callers.
using System;

namespace Autodesk.AutoCAD.Geometry
{
	public struct Vector2d : IEquatable<Vector2d>
	{
		public Vector2d(double x, double y)
		{
			X = x;
			Y = y;
		}

		/// <summary>
		/// XAxis is internal here, while AutoCAD's Vector2d exposes XAxis publicly.
		/// </summary>
		internal static Vector2d XAxis => new Vector2d(1.0, 0.0);

		public double X { get; }

		public double Y { get; }

		public double Length => Math.Sqrt(X * X + Y * Y);

		public double LengthSqrd => X * X + Y * Y;

		/// <summary>Angle from the X axis, counter-clockwise, in [0, 2π).</summary>
		public double Angle
		{
			get
			{
				double angle = Math.Atan2(Y, X);
				return angle < 0.0 ? angle + 2.0 * Math.PI : angle;
			}
		}

		/// <summary>Unit vector of the same direction (a zero vector stays zero).</summary>
		public Vector2d GetNormal()
		{
			double length = Length;
			return length == 0.0 ? this : new Vector2d(X / length, Y / length);
		}

		/// <summary>The vector turned a quarter turn counter-clockwise: (-y, x).</summary>
		public Vector2d GetPerpendicularVector() => new Vector2d(-Y, X);

		/// <summary>Turned counter-clockwise by the angle.</summary>
		public Vector2d RotateBy(double angle)
		{
			double cos = Math.Cos(angle), sin = Math.Sin(angle);
			return new Vector2d(X * cos - Y * sin, X * sin + Y * cos);
		}

		/// <summary>Unsigned angle between the two vectors, in [0, π].</summary>
		public double GetAngleTo(Vector2d vector) => Math.Abs(Math.Atan2(X * vector.Y - Y * vector.X, DotProduct(vector)));

		public double DotProduct(Vector2d vector) => X * vector.X + Y * vector.Y;

		public Vector2d DivideBy(double divisor) => new Vector2d(X / divisor, Y / divisor);

		public bool IsZeroLength() => IsZeroLength(Tolerance.Global);

		public bool IsZeroLength(Tolerance tolerance) => Length <= tolerance.EqualVector;

		public bool IsEqualTo(Vector2d vector) => IsEqualTo(vector, Tolerance.Global);

		public bool IsEqualTo(Vector2d vector, Tolerance tolerance) => (this - vector).Length <= tolerance.EqualVector;

		public bool Equals(Vector2d other) => X == other.X && Y == other.Y;

		public override bool Equals(object obj) => obj is Vector2d other && Equals(other);

		public override int GetHashCode() => X.GetHashCode() * 397 ^ Y.GetHashCode();

		public override string ToString() => FormattableString.Invariant($"({X},{Y})");

		public static Vector2d operator +(Vector2d a, Vector2d b) => new Vector2d(a.X + b.X, a.Y + b.Y);

		public static Vector2d operator -(Vector2d a, Vector2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);

		public static Vector2d operator -(Vector2d vector) => new Vector2d(-vector.X, -vector.Y);

		public static Vector2d operator *(Vector2d vector, double factor) => new Vector2d(vector.X * factor, vector.Y * factor);

		public static Vector2d operator *(double factor, Vector2d vector) => new Vector2d(vector.X * factor, vector.Y * factor);

		public static Vector2d operator /(Vector2d vector, double divisor) => vector.DivideBy(divisor);

		public static bool operator ==(Vector2d a, Vector2d b) => a.IsEqualTo(b);

		public static bool operator !=(Vector2d a, Vector2d b) => !a.IsEqualTo(b);
	}
}
