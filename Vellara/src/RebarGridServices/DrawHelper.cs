using Autodesk.AutoCAD.Geometry;
using Vellara.Wrappers.AutoCAD;

namespace Vellara.RebarGridServices
{
	/// <summary>
	/// Draws the simple shapes of the rebar grid title block.
	/// </summary>
	public static class DrawHelper
	{
		/// <summary>
		/// Creates a closed rectangle (not yet in a drawing) running right and down from a corner.
		/// </summary>
		/// <param name="corner">The upper left corner.</param>
		/// <param name="length">The length, along X.</param>
		/// <param name="height">The height, downwards along Y.</param>
		/// <returns>The rectangle, to be appended to a block table record.</returns>
		public static IPolylineWrapper DrawRectangle(Point2d corner, double length, double height)
		{
			IPolylineWrapper rectangle = new PolylineWrapper(new Autodesk.AutoCAD.DatabaseServices.Polyline(4));
			rectangle.AddVertexAt(0, corner);
			rectangle.AddVertexAt(1, new Point2d(corner.X + length, corner.Y));
			rectangle.AddVertexAt(2, new Point2d(corner.X + length, corner.Y - height));
			rectangle.AddVertexAt(3, new Point2d(corner.X, corner.Y - height));
			rectangle.Closed = true;
			return rectangle;
		}
	}
}
