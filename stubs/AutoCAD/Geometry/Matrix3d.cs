// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry.Matrix3d (a 3D affine transform as a 4×4 matrix),
// written from the add-in's callers.
using System;

namespace Autodesk.AutoCAD.Geometry
{
	public struct Matrix3d
	{
		// Row-major 4×4; null in default(Matrix3d), which stands for the identity.
		private readonly double[] m;

		public Matrix3d(double[] data)
		{
			if (data == null || data.Length != 16)
			{
				throw new ArgumentException("A Matrix3d needs 16 values.", nameof(data));
			}

			m = (double[])data.Clone();
		}

		public static Matrix3d Identity => new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

		/// <summary>
		/// The element indexer is internal here, while AutoCAD's Matrix3d exposes its (row, column)
		/// indexer publicly.
		/// </summary>
		internal double this[int row, int column] => m == null ? (row == column ? 1.0 : 0.0) : m[row * 4 + column];

		/// <summary>
		/// ToArray is private here, while AutoCAD's Matrix3d offers ToArray publicly.
		/// </summary>
		private double[] ToArray() => m == null ? Identity.m : (double[])m.Clone();

		public static Matrix3d Displacement(Vector3d vector) =>
			new Matrix3d(new double[] { 1, 0, 0, vector.X, 0, 1, 0, vector.Y, 0, 0, 1, vector.Z, 0, 0, 0, 1 });

		/// <summary>Rotation by the angle about the axis through the center (right-hand rule).</summary>
		public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
		{
			Vector3d u = axis.GetNormal();
			double c = Math.Cos(angle), s = Math.Sin(angle), t = 1.0 - c;
			double r00 = t * u.X * u.X + c, r01 = t * u.X * u.Y - s * u.Z, r02 = t * u.X * u.Z + s * u.Y;
			double r10 = t * u.X * u.Y + s * u.Z, r11 = t * u.Y * u.Y + c, r12 = t * u.Y * u.Z - s * u.X;
			double r20 = t * u.X * u.Z - s * u.Y, r21 = t * u.Y * u.Z + s * u.X, r22 = t * u.Z * u.Z + c;
			double px = center.X, py = center.Y, pz = center.Z;
			return new Matrix3d(new double[]
			{
				r00, r01, r02, px - (r00 * px + r01 * py + r02 * pz),
				r10, r11, r12, py - (r10 * px + r11 * py + r12 * pz),
				r20, r21, r22, pz - (r20 * px + r21 * py + r22 * pz),
				0, 0, 0, 1
			});
		}

		/// <summary>Maps the plane's coordinates (axes by the arbitrary axis rule) to world coordinates.</summary>
		public static Matrix3d PlaneToWorld(Vector3d normal)
		{
			Vector3d z = normal.GetNormal();
			Vector3d x = ArbitraryXAxis(z);
			Vector3d y = z.CrossProduct(x);
			return AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, Point3d.Origin, x, y, z);
		}

		/// <summary>Maps the first coordinate system onto the second.</summary>
		private static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromXAxis, Vector3d fromYAxis, Vector3d fromZAxis,
			Point3d toOrigin, Vector3d toXAxis, Vector3d toYAxis, Vector3d toZAxis)
		{
			var from = new Matrix3d(new double[]
			{
				fromXAxis.X, fromYAxis.X, fromZAxis.X, fromOrigin.X,
				fromXAxis.Y, fromYAxis.Y, fromZAxis.Y, fromOrigin.Y,
				fromXAxis.Z, fromYAxis.Z, fromZAxis.Z, fromOrigin.Z,
				0, 0, 0, 1
			});
			var to = new Matrix3d(new double[]
			{
				toXAxis.X, toYAxis.X, toZAxis.X, toOrigin.X,
				toXAxis.Y, toYAxis.Y, toZAxis.Y, toOrigin.Y,
				toXAxis.Z, toYAxis.Z, toZAxis.Z, toOrigin.Z,
				0, 0, 0, 1
			});
			return to * from.Inverse();
		}

		/// <summary>The X axis that the arbitrary axis rule gives a plane of this (unit) normal.</summary>
		internal static Vector3d ArbitraryXAxis(Vector3d normal)
		{
			const double limit = 1.0 / 64.0;
			Vector3d x = Math.Abs(normal.X) < limit && Math.Abs(normal.Y) < limit
				? Vector3d.YAxis.CrossProduct(normal)
				: Vector3d.ZAxis.CrossProduct(normal);
			return x.GetNormal();
		}

		/// <summary>Origin and axes of the coordinate system the matrix maps the world one onto.</summary>
		public CoordinateSystem3d CoordinateSystem3d =>
			new CoordinateSystem3d(
				new Point3d(this[0, 3], this[1, 3], this[2, 3]),
				new Vector3d(this[0, 0], this[1, 0], this[2, 0]),
				new Vector3d(this[0, 1], this[1, 1], this[2, 1]),
				new Vector3d(this[0, 2], this[1, 2], this[2, 2]));

		public Matrix3d Inverse()
		{
			double[] a = ToArray();
			double[] inv = Identity.m;
			for (int col = 0; col < 4; col++)
			{
				int pivot = col;
				for (int row = col + 1; row < 4; row++)
				{
					if (Math.Abs(a[row * 4 + col]) > Math.Abs(a[pivot * 4 + col]))
					{
						pivot = row;
					}
				}

				if (Math.Abs(a[pivot * 4 + col]) < 1e-300)
				{
					throw new InvalidOperationException("The matrix cannot be inverted.");
				}

				if (pivot != col)
				{
					for (int k = 0; k < 4; k++)
					{
						Swap(a, pivot * 4 + k, col * 4 + k);
						Swap(inv, pivot * 4 + k, col * 4 + k);
					}
				}

				double d = a[col * 4 + col];
				for (int k = 0; k < 4; k++)
				{
					a[col * 4 + k] /= d;
					inv[col * 4 + k] /= d;
				}

				for (int row = 0; row < 4; row++)
				{
					if (row == col)
					{
						continue;
					}

					double f = a[row * 4 + col];
					if (f == 0.0)
					{
						continue;
					}

					for (int k = 0; k < 4; k++)
					{
						a[row * 4 + k] -= f * a[col * 4 + k];
						inv[row * 4 + k] -= f * inv[col * 4 + k];
					}
				}
			}

			return new Matrix3d(inv);
		}

		private static void Swap(double[] values, int i, int j)
		{
			double t = values[i];
			values[i] = values[j];
			values[j] = t;
		}

		internal Point3d Apply(Point3d p) =>
			m == null
				? p
				: new Point3d(
					m[0] * p.X + m[1] * p.Y + m[2] * p.Z + m[3],
					m[4] * p.X + m[5] * p.Y + m[6] * p.Z + m[7],
					m[8] * p.X + m[9] * p.Y + m[10] * p.Z + m[11]);

		internal Vector3d Apply(Vector3d v) =>
			m == null
				? v
				: new Vector3d(
					m[0] * v.X + m[1] * v.Y + m[2] * v.Z,
					m[4] * v.X + m[5] * v.Y + m[6] * v.Z,
					m[8] * v.X + m[9] * v.Y + m[10] * v.Z);

		public static Matrix3d operator *(Matrix3d a, Matrix3d b)
		{
			var r = new double[16];
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					double sum = 0.0;
					for (int k = 0; k < 4; k++)
					{
						sum += a[i, k] * b[k, j];
					}

					r[i * 4 + j] = sum;
				}
			}

			return new Matrix3d(r);
		}
	}
}
