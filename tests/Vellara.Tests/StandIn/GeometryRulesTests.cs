using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace Vellara.Tests.StandIn
{
	// Rules of the AutoCAD stand-in's geometry that the add-in's jobs rest on and that no job test covers directly.
	public class GeometryRulesTests
	{
		// BarJig bends a bar end: the fillet of the bend radius between the bar's line and its left side, in the corner
		// that the two given parameters point into.
		[Theory]
		[InlineData(1.0, 1.0)]
		[InlineData(1.0, -1.0)]
		public void FilletSetIsTangentToBothLinesInTheCornerTheParametersName(double param1, double param2)
		{
			var p1 = new Point2d(0, 0);
			var p2 = new Point2d(10, 10);
			var left = new Vector2d(0, 1);
			using (var arc = new CircularArc2d())
			using (var nextLine = new Line2d(p1, p2))
			using (var leftLine = new Line2d(p1, left))
			{
				arc.Set(nextLine, leftLine, 2.0, param1, param2);

				Assert.Equal(2.0, arc.Radius, 9);
				Assert.Equal(2.0, nextLine.GetDistanceTo(arc.Center), 9);
				Assert.Equal(2.0, leftLine.GetDistanceTo(arc.Center), 9);
				// In the corner between the bar's direction (1,1) and the side of the left line that param2 names.
				Assert.True(arc.Center.X > 0.0);
				Assert.True(param2 > 0 ? arc.Center.Y > arc.Center.X : arc.Center.Y < 0.0);
			}
		}
	}
}
