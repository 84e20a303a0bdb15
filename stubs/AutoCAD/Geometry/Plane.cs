// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry.Plane, written from the add-in's callers.
namespace Autodesk.AutoCAD.Geometry
{
	public class Plane : PlanarEntity
	{
		public Plane() : this(Point3d.Origin, Vector3d.ZAxis)
		{
		}

		/// <summary>A plane through the origin with this normal; its axes follow the arbitrary axis rule (X and Y for normal Z).</summary>
		public Plane(Point3d origin, Vector3d normal)
			: this(origin, Matrix3d.ArbitraryXAxis(normal.GetNormal()), normal.GetNormal().CrossProduct(Matrix3d.ArbitraryXAxis(normal.GetNormal())))
		{
		}

		/// <summary>A plane through the origin spanned by the two axes, which give the points' (u,v) parameters.</summary>
		public Plane(Point3d origin, Vector3d uAxis, Vector3d vAxis) : base(origin, uAxis, vAxis)
		{
		}
	}
}
