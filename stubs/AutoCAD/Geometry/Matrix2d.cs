// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry.Matrix2d (a 2D affine transform), written from the add-in's callers.
using System;

namespace Autodesk.AutoCAD.Geometry
{
	public struct Matrix2d
	{
		// x' = m00 x + m01 y + m02 ; y' = m10 x + m11 y + m12. All zero in default(Matrix2d) means identity.
		private readonly double m00, m01, m02, m10, m11, m12;
		private readonly bool set;

		private Matrix2d(double m00, double m01, double m02, double m10, double m11, double m12)
		{
			this.m00 = m00;
			this.m01 = m01;
			this.m02 = m02;
			this.m10 = m10;
			this.m11 = m11;
			this.m12 = m12;
			set = true;
		}

		private static Matrix2d Identity => new Matrix2d(1.0, 0.0, 0.0, 0.0, 1.0, 0.0);

		/// <summary>Counter-clockwise rotation by the angle about the center.</summary>
		public static Matrix2d Rotation(double angle, Point2d center)
		{
			double cos = Math.Cos(angle), sin = Math.Sin(angle);
			return new Matrix2d(cos, -sin, center.X - cos * center.X + sin * center.Y, sin, cos, center.Y - sin * center.X - cos * center.Y);
		}

		internal Point2d Apply(Point2d p)
		{
			Matrix2d m = set ? this : Identity;
			return new Point2d(m.m00 * p.X + m.m01 * p.Y + m.m02, m.m10 * p.X + m.m11 * p.Y + m.m12);
		}

		public static Matrix2d operator *(Matrix2d a, Matrix2d b)
		{
			if (!a.set) a = Identity;
			if (!b.set) b = Identity;
			return new Matrix2d(
				a.m00 * b.m00 + a.m01 * b.m10, a.m00 * b.m01 + a.m01 * b.m11, a.m00 * b.m02 + a.m01 * b.m12 + a.m02,
				a.m10 * b.m00 + a.m11 * b.m10, a.m10 * b.m01 + a.m11 * b.m11, a.m10 * b.m02 + a.m11 * b.m12 + a.m12);
		}
	}
}
