/*
 * Immutable description of one piece of a bent bar: either a straight line with a direction and a
 * length, or an arc with a radius. Both kinds keep the drawing curve they came from. Instances
 * come only from the two factory methods, so each kind sets its own values and leaves the other
 * kind's at zero.
 */
using System;

namespace Vellara
{
	public class Segment
	{
		/// <summary>
		/// Direction in radians for lines; always 0 for arcs.
		/// </summary>
		public double Angle { get; }

		public SegmentType Type { get; }

		/// <summary>
		/// Whole centimetres for lines; always 0 for arcs.
		/// </summary>
		public int LengthInCm { get; }

		/// <remarks>
		/// Le rayon est en cm.
		/// </remarks>
		public double RadiusInCm { get; }

		/// <remarks>
		/// Inner contains a value of type <see cref="AutoCAD.Arc"/> or <see cref="AutoCAD.Line"/>
		/// </remarks>
		public object Curve { get; }

		/// <exception cref="ArgumentNullException"><paramref name="curve"/> is <c>null</c></exception>
		private Segment(SegmentType type, int lengthInCm, double radiusInCm, double angle, object curve)
		{
			Type = type;
			RadiusInCm = radiusInCm;
			Angle = angle;
			Curve = curve ?? throw new ArgumentNullException(nameof(curve));
			LengthInCm = lengthInCm;
		}

		/// <exception cref="ArgumentNullException"><paramref name="curve"/> is <c>null</c></exception>
		public static Segment CreateArc(double radiusInCm, object curve)
		{
			// Checked here as well, so a null curve throws before the constructor is reached.
			if (curve == null) throw new ArgumentNullException(nameof(curve));
			return new Segment(SegmentType.Arc, 0, radiusInCm, 0, curve);
		}

		/// <exception cref="ArgumentNullException"><paramref name="curve"/> is <c>null</c></exception>
		public static Segment CreateLine(double angle, int lengthInCm, object curve)
		{
			if (curve == null) throw new ArgumentNullException(nameof(curve));
			return new Segment(SegmentType.Line, lengthInCm, 0, angle, curve);
		}

		public override string ToString()
		{
			switch (Type)
			{
				case SegmentType.Arc:
					// No format provider is given, so the radius uses the current culture: 2.5
					// prints as "2,5" under a French culture.
					return string.Format("Arc, radius: {0} cm", RadiusInCm);

				case SegmentType.Line:
					// The angle is shown in whole degrees, so π/2 prints as "90°".
					return string.Format("Line, length: {0} cm, angle: {1:F0}°", LengthInCm, Angle.RadianToDegree());

				default:
					// Reached only for a SegmentType value other than Arc or Line.
					throw new ArgumentOutOfRangeException();
			}
		}
	}
}
