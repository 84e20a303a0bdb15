/*
 * Angle helpers, in radians, for bar shapes and mark text. MinBetween gives the unsigned shortest
 * gap between two directions. TextRotationAngle keeps text from reading upside down.
 * AnglesBetweenSegments combines OppositeAngle and MinBetween to turn a chain of segment
 * directions into bend angles in whole degrees.
 */
using System;

namespace Vellara
{
	public static class AngleUtils
	{
		public static double OppositeAngle(double angle)
		{
			// Shifts by half a turn in the direction that keeps inputs from 0 to 2π inside that
			// range; π itself maps to 2π.
			if (angle > Math.PI) return angle - Math.PI;
			return angle + Math.PI;
		}

		/// <summary>
		/// Trouve l'angle minimum entre deux angles.
		/// </summary>
		/// <returns>Angle en radian</returns>
		public static double MinBetween(double angle1, double angle2)
		{
			// Wrapping the difference into [-π, π] picks the shorter way round: 0.1 and 6.2 give
			// 6.1, then 6.1 - 2π ≈ -0.18, so the result is 0.18.
			double min = angle2 - angle1;
			if (min > Math.PI)
			{
				min -= 2 * Math.PI;
			}
			else if (min < -Math.PI)
			{
				min += 2 * Math.PI;
			}
			return Math.Abs(min);
		}

		/// <summary>
		/// Renvoi l'angle modifié de sorte que le texte du repère ne soit pas a l'envers.
		/// Angle en radian.
		/// </summary>
		public static double TextRotationAngle(double angle)
		{
			// Normalising into [0, 2π) first lets the range test below also work for negative or
			// multi-turn input.
			angle %= 2 * Math.PI;
			if (angle < 0) angle += 2 * Math.PI;

			var deg = (int)Math.Round(angle * 180.0 / Math.PI);
			// Values that round to 270° lie on or just past the strict upper bound of the test
			// below and would not be turned, so they are forced to π/2.
			if (deg == 270)
			{
				return Math.PI / 2;
			}

			// Angles pointing into the left half-plane are turned half a turn so the text reads
			// left to right; 120° becomes -60°.
			if (angle > (Math.PI / 2) && angle < (3 * Math.PI / 2))
				return angle - Math.PI;

			return angle;
		}

		public static int[] AnglesBetweenSegments(double[] angles)
		{
			if (angles == null) throw new ArgumentNullException(nameof(angles));

			// n directions give n-1 bend angles; an empty array makes the length negative and the
			// allocation throws.
			var result = new int[angles.Length - 1];
			for (var i = 0; i < angles.Length - 1; i++)
			{
				// Reversing the incoming direction before measuring gives the angle at the joint:
				// a straight continuation gives 180, a right-angle bend gives 90 and a U-turn
				// gives 0.
				var angle = Math.Abs(MinBetween(AngleUtils.OppositeAngle(angles[i]), angles[i + 1]));
				result[i] = (int)Math.Round(angle.RadianToDegree());
			}
			return result;
		}
	}
}
