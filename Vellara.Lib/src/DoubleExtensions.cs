/*
 * Extensions on double for degree/radian conversion, tolerant equality and angle comparison.
 * AngleBetween maps both inputs with ToOrientedAngle from the 0–2π range into (-π, π) before it
 * subtracts them.
 */
using System;

namespace Vellara
{
	// ReSharper disable once InconsistentNaming
	public static class DoubleExtensions
	{
		/// <summary>
		/// Renvoi la valeur absolue de l'angle entre les 2 angles
		/// </summary>
		public static double AngleBetween(this double angle1, double angle2)
		{
			// Both angles must be non-negative or ToOrientedAngle throws; 350° and 10° become -10°
			// and 10°, which gives 20°.
			var difference = Math.Abs(ToOrientedAngle(angle1) - ToOrientedAngle(angle2));
			return difference > Math.PI ? 2*Math.PI - difference : difference;
		}

		/// <summary>
		/// Convertit un angle exprimé en degrés en un angle exprimé en radiants.
		/// </summary>
		/// <param name="degrees">La valeur en degrés.</param>
		/// <returns>La valeur de l'angle exprimée en radiants.</returns>
		public static double DegreeToRadian(this double degrees)
		{
			return degrees*Math.PI/180;
		}

		/// <summary>
		/// Renvoi <c>true</c> si la valeur est presque égale à l'autre.
		/// </summary>
		public static bool IsEqualTo(this double value, double other, double tolerance = 1e-10)
		{
			// The comparison is strict, so a difference exactly equal to the tolerance counts as
			// unequal.
			return Math.Abs(other - value) < tolerance;
		}

		/// <summary>
		/// Renvoi l'angle orienté à partir de l'angle 360°.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">L'angle doit être supérieur ou égal à 0°</exception>
		public static double ToOrientedAngle(this double angle)
		{
			if (angle < 0) throw new ArgumentOutOfRangeException("angle");

			// Angles at or above π are shifted down by one full turn, so 3π/2 becomes -π/2; values
			// of 2π or more are shifted only once.
			return angle < Math.PI ? angle : angle - 2*Math.PI;
		}

		/// <summary>
		/// Renvoi la valeur en degrées correspondant à un angle exprimé en radians.
		/// </summary>
		/// <param name="radians">La valeur de l'angle en radians.</param>
		public static double RadianToDegree(this double radians)
		{
			return radians*180/Math.PI;
		}
	}
}
