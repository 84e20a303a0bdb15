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
