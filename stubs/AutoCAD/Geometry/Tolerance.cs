// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry.Tolerance (the comparison tolerances of the geometry library),
// written from the add-in's callers.
namespace Autodesk.AutoCAD.Geometry
{
	public struct Tolerance
	{
		public Tolerance(double equalVector, double equalPoint)
		{
			EqualVector = equalVector;
			EqualPoint = equalPoint;
		}

		/// <summary>The tolerance every comparison without an explicit one uses.</summary>
		public static Tolerance Global { get; } = new Tolerance(1e-12, 1e-10);

		public double EqualVector { get; }

		public double EqualPoint { get; }
	}
}
