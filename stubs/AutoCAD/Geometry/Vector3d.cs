// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry.Vector3d (an immutable 3D vector), written from the add-in's callers.
using System;

namespace Autodesk.AutoCAD.Geometry
{
	public struct Vector3d : IEquatable<Vector3d>
	{
		public Vector3d(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public static Vector3d XAxis => new Vector3d(1.0, 0.0, 0.0);

		public static Vector3d YAxis => new Vector3d(0.0, 1.0, 0.0);

		public static Vector3d ZAxis => new Vector3d(0.0, 0.0, 1.0);

		public double X { get; }

		public double Y { get; }

		public double Z { get; }

		public double Length => Math.Sqrt(LengthSqrd);

		public double LengthSqrd => X * X + Y * Y + Z * Z;

		/// <summary>Unit vector of the same direction (a zero vector stays zero).</summary>
		public Vector3d GetNormal()
		{
			double length = Length;
			return length == 0.0 ? this : new Vector3d(X / length, Y / length, Z / length);
		}

		/// <summary>
		/// A vector perpendicular to this one, by the arbitrary axis rule: Z × this, or Y × this when this is nearly
		/// parallel to Z. For a vector in the XY plane that is the vector turned a quarter turn counter-clockwise.
		/// </summary>
		public Vector3d GetPerpendicularVector()
		{
			const double limit = 1.0 / 64.0;
			Vector3d unit = GetNormal();
			return Math.Abs(unit.X) < limit && Math.Abs(unit.Y) < limit ? YAxis.CrossProduct(this) : ZAxis.CrossProduct(this);
		}

		public Vector3d Negate() => new Vector3d(-X, -Y, -Z);

		/// <summary>Turned by the angle around the axis (right-hand rule).</summary>
		public Vector3d RotateBy(double angle, Vector3d axis) => Matrix3d.Rotation(angle, axis, Point3d.Origin).Apply(this);

		public Vector3d TransformBy(Matrix3d matrix) => matrix.Apply(this);

		public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);

		public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;

		/// <summary>Unsigned angle between the two vectors, in [0, π].</summary>
		public double GetAngleTo(Vector3d vector) => Math.Atan2(CrossProduct(vector).Length, DotProduct(vector));

		/// <summary>Angle from this vector to the other, counter-clockwise seen from the tip of the reference axis, in [0, 2π).</summary>
		public double GetAngleTo(Vector3d vector, Vector3d referenceVector)
		{
			double angle = GetAngleTo(vector);
			if (angle != 0.0 && CrossProduct(vector).DotProduct(referenceVector) < 0.0)
			{
				angle = 2.0 * Math.PI - angle;
			}

			return angle >= 2.0 * Math.PI ? 0.0 : angle;
		}

		/// <summary>Angle of the vector's projection on the plane, from the plane's U axis, counter-clockwise about its normal, in [0, 2π).</summary>
		public double AngleOnPlane(PlanarEntity plane)
		{
			Vector2d inPlane = Convert2d(plane);
			return inPlane.Angle;
		}

		/// <summary>The vector's components along the plane's U and V axes (its projection onto the plane).</summary>
		public Vector2d Convert2d(PlanarEntity plane)
		{
			Point2d parameters = plane.ParametersOf(plane.PointOnPlane + this);
			return new Vector2d(parameters.X, parameters.Y);
		}

		public bool IsUnitLength() => IsUnitLength(Tolerance.Global);

		public bool IsUnitLength(Tolerance tolerance) => Math.Abs(Length - 1.0) <= tolerance.EqualVector;

		public bool IsZeroLength() => IsZeroLength(Tolerance.Global);

		public bool IsZeroLength(Tolerance tolerance) => Length <= tolerance.EqualVector;

		public bool IsEqualTo(Vector3d vector) => IsEqualTo(vector, Tolerance.Global);

		public bool IsEqualTo(Vector3d vector, Tolerance tolerance) => (this - vector).Length <= tolerance.EqualVector;

		public bool Equals(Vector3d other) => X == other.X && Y == other.Y && Z == other.Z;

		public override bool Equals(object obj) => obj is Vector3d other && Equals(other);

		public override int GetHashCode() => (X.GetHashCode() * 397 ^ Y.GetHashCode()) * 397 ^ Z.GetHashCode();

		public override string ToString() => FormattableString.Invariant($"({X},{Y},{Z})");

		public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

		public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

		public static Vector3d operator -(Vector3d vector) => vector.Negate();

		public static Vector3d operator *(Vector3d vector, double factor) => new Vector3d(vector.X * factor, vector.Y * factor, vector.Z * factor);

		public static Vector3d operator *(double factor, Vector3d vector) => new Vector3d(vector.X * factor, vector.Y * factor, vector.Z * factor);

		public static Vector3d operator /(Vector3d vector, double divisor) => new Vector3d(vector.X / divisor, vector.Y / divisor, vector.Z / divisor);

		public static bool operator ==(Vector3d a, Vector3d b) => a.IsEqualTo(b);

		public static bool operator !=(Vector3d a, Vector3d b) => !a.IsEqualTo(b);
	}
}
