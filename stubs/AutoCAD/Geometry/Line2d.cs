// Stand-in for AutoCAD's 2D linear geometry (Autodesk.AutoCAD.Geometry.LinearEntity2d, Line2d, LineSegment2d), written
// from the add-in's callers. A parameter t names the point start + t·vector, the vector being the one given (or
// end − start): 0 at the first point, 1 at the second.
using System;

namespace Autodesk.AutoCAD.Geometry
{
	public abstract class LinearEntity2d : Curve2d
	{
		private protected readonly Point2d start;
		private protected readonly Vector2d vector;

		private protected LinearEntity2d(Point2d start, Vector2d vector)
		{
			this.start = start;
			this.vector = vector;
		}

		/// <summary>Unit vector along the entity.</summary>
		public Vector2d Direction => vector.GetNormal();

		/// <summary>The unbounded line the entity lies on.</summary>
		public Line2d GetLine() => new Line2d(start, vector);

		/// <summary>Whether the parameter falls on the entity (always, for an unbounded line).</summary>
		private protected virtual bool Contains(double parameter, Tolerance tolerance) => true;

		public Point2d EvaluatePoint(double parameter) => start + vector * parameter;

		/// <summary>Parameter of the point's projection on the line.</summary>
		public double GetParameterOf(Point2d point) => start.GetVectorTo(point).DotProduct(vector) / vector.LengthSqrd;

		public Point2d[] IntersectWith(LinearEntity2d other) => IntersectWith(other, Tolerance.Global);

		/// <summary>The one crossing point of the two entities, or null when they are parallel or do not meet.</summary>
		public Point2d[] IntersectWith(LinearEntity2d other, Tolerance tolerance)
		{
			if (other == null)
			{
				throw new ArgumentNullException(nameof(other));
			}

			double cross = vector.X * other.vector.Y - vector.Y * other.vector.X;
			if (Math.Abs(cross) <= tolerance.EqualVector * vector.Length * other.vector.Length)
			{
				return null;
			}

			Vector2d w = start.GetVectorTo(other.start);
			double t = (w.X * other.vector.Y - w.Y * other.vector.X) / cross;
			double u = (w.X * vector.Y - w.Y * vector.X) / cross;
			if (!Contains(t, tolerance) || !other.Contains(u, tolerance))
			{
				return null;
			}

			return new[] { EvaluatePoint(t) };
		}

		public PointOnCurve2d GetClosestPointTo(Point2d point)
		{
			return new PointOnCurve2d(EvaluatePoint(ClampParameter(GetParameterOf(point))));
		}

		public double GetDistanceTo(Point2d point) => GetClosestPointTo(point).Point.GetDistanceTo(point);

		private protected virtual double ClampParameter(double parameter) => parameter;
	}

	public class Line2d : LinearEntity2d
	{
		public Line2d(Point2d point, Vector2d vector) : base(point, vector)
		{
		}

		public Line2d(Point2d point1, Point2d point2) : base(point1, point1.GetVectorTo(point2))
		{
		}
	}

	public class LineSegment2d : LinearEntity2d
	{
		public LineSegment2d(Point2d startPoint, Point2d endPoint) : base(startPoint, startPoint.GetVectorTo(endPoint))
		{
		}

		public Point2d StartPoint => start;

		public Point2d EndPoint => start + vector;

		public Point2d MidPoint => start + vector * 0.5;

		public double Length => vector.Length;

		private protected override bool Contains(double parameter, Tolerance tolerance)
		{
			double slack = Length == 0.0 ? 0.0 : tolerance.EqualPoint / Length;
			return parameter >= -slack && parameter <= 1.0 + slack;
		}

		private protected override double ClampParameter(double parameter) => Math.Max(0.0, Math.Min(1.0, parameter));
	}
}
