/*
 * Gives read-only access to an arc's radius and total angle, built on the shared curve wrapper.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Vellara.Wrappers.AutoCAD
{
	internal class ArcWrapper : CurveWrapper, IArcWrapper
	{
		public Arc Arc => (Arc)DBObject;
		public double Radius => Arc.Radius;
		public double TotalAngle => Arc.TotalAngle;

		public ArcWrapper(Arc arc) : base(arc)
		{
		}
	}
}
