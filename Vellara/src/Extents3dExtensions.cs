/*
 * Centre and sizes of an extents box.
 */
namespace Vellara
{
	using Autodesk.AutoCAD.DatabaseServices;
	using Autodesk.AutoCAD.Geometry;

	public static class Extents3dExtensions
	{
		/// <summary>
		/// Adds half the diagonal to the minimum corner: min (0,0,0) and max (4,2,0) give (2,1,0).
		/// </summary>
		public static Point3d GetCenter(this Extents3d extents)
		{
			return extents.MinPoint + (extents.MaxPoint - extents.MinPoint) / 2.0;
		}

		/// <summary>
		/// Extent along X, maximum minus minimum; zero for a flat box.
		/// </summary>
		public static double GetSizeX(this Extents3d extents)
		{
			return extents.MaxPoint.X - extents.MinPoint.X;
		}

		public static double GetSizeY(this Extents3d extents)
		{
			return extents.MaxPoint.Y - extents.MinPoint.Y;
		}
	}
}
