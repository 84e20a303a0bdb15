/*
 * Host operations for bars seen end-on: drawing a donut at a point, selecting a bar, and building
 * the leader for a set of end-on positions. It also covers reading a bar's mark, changing its
 * quantity by a count, and asking the user for a rake mark position given the bar positions.
 */
namespace Vellara
{
	using System.Collections.Generic;
	using Autodesk.AutoCAD.Geometry;
	using Vellara.BalloonServices;
	using Vellara.BarServices;
	using Vellara.Wrappers.AutoCAD;

	public interface IHostServices
	{
		IPolylineWrapper CreateDonut(Point3d position);
		IPolylineWrapper SelectBar();
		IEntityWrapper CreateMLeaderForBarSeenFromEnd(Bar bar, IEnumerable<Point3d> barSeenFromEndPositions, string mark,
			Point3d arrowTargetPoint, Point3d markInsertionPoint, IDefaultsPalette defaultsPalette, IBalloonFactory balloonFactory,
			bool isSection = false);
		string GetMark(IPolylineWrapper barPolyline);
		void AddOrRemoveQty(IPolylineWrapper barPolyline, int count);

		Point3d GetRakeMarkPositionFromUser(string message, IEnumerable<Point3d> barPositions);
	}
}
