// Stands in for AutoCAD's API: the plane geometry behind the stand-in's curves (bulge arcs, object coordinate
// systems, intersections of lines and arcs). Not an AutoCAD type; written from the add-in's callers.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A piece of a curve in the WCS XY plane: a line segment or a circular arc (counter-clockwise sweep).</summary>
    internal sealed class CurvePiece
    {
        public bool IsArc;
        // Line: from (X1,Y1) to (X2,Y2).
        public double X1, Y1, X2, Y2;
        // Arc: center, radius, start angle and (positive) sweep.
        public double Cx, Cy, R, Start, Sweep;
        // Free ends that Intersect.Extend* may prolong (only the free ends of an open curve).
        public bool ExtendStart, ExtendEnd;

        public static CurvePiece Line(double x1, double y1, double x2, double y2) =>
            new CurvePiece { X1 = x1, Y1 = y1, X2 = x2, Y2 = y2 };

        public static CurvePiece Arc(double cx, double cy, double r, double start, double sweep) =>
            new CurvePiece { IsArc = true, Cx = cx, Cy = cy, R = r, Start = start, Sweep = sweep };
    }

    internal static class CurveGeometry
    {
        private const double Eps = 1e-10;

        /// <summary>X axis of the object coordinate system of <paramref name="normal"/> (AutoCAD's arbitrary axis rule).</summary>
        public static Vector3d OcsXAxis(Vector3d normal)
        {
            var n = normal.GetNormal();
            Vector3d x = Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64
                ? Vector3d.YAxis.CrossProduct(n)
                : Vector3d.ZAxis.CrossProduct(n);
            return x.GetNormal();
        }

        public static Vector3d OcsYAxis(Vector3d normal) => normal.GetNormal().CrossProduct(OcsXAxis(normal)).GetNormal();

        public static Point3d OcsToWcs(double x, double y, double elevation, Vector3d normal)
        {
            var n = normal.GetNormal();
            return Point3d.Origin + OcsXAxis(n) * x + OcsYAxis(n) * y + n * elevation;
        }

        /// <summary>OCS coordinates (x, y, elevation) of a WCS point.</summary>
        public static void WcsToOcs(Point3d p, Vector3d normal, out double x, out double y, out double z)
        {
            var n = normal.GetNormal();
            var v = p.GetAsVector();
            x = v.DotProduct(OcsXAxis(n));
            y = v.DotProduct(OcsYAxis(n));
            z = v.DotProduct(n);
        }

        /// <summary>Center, radius and start/end angles of the arc that joins two points with a bulge.</summary>
        public static void BulgeArc(Point2d p1, Point2d p2, double bulge, out Point2d center, out double radius, out double startAngle, out double endAngle)
        {
            double dx = p2.X - p1.X, dy = p2.Y - p1.Y;
            double d = Math.Sqrt(dx * dx + dy * dy);
            double h = d * (1 - bulge * bulge) / (4 * bulge);
            double ux = dx / d, uy = dy / d;
            center = new Point2d((p1.X + p2.X) / 2 - uy * h, (p1.Y + p2.Y) / 2 + ux * h);
            radius = d * (1 + bulge * bulge) / (4 * Math.Abs(bulge));
            startAngle = Math.Atan2(p1.Y - center.Y, p1.X - center.X);
            endAngle = Math.Atan2(p2.Y - center.Y, p2.X - center.X);
        }

        public static double Normalize(double angle)
        {
            angle %= 2 * Math.PI;
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        /// <summary>Whether <paramref name="angle"/> lies on the counter-clockwise sweep from <paramref name="start"/>.</summary>
        public static bool OnSweep(double angle, double start, double sweep)
        {
            if (sweep >= 2 * Math.PI - Eps)
            {
                return true;
            }
            double a = Normalize(angle - start);
            return a <= sweep + 1e-9 || a >= 2 * Math.PI - 1e-9;
        }

        /// <summary>Intersections of two lists of pieces; extended ends and arcs follow <paramref name="extendFirst"/>/<paramref name="extendSecond"/>.</summary>
        public static List<Point2d> Intersect(IList<CurvePiece> first, IList<CurvePiece> second, bool extendFirst, bool extendSecond)
        {
            var result = new List<Point2d>();
            foreach (var a in first)
            {
                foreach (var b in second)
                {
                    foreach (var p in Intersect(a, b, extendFirst, extendSecond))
                    {
                        bool known = false;
                        foreach (var q in result)
                        {
                            if (Math.Abs(q.X - p.X) < 1e-8 && Math.Abs(q.Y - p.Y) < 1e-8)
                            {
                                known = true;
                            }
                        }
                        if (!known)
                        {
                            result.Add(p);
                        }
                    }
                }
            }
            return result;
        }

        private static IEnumerable<Point2d> Intersect(CurvePiece a, CurvePiece b, bool extendA, bool extendB)
        {
            var candidates = new List<Point2d>();
            if (!a.IsArc && !b.IsArc)
            {
                double d1x = a.X2 - a.X1, d1y = a.Y2 - a.Y1, d2x = b.X2 - b.X1, d2y = b.Y2 - b.Y1;
                double den = d1x * d2y - d1y * d2x;
                if (Math.Abs(den) < 1e-14 * (Math.Abs(d1x) + Math.Abs(d1y) + 1) * (Math.Abs(d2x) + Math.Abs(d2y) + 1))
                {
                    return candidates;
                }
                double t = ((b.X1 - a.X1) * d2y - (b.Y1 - a.Y1) * d2x) / den;
                candidates.Add(new Point2d(a.X1 + t * d1x, a.Y1 + t * d1y));
            }
            else if (a.IsArc && b.IsArc)
            {
                double dx = b.Cx - a.Cx, dy = b.Cy - a.Cy, d = Math.Sqrt(dx * dx + dy * dy);
                if (d < Eps || d > a.R + b.R + Eps || d < Math.Abs(a.R - b.R) - Eps)
                {
                    return candidates;
                }
                double l = (a.R * a.R - b.R * b.R + d * d) / (2 * d);
                double h = Math.Sqrt(Math.Max(0, a.R * a.R - l * l));
                double mx = a.Cx + l * dx / d, my = a.Cy + l * dy / d;
                candidates.Add(new Point2d(mx - h * dy / d, my + h * dx / d));
                if (h > Eps)
                {
                    candidates.Add(new Point2d(mx + h * dy / d, my - h * dx / d));
                }
            }
            else
            {
                var line = a.IsArc ? b : a;
                var arc = a.IsArc ? a : b;
                double dx = line.X2 - line.X1, dy = line.Y2 - line.Y1;
                double fx = line.X1 - arc.Cx, fy = line.Y1 - arc.Cy;
                double qa = dx * dx + dy * dy, qb = 2 * (fx * dx + fy * dy), qc = fx * fx + fy * fy - arc.R * arc.R;
                double disc = qb * qb - 4 * qa * qc;
                if (qa < Eps * Eps || disc < -Eps)
                {
                    return candidates;
                }
                double s = Math.Sqrt(Math.Max(0, disc));
                candidates.Add(new Point2d(line.X1 + (-qb - s) / (2 * qa) * dx, line.Y1 + (-qb - s) / (2 * qa) * dy));
                if (s > Eps)
                {
                    candidates.Add(new Point2d(line.X1 + (-qb + s) / (2 * qa) * dx, line.Y1 + (-qb + s) / (2 * qa) * dy));
                }
            }
            var onBoth = new List<Point2d>();
            foreach (var p in candidates)
            {
                if (IsOn(a, p, extendA) && IsOn(b, p, extendB))
                {
                    onBoth.Add(p);
                }
            }
            return onBoth;
        }

        private static bool IsOn(CurvePiece c, Point2d p, bool extend)
        {
            if (c.IsArc)
            {
                return extend || OnSweep(Math.Atan2(p.Y - c.Cy, p.X - c.Cx), c.Start, c.Sweep);
            }
            double dx = c.X2 - c.X1, dy = c.Y2 - c.Y1, len2 = dx * dx + dy * dy;
            double t = len2 < Eps * Eps ? 0 : ((p.X - c.X1) * dx + (p.Y - c.Y1) * dy) / len2;
            double tol = 1e-9;
            bool afterStart = t >= -tol || (extend && c.ExtendStart);
            bool beforeEnd = t <= 1 + tol || (extend && c.ExtendEnd);
            return afterStart && beforeEnd;
        }

        /// <summary>Adds the extreme points of a 3D arc (center, radius, plane axes u/v, angles) to an extents.</summary>
        public static void AddArcExtents(ref Extents3d extents, Point3d center, double radius, Vector3d u, Vector3d v, double start, double sweep)
        {
            extents.AddPoint(ArcPoint(center, radius, u, v, start));
            extents.AddPoint(ArcPoint(center, radius, u, v, start + sweep));
            double[] uc = { u.X, u.Y, u.Z }, vc = { v.X, v.Y, v.Z };
            for (int k = 0; k < 3; k++)
            {
                if (Math.Abs(uc[k]) < Eps && Math.Abs(vc[k]) < Eps)
                {
                    continue;
                }
                double t = Math.Atan2(vc[k], uc[k]);
                foreach (var a in new[] { t, t + Math.PI })
                {
                    if (OnSweep(a, start, sweep))
                    {
                        extents.AddPoint(ArcPoint(center, radius, u, v, a));
                    }
                }
            }
        }

        public static Point3d ArcPoint(Point3d center, double radius, Vector3d u, Vector3d v, double angle) =>
            center + u * (radius * Math.Cos(angle)) + v * (radius * Math.Sin(angle));

        /// <summary>Uniform scaling about the origin.</summary>
        public static Matrix3d Scaling(double factor) =>
            new Matrix3d(new[] { factor, 0, 0, 0, 0, factor, 0, 0, 0, 0, factor, 0, 0, 0, 0, 1.0 });

        /// <summary>Scale factor and orientation sign of a (uniform) transformation.</summary>
        public static double ScaleOf(Matrix3d m, out bool mirrors)
        {
            var x = Vector3d.XAxis.TransformBy(m);
            var y = Vector3d.YAxis.TransformBy(m);
            var z = Vector3d.ZAxis.TransformBy(m);
            mirrors = x.CrossProduct(y).DotProduct(z) < 0;
            return Math.Sqrt(x.LengthSqrd);
        }
    }
}
