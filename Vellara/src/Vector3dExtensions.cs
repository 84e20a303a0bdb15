/*
 * Tests whether the angle between two vectors, measured about the Z axis, is acute.
 */
using System;
using Autodesk.AutoCAD.Geometry;

namespace Vellara
{
    public static class Vector3dExtensions
    {
        /// <seealso cref="http://www.theswamp.org/index.php?topic=28004.msg329207#msg329207" />
        public static bool IsAcuteAngle(this Vector3d vector, Vector3d other)
        {
            var angle = vector.GetAngleTo(other, Vector3d.ZAxis);
            // GetAngleTo with a reference axis gives 0 to 2π, and folding brings it to 0 to π; for
            // example, 5.5 becomes about 0.78, which is acute.
            if (angle > Math.PI)
            {
                angle = 2 * Math.PI - angle;
            }

            // Quick check on right angle, since you never know...
            if (Math.Abs(angle - Math.PI / 2) < 0.001)
            {
                return false;
            }

            return angle < Math.PI / 2;
        }
    }
}
