// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry.CircularArc3d, written from the add-in's callers (polyline arc
// segments). Angles run counter-clockwise about the normal from the reference vector; EndAngle − StartAngle is the sweep.
namespace Autodesk.AutoCAD.Geometry
{
	public class CircularArc3d : Curve3d
	{
		public CircularArc3d(Point3d center, Vector3d normal, Vector3d referenceVector, double radius, double startAngle, double endAngle)
		{
			Center = center;
			Normal = normal.GetNormal();
			// Keep only the part of the reference vector that lies in the arc's plane.
			ReferenceVector = (referenceVector - Normal * referenceVector.DotProduct(Normal)).GetNormal();
			Radius = radius;
			StartAngle = startAngle;
			EndAngle = endAngle;
		}

		/// <summary>
		/// The arc from the start point through the point to the end point; its normal makes it run counter-clockwise,
		/// and its angles run from the start point (StartAngle 0).
		/// </summary>
		public CircularArc3d(Point3d startPoint, Point3d point, Point3d endPoint)
		{
			Vector3d a = endPoint.GetVectorTo(startPoint), b = endPoint.GetVectorTo(point);
			Vector3d axb = a.CrossProduct(b);
			if (axb.Length <= Tolerance.Global.EqualVector * a.Length * b.Length)
			{
				throw new System.ArgumentException("The three points lie on a line.");
			}

			// Circumcenter of the three points.
			Center = endPoint + (b * a.LengthSqrd - a * b.LengthSqrd).CrossProduct(axb) / (2.0 * axb.LengthSqrd);
			Normal = startPoint.GetVectorTo(point).CrossProduct(point.GetVectorTo(endPoint)).GetNormal();
			ReferenceVector = Center.GetVectorTo(startPoint).GetNormal();
			Radius = Center.DistanceTo(startPoint);
			StartAngle = 0.0;
			EndAngle = ReferenceVector.GetAngleTo(Center.GetVectorTo(endPoint), Normal);
		}

		public Point3d Center { get; }

		public Vector3d Normal { get; }

		public Vector3d ReferenceVector { get; }

		public double Radius { get; }

		public double StartAngle { get; }

		public double EndAngle { get; }

		public Point3d StartPoint => Center + ReferenceVector.RotateBy(StartAngle, Normal) * Radius;

		public Point3d EndPoint => Center + ReferenceVector.RotateBy(EndAngle, Normal) * Radius;
	}
}
