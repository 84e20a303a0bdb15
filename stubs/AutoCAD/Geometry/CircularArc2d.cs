// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry.CircularArc2d, written from the add-in's callers (polyline arc
// segments, and the bend fillet of BarJig). Angles run from the reference vector, counter-clockwise unless the arc is
// clockwise; EndAngle − StartAngle is the arc's sweep.
using System;

namespace Autodesk.AutoCAD.Geometry
{
	public class CircularArc2d : Curve2d
	{
		public CircularArc2d()
			: this(Point2d.Origin, 1.0, 0.0, 2.0 * Math.PI, Vector2d.XAxis, false)
		{
		}

		public CircularArc2d(Point2d center, double radius, double startAngle, double endAngle, Vector2d referenceVector, bool isClockWise)
		{
			Center = center;
			Radius = radius;
			StartAngle = startAngle;
			EndAngle = endAngle;
			ReferenceVector = referenceVector.GetNormal();
			IsClockWise = isClockWise;
		}

		/// <summary>The arc from the start point through the point to the end point; its angles run from the X axis in its own sense.</summary>
		public CircularArc2d(Point2d startPoint, Point2d point, Point2d endPoint)
		{
			Vector2d a = startPoint.GetVectorTo(point), b = point.GetVectorTo(endPoint);
			double turn = a.X * b.Y - a.Y * b.X;
			if (Math.Abs(turn) <= Tolerance.Global.EqualVector * a.Length * b.Length)
			{
				throw new ArgumentException("The three points lie on a line.");
			}

			// Circumcenter of the three points.
			double ax = startPoint.X, ay = startPoint.Y, bx = point.X, by = point.Y, cx = endPoint.X, cy = endPoint.Y;
			double d = 2.0 * (ax * (by - cy) + bx * (cy - ay) + cx * (ay - by));
			double a2 = ax * ax + ay * ay, b2 = bx * bx + by * by, c2 = cx * cx + cy * cy;
			Center = new Point2d((a2 * (by - cy) + b2 * (cy - ay) + c2 * (ay - by)) / d, (a2 * (cx - bx) + b2 * (ax - cx) + c2 * (bx - ax)) / d);
			Radius = Center.GetDistanceTo(startPoint);
			ReferenceVector = Vector2d.XAxis;
			IsClockWise = turn < 0.0;
			StartAngle = AngleOf(startPoint);
			double sweep = AngleOf(endPoint) - StartAngle;
			EndAngle = StartAngle + (sweep < 0.0 ? sweep + 2.0 * Math.PI : sweep);
		}

		// Angle of the point about the center, from the reference vector in the arc's sense, in [0, 2π).
		private double AngleOf(Point2d point)
		{
			double angle = Center.GetVectorTo(point).Angle - ReferenceVector.Angle;
			if (IsClockWise)
			{
				angle = -angle;
			}

			angle %= 2.0 * Math.PI;
			return angle < 0.0 ? angle + 2.0 * Math.PI : angle;
		}

		public Point2d Center { get; private set; }

		public double Radius { get; private set; }

		public double StartAngle { get; private set; }

		public double EndAngle { get; private set; }

		private Vector2d ReferenceVector { get; set; }

		private bool IsClockWise { get; set; }

		public Point2d StartPoint => PointAt(StartAngle);

		public Point2d EndPoint => PointAt(EndAngle);

		private Point2d PointAt(double angle) => Center + ReferenceVector.RotateBy(IsClockWise ? -angle : angle) * Radius;

		/// <summary>
		/// Makes this the arc of the given radius tangent to both lines (a fillet). The two parameters name a point on
		/// each line; the fillet lies in the corner between the lines' crossing and those two points (when a point is
		/// the crossing itself, that line's own direction is taken). Left unchanged when the lines are parallel.
		/// </summary>
		public CircularArc2d Set(Line2d curve1, Line2d curve2, double radius, double param1, double param2)
		{
			if (curve1 == null)
			{
				throw new ArgumentNullException(nameof(curve1));
			}

			if (curve2 == null)
			{
				throw new ArgumentNullException(nameof(curve2));
			}

			Point2d[] crossing = curve1.IntersectWith(curve2);
			if (crossing == null)
			{
				return this;
			}

			Point2d corner = crossing[0];
			Vector2d side1 = SideOf(curve1, corner, param1);
			Vector2d side2 = SideOf(curve2, corner, param2);
			double halfAngle = side1.GetAngleTo(side2) / 2.0;
			Vector2d bisector = (side1 + side2).GetNormal();
			Point2d tangent1 = corner + side1 * (radius / Math.Tan(halfAngle));
			Point2d tangent2 = corner + side2 * (radius / Math.Tan(halfAngle));

			Center = corner + bisector * (radius / Math.Sin(halfAngle));
			Radius = radius;
			ReferenceVector = Vector2d.XAxis;
			IsClockWise = false;

			// Counter-clockwise from one tangent point to the other, the short way round.
			double angle1 = Center.GetVectorTo(tangent1).Angle;
			double angle2 = Center.GetVectorTo(tangent2).Angle;
			double sweep = angle2 - angle1;
			if (sweep < 0.0)
			{
				sweep += 2.0 * Math.PI;
			}

			if (sweep > Math.PI)
			{
				StartAngle = angle2;
				EndAngle = angle2 + 2.0 * Math.PI - sweep;
			}
			else
			{
				StartAngle = angle1;
				EndAngle = angle1 + sweep;
			}

			return this;
		}

		private static Vector2d SideOf(Line2d line, Point2d corner, double parameter)
		{
			Vector2d side = corner.GetVectorTo(line.EvaluatePoint(parameter));
			return side.IsZeroLength() ? line.Direction : side.GetNormal();
		}
	}
}
