using System;
using Autodesk.AutoCAD.Geometry;

namespace Vellara
{
    /// <summary>
    /// This class contains mathematical function for bulges.
    /// </summary>
    public static class Bulge
    {
        /// <summary>
        /// Compute the bulge parameter from startpoint, intersectionPoint and endpoint.
        /// 
        /// Returns the bulge and the new startpoint and endpoint of the arc.
        /// </summary>
        public static double Compute(Point2d start, Point2d intersection, Point2d end, double radius, out Point2d arcStart, out Point2d arcEnd)
        {
            var startVector = intersection.GetVectorTo(start);
            var endVector = intersection.GetVectorTo(end);
            var angle = startVector.GetAngleTo(endVector);

            var t = radius/Math.Tan(angle/2);

            startVector *= t/startVector.Length;
            arcStart = intersection + startVector;

            endVector *= t/endVector.Length;
            arcEnd = intersection + endVector;

            var deltaAngle = Math.Abs(Math.Tan((Math.PI - angle)/4));
            var angle1 = start.GetVectorTo(intersection).Angle;
            var angle2 = intersection.GetVectorTo(end).Angle;

            return deltaAngle*GeometryUtility.Direction(angle1, angle2);
        }

        /// <summary>
        /// Compute the bulge parameter from angle1, angle2 and radius.
        /// 
        /// Returns the new endpoint of the arc.
        /// </summary>
        public static double Compute(double angle1, double angle2, double radius, Point2d arcStart, out Point2d arcEnd)
        {
            double includedAngle;

            return Compute(angle1, angle2, radius, arcStart, out arcEnd, out includedAngle);
        }

        private static double IncludedAngle(double angle)
        {
            if (angle < -Math.PI)
                return angle + 2 * Math.PI;
            if (angle > Math.PI)
                return angle - 2 * Math.PI;
            return angle;
        }
        /// <summary>
        /// Compute the bulge parameter from angle1, angle2 and radius.
        /// 
        /// Returns the new endpoint of the arc (arcEnd) and the
        /// included angle (includedAngle) of the arc.
        /// </summary>
        public static double Compute(double angle1, double angle2, double radius, Point2d arcStart, out Point2d arcEnd, out double includedAngle)
        {
            var angle = angle2 - angle1;
            includedAngle = IncludedAngle(angle);

            var angle12 = angle1 + includedAngle/2;
            var chord = Math.Abs(2*radius*Math.Sin(includedAngle/2));
            arcEnd = arcStart + new Vector2d(chord, 0).RotateBy(angle12);

            return Math.Tan(includedAngle/4);
        }

        /// <summary>
        /// Compute the center of an arc from start to end and the bulge.
        /// 
        /// Returns the center, and radius, of the arc.
        /// </summary>
        [Obsolete("On peut utiliser GetArcSegment2dAt pour récupérer le centre")]
        public static Point2d ComputeCenter(Point2d start, Point2d arcStart, Point2d arcEnd, double bulge, out double radius)
        {
            var centerV = arcStart.GetVectorTo(start);
            centerV = centerV.RotateBy(bulge > 0 ? -Math.PI / 2 : Math.PI / 2);
            radius = ComputeRadius(arcStart, arcEnd, bulge);
            centerV = centerV * radius / centerV.Length;

            return (arcStart + centerV);
        }

        [Obsolete("On peut utiliser GetArcSegment2dAt pour récupérer le rayon")]
        private static double ComputeRadius(Point2d arcStart, Point2d arcEnd, double bulge)
        {
            var chord = arcStart.GetDistanceTo(arcEnd);
            var angle = GetIncludedAngle(bulge);
            return Math.Abs(chord / (2.0 * Math.Sin(angle / 2)));
        }

        private static double GetIncludedAngle(double bulge)
        {
            return Math.Atan(bulge) * 4;
        }
    }
}
