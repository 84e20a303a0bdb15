/*
 * Builds a bar's symbol name from its segments. Circular bars get a fixed name. Other bars get
 * "FERR" and the line count, then an angle letter and a length letter for each line. R@ or S@ sits
 * between lines, chosen by whether the arc between them is a fold radius. The end extremity number
 * comes last. Angle letters encode 30° bands. Length letters rank the distinct lengths, shortest
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Vellara.BarServices;
using Vellara.Exceptions;

namespace Vellara.SymbolServices
{
    public static class SymbolUtils
    {
        public static string GetName(IEnumerable<Segment> segments, ExtremityType endExtremityType, double barDiameterInMm)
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

            // Repeats the null and empty checks above, so this call cannot throw for those cases.
            if (BarUtils.IsCircular(segments))
            {
                return "FERRS@";
            }

            // Arcs are assumed to sit between lines, so the arc before line i is arc i-1.
            var arcRadii = segments.Where(s => s.Type == SegmentType.Arc).Select(s => s.RadiusInCm);

            var anglesCodes = GetAnglesCodes(segments);
            var lengthsCodes = GetLengthsCodes(segments);

            // Example: lines at 0° of length 30 and 90° of length 20, a 0.5 cm arc, a 12 mm bar
            // and a Straight end. Angles give A and G. Lengths rank to B and A. The arc passes
            // IsFoldRadius, giving R@. The result is "FERR2ABR@GA0".
            var nameBuilder = new StringBuilder("FERR");
            var segmentsCount = segments.Count(s => s.Type == SegmentType.Line);
            nameBuilder.Append(segmentsCount);
            bool isFirstStep = true;
            for (var i = 0; i < segmentsCount; i++)
            {
                if (!isFirstStep)
                {
                    nameBuilder.Append(BarUtils.IsFoldRadius(barDiameterInMm, arcRadii.ElementAt(i - 1)) ? "R@" : "S@");
                }
                nameBuilder.Append(anglesCodes.ElementAt(i));
                nameBuilder.Append(lengthsCodes.ElementAt(i));
                isFirstStep = false;
            }
            nameBuilder.Append((short)endExtremityType);

            return nameBuilder.ToString();
        }

        /// <summary>
        /// Returns one letter per line segment, in segment order.
        /// </summary>
        private static IEnumerable<char> GetAnglesCodes(IEnumerable<Segment> segments)
        {
            var angles = segments.Where(s => s.Type == SegmentType.Line).Select(s => s.Angle);

            // A lone line at 180° or more is turned half a circle, so 270° encodes as 90°, giving
            // G; opposite directions get the same code.
            if (angles.Count() == 1)
            {
                var angle = angles.FirstOrDefault();
                if (Math.Round(angle.RadianToDegree()) >= 180)
                {
                    return new[] { EncodeAngle(angle - Math.PI) };
                }
            }

            var segmentsCount = angles.Count();
            var anglesCodes = new char[segmentsCount];
            for (var i = 0; i < segmentsCount; i++)
            {
                anglesCodes[i] = EncodeAngle(angles.ElementAt(i));
                // Equal consecutive codes are told apart by bumping the later one. The comparison
                // uses the previous code as stored, so 90°, 90°, 90° gives G, H, G.
                if (i > 0 && anglesCodes[i] == anglesCodes[i - 1])
                {
                    anglesCodes[i] = IncrementAngleCode(anglesCodes[i]);
                }
            }
            return anglesCodes;
        }

        public static IEnumerable<char> GetLengthsCodes(IEnumerable<Segment> segments)
        {
            return GetLengthsCodes(segments.Where(s => s.Type == SegmentType.Line).Select(s => s.LengthInCm));
        }

        /// <summary>
        /// Letters rank distinct lengths ascending: 30, 20, 30 gives B, A, B.
        /// </summary>
        public static IEnumerable<char> GetLengthsCodes(IEnumerable<int> lengths)
        {
            var orderedLengths = lengths.Distinct().OrderBy(l => l).ToList();

            var segmentsCount = lengths.Count();
            var lengthsCodes = new char[segmentsCount];
            for (var i = 0; i < segmentsCount; i++)
            {
                var length = lengths.ElementAt(i);
                // For an int input, the value times 10 has no tenths, so RoundLength returns it
                // unchanged and IndexOf always finds it.
                var roundedLength = BarUtils.RoundLength(length);
                lengthsCodes[i] = (char)('A' + orderedLengths.IndexOf(roundedLength));
            }
            return lengthsCodes;
        }

        /// <summary>
        /// Exact multiples of 30° take even offsets; anything between takes the next odd offset. So
        /// 0° gives A, 30° gives C, 45° gives D, 90° gives G, 345° gives X, and 360° wraps to A.
        /// </summary>
        public static char EncodeAngle(double angle)
        {
            var degrees = (int)Math.Round(angle.RadianToDegree());
            degrees = degrees % 360;
            if (degrees % 30 == 0)
            {
                return (char)('A' + (degrees / 30) * 2);
            }
            return (char)('A' + (degrees / 30) * 2 + 1);
        }

        /// <summary>
        /// The range A to X holds 24 letters, covering 0° to 359°; X wraps back to A.
        /// </summary>
        public static char IncrementAngleCode(char angleCode)
        {
            CheckAngleCode(angleCode);
            if ('X' == angleCode)
            {
                return 'A';
            }
            return (char)(angleCode + 1);
        }

        public static void CheckAngleCode(char angleCode)
        {
            if ((angleCode < 'A') || ('X' < angleCode))
            {
                throw new ArgumentOutOfRangeException("angleCode", string.Format("Le code de l'angle doit être une lettre comprise entre A et X (valeur actuelle {0}).", angleCode));
            }
        }

        /// <summary>
        /// For 2 segments gives 3.0, for 3 gives 2.0, and for any other count gives 1.0, shrinking
        /// as segments multiply.
        /// </summary>
        public static double GetDelta(int segmentsCount)
        {
            switch (segmentsCount)
            {
                case 2:
                    return SymbolConstants.BENDING_RADIUS * 0.6;
                case 3:
                    return SymbolConstants.BENDING_RADIUS * 0.4;
                default:
                    return SymbolConstants.BENDING_RADIUS * 0.2;
            }
        }
    }
}
