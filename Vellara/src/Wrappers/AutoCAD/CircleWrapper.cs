/*
 * Adds a read-write centre and radius for circles to the shared curve wrapper, getting the Circle
 * back by casting the base's stored object.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Vellara.Wrappers.AutoCAD
{
	internal class CircleWrapper : CurveWrapper, ICircleWrapper
	{
		public Circle Circle => (Circle)DBObject;
		public Point3d Center
		{
			get => Circle.Center;
			set => Circle.Center = value;
		}
		public double Radius
		{
			get => Circle.Radius;
			set => Circle.Radius = value;
		}

		public CircleWrapper(Circle circle) : base(circle)
		{
		}
	}
}
