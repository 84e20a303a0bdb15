// Stand-in for AutoCAD's 3D linear geometry (Autodesk.AutoCAD.Geometry.LinearEntity3d, Line3d, LineSegment3d), written
// from the add-in's callers. A parameter t names the point start + t·vector, the vector being the one given (or
// end − start): 0 at the first point, 1 at the second.
using System;

namespace Autodesk.AutoCAD.Geometry
{
	public abstract class LinearEntity3d : Curve3d
	{
		private protected readonly Point3d start;
		private protected readonly Vector3d vector;

		private protected LinearEntity3d(Point3d start, Vector3d vector)
		{
			this.start = start;
			this.vector = vector;
		}

		/// <summary>Unit vector along the entity.</summary>
		public Vector3d Direction => vector.GetNormal();

		/// <summary>The unbounded line the entity lies on.</summary>
		public Line3d GetLine() => new Line3d(start, vector);

		public Point3d EvaluatePoint(double parameter) => start + vector * parameter;

		public double GetParameterOf(Point3d point) => start.GetVectorTo(point).DotProduct(vector) / vector.LengthSqrd;

		/// <summary>Whether the parameter falls on the entity (always, for an unbounded line).</summary>
		private protected virtual bool Contains(double parameter, Tolerance tolerance) => true;

		public bool IsOn(Point3d point) => IsOn(point, Tolerance.Global);

		public bool IsOn(Point3d point, Tolerance tolerance)
		{
			double parameter = GetParameterOf(point);
			return Contains(parameter, tolerance) && EvaluatePoint(parameter).IsEqualTo(point, tolerance);
		}

		public Point3d[] IntersectWith(LinearEntity3d other) => IntersectWith(other, Tolerance.Global);

		/// <summary>The one point where the two entities meet, or null when they are parallel, skew or do not reach it.</summary>
		public Point3d[] IntersectWith(LinearEntity3d other, Tolerance tolerance)
		{
			if (other == null)
			{
				throw new ArgumentNullException(nameof(other));
			}

			Vector3d normal = vector.CrossProduct(other.vector);
			double denominator = normal.LengthSqrd;
			if (Math.Sqrt(denominator) <= tolerance.EqualVector * vector.Length * other.vector.Length)
			{
				return null;
			}

			Vector3d w = start.GetVectorTo(other.start);
			double t = w.CrossProduct(other.vector).DotProduct(normal) / denominator;
			double u = w.CrossProduct(vector).DotProduct(normal) / denominator;
			Point3d point = EvaluatePoint(t);
			if (!point.IsEqualTo(other.EvaluatePoint(u), tolerance) || !Contains(t, tolerance) || !other.Contains(u, tolerance))
			{
				return null;
			}

			return new[] { point };
		}
	}

	public class Line3d : LinearEntity3d
	{
		public Line3d(Point3d point, Vector3d vector) : base(point, vector)
		{
		}

		public Line3d(Point3d point1, Point3d point2) : base(point1, point1.GetVectorTo(point2))
		{
		}
	}

	public class LineSegment3d : LinearEntity3d
	{
		public LineSegment3d(Point3d startPoint, Point3d endPoint) : base(startPoint, startPoint.GetVectorTo(endPoint))
		{
		}

		public Point3d StartPoint => start;

		public Point3d EndPoint => start + vector;

		public Point3d MidPoint => start + vector * 0.5;

		public double Length => vector.Length;

		private protected override bool Contains(double parameter, Tolerance tolerance)
		{
			double slack = Length == 0.0 ? 0.0 : tolerance.EqualPoint / Length;
			return parameter >= -slack && parameter <= 1.0 + slack;
		}
	}
}
