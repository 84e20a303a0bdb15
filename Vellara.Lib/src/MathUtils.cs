/*
 * Finds on which side of one 2D vector another lies from the sign of their cross product, with a
 * small tolerance for collinear vectors; (1,0) then (0,1) gives 1, which is Left.
 */
namespace Vellara
{
	public static class MathUtils
	{
		public static Side Determinant(double x0, double y0, double x1, double y1)
		{
			var Result = x0 * y1 - y0 * x1;
			if (System.Math.Abs(Result) < 0.00000001) return Side.OnTheLine;
			if (!(Result > 0)) return Side.Right;
			return Side.Left;
		}
	}
}
