// Stands in for AutoCAD's API (Autodesk.AutoCAD.DatabaseServices.Polyline): the segments of a polyline as
// geometry objects (segment i joins vertex i to the next one, the last to the first when closed).
// Written from the add-in's callers.
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Polyline
    {
        public LineSegment2d GetLineSegment2dAt(int index)
        {
            CheckSegment(index);
            return new LineSegment2d(vertices[index].Point, vertices[(index + 1) % vertices.Count].Point);
        }

        public LineSegment3d GetLineSegmentAt(int index)
        {
            CheckSegment(index);
            return new LineSegment3d(GetPoint3dAt(index), GetPoint3dAt((index + 1) % vertices.Count));
        }

        public CircularArc2d GetArcSegment2dAt(int index)
        {
            CheckArc(index);
            return new CircularArc2d(vertices[index].Point, ArcMidPoint(index), vertices[(index + 1) % vertices.Count].Point);
        }

        public CircularArc3d GetArcSegmentAt(int index)
        {
            CheckArc(index);
            return new CircularArc3d(GetPoint3dAt(index), ToWcs(ArcMidPoint(index)), GetPoint3dAt((index + 1) % vertices.Count));
        }
    }
}
