/*
 * Static helpers for bar geometry. A bar counts as circular when its first segment is an arc.
 * Lengths in centimetres are rounded to whole centimetres, with halves rounding down. A radius is
 * compared with a fold limit that grows with bar diameter. Weight per metre is the round
 * cross-section area in square metres multiplied by 7850.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vellara.Exceptions;

namespace Vellara.BarServices
{
    public static class BarUtils
    {
        /// <summary>
        /// Throws on null or empty input; the result depends only on the first segment, so an arc
        /// followed by lines still counts as circular.
        /// </summary>
        public static bool IsCircular(this IEnumerable<Segment> segments)
        {
            if (segments == null)
            {
                throw new ArgumentNullException("segments");
            }
            if (segments.IsEmpty())
            {
                throw new ArgumentException("segments can not be empty.", "segments");
            }
            var firstSegment = segments.FirstOrDefault();
            if (firstSegment == null)
            {
                throw new NullVariableException("firstSegment");
            }

            return firstSegment.Type == SegmentType.Arc;
        }

        /// <summary>
        /// Scales to tenths, rounds, then bumps up only when the tenths digit exceeds 5: 12.37
        /// gives 124, so 12; 12.56 gives 126, so 13; 12.5 gives 125, so 12.
        /// </summary>
        public static int RoundLength(this double lengthInCm)
        {
            var lengthIn10thOfMm = (int)Math.Round(lengthInCm * 10);
            var addOne = lengthIn10thOfMm % 10 > 5;
            return (lengthIn10thOfMm / 10) + (addOne ? 1 : 0);
        }

        public static bool IsFoldRadius(double barDiameterInMm, double radiusInCm)
        {
            if (barDiameterInMm <= 0)
            {
                throw new ArgumentOutOfRangeException("barDiameterInMm");
            }
            if (radiusInCm < 0)
            {
                throw new ArgumentOutOfRangeException("radiusInCm");
            }
            // Bars up to 16 mm use factor 0.45, thicker ones 0.75: 12 mm gives 5.4, scaled to 54;
            // a radius of 5.4 gives 54, so it counts as a fold radius.
            var maxFoldRadiusInMm = barDiameterInMm <= 16 ? barDiameterInMm * 0.45 : barDiameterInMm * 0.75;
            // Both sides are multiplied by 10 and rounded to ints, so they are compared to one
            // decimal place without floating-point noise.
            var maxFoldRadiusIn10thOfCm = (int)Math.Round(maxFoldRadiusInMm * 10);
            var radiusIn10thOfCm = (int)Math.Round(radiusInCm * 10);
            return radiusIn10thOfCm <= maxFoldRadiusIn10thOfCm;
        }

        public static double GetWeightPerMeterForDiameter(double barDiameterInMm)
        {
            // Halves the diameter and converts millimetres to metres, so the area below is in
            // square metres.
            double r = barDiameterInMm / 2 / 1000;
            return r * r * Math.PI * 7850;
        }
    }
}
