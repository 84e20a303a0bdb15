// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry.Point3dCollection (a list of points), written from the add-in's callers.
using System.Collections.ObjectModel;

namespace Autodesk.AutoCAD.Geometry
{
	public class Point3dCollection : Collection<Point3d>
	{
	}
}
