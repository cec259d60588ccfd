// Stand-in for RhinoCommon, written for Heteroptera: the boolean difference of two closed planar curves, computed
// on their outlines as polygons (curved outlines are cut into short straight pieces).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public partial class Curve
    {
        /// <summary>
        /// The outlines of the region of A outside B, in A's plane: A itself when they are apart, nothing when B
        /// covers A, A and B (the hole) when B lies inside A, else the closed polylines of the difference.
        /// </summary>
        public static Curve[] CreateBooleanDifference(Curve curveA, Curve curveB)
        {
            if (curveA == null || curveB == null || !curveA.IsClosed || !curveB.IsClosed) return new Curve[0];
            var tol = RhinoDoc.ActiveDoc?.ModelAbsoluteTolerance ?? 0.001;
            // Curved outlines are cut into straight pieces here, so the difference always comes
            // back as closed polylines. RhinoCommon instead keeps the arcs and freeform pieces of
            // the input curves in its result.
            var outlineA = Outline(curveA);
            var outlineB = Outline(curveB);
            var centre = outlineA.Aggregate(Point3d.Origin, (s, p) => s + p) / outlineA.Count;
            var normal = new Vector3d();
            for (var i = 0; i < outlineA.Count; i++)
                normal += Vector3d.CrossProduct(outlineA[i] - centre, outlineA[(i + 1) % outlineA.Count] - centre);
            if (!normal.Unitize()) return new Curve[0];
            var plane = new Plane(centre, normal);
            var a = Flat(outlineA, plane);
            var b = Flat(outlineB, plane);

            var splitsA = a.Select(_ => new List<double> { 0, 1 }).ToList();
            var splitsB = b.Select(_ => new List<double> { 0, 1 }).ToList();
            var touch = false;
            for (var i = 0; i < a.Count; i++)
                for (var j = 0; j < b.Count; j++)
                    touch |= Cross(a[i], a[(i + 1) % a.Count], b[j], b[(j + 1) % b.Count], splitsA[i], splitsB[j], tol);

            if (!touch)
            {
                if (Inside(a[0], b)) return new Curve[0];
                if (Inside(b[0], a)) return new[] { curveA.DuplicateCurve(), curveB.DuplicateCurve() };
                return new[] { curveA.DuplicateCurve() };
            }

            // the pieces of A outside B (or along B's edge the other way), and the pieces of B inside A, reversed
            var kept = new List<(Point3d From, Point3d To)>();
            foreach (var (from, to) in Pieces(a, splitsA, tol))
            {
                var mid = (from + to) / 2;
                var along = Along(mid, b, tol);
                if (along == null ? !Inside(mid, b) : (to - from) * along.Value < 0) kept.Add((from, to));
            }
            foreach (var (from, to) in Pieces(b, splitsB, tol))
            {
                var mid = (from + to) / 2;
                if (Along(mid, a, tol) == null && Inside(mid, a)) kept.Add((to, from));
            }

            var result = new List<Curve>();
            var used = new bool[kept.Count];
            for (var start = 0; start < kept.Count; start++)
            {
                if (used[start]) continue;
                used[start] = true;
                var loop = new List<Point3d> { kept[start].From, kept[start].To };
                while (loop[loop.Count - 1].DistanceTo(loop[0]) > tol)
                {
                    var next = Enumerable.Range(0, kept.Count).Where(k => !used[k] && kept[k].From.DistanceTo(loop[loop.Count - 1]) <= tol).DefaultIfEmpty(-1).First();
                    if (next < 0) break;
                    used[next] = true;
                    loop.Add(kept[next].To);
                }
                if (loop[loop.Count - 1].DistanceTo(loop[0]) > tol || loop.Count < 4) continue;
                loop[loop.Count - 1] = loop[0];
                result.Add(new PolylineCurve(Straighten(loop).Select(p => plane.PointAt(p.X, p.Y))));
            }
            return result.ToArray();
        }

        private static List<Point3d> Outline(Curve c)
        {
            List<Point3d> points;
            if (c is PolylineCurve p) points = p.Points.ToList();
            else if (c is NurbsCurve n && n.Degree == 1) points = n.Points.Select(x => x.Location).ToList();
            else points = c.ToPolyline(0, 0, 0, 0, 0, 0, 0, 0, true).Points.ToList();
            if (points.Count > 1 && points[0].DistanceTo(points[points.Count - 1]) <= RhinoMath.ZeroTolerance) points.RemoveAt(points.Count - 1);
            return points;
        }

        /// <summary>The plane's (x, y) of the points, counter-clockwise.</summary>
        private static List<Point3d> Flat(List<Point3d> points, Plane plane)
        {
            var flat = points.Select(p => { plane.ClosestParameter(p, out var u, out var v); return new Point3d(u, v, 0); }).ToList();
            double area = 0;
            for (var i = 0; i < flat.Count; i++)
                area += flat[i].X * flat[(i + 1) % flat.Count].Y - flat[(i + 1) % flat.Count].X * flat[i].Y;
            if (area < 0) flat.Reverse();
            return flat;
        }

        private static double Cross2(Vector3d u, Vector3d v) => u.X * v.Y - u.Y * v.X;

        /// <summary>Adds where two segments meet (crossing, touching or overlapping) to both split lists.</summary>
        private static bool Cross(Point3d p0, Point3d p1, Point3d q0, Point3d q1, List<double> sp, List<double> sq, double tol)
        {
            Vector3d r = p1 - p0, s = q1 - q0;
            var denominator = Cross2(r, s);
            var found = false;
            if (Math.Abs(denominator) > 1e-12 * r.Length * s.Length)
            {
                var t = Cross2(q0 - p0, s) / denominator;
                var u = Cross2(q0 - p0, r) / denominator;
                double et = tol / r.Length, eu = tol / s.Length;
                if (t >= -et && t <= 1 + et && u >= -eu && u <= 1 + eu)
                {
                    sp.Add(Math.Max(0, Math.Min(1, t)));
                    sq.Add(Math.Max(0, Math.Min(1, u)));
                    found = true;
                }
                return found;
            }
            if (Math.Abs(Cross2(q0 - p0, r)) > tol * r.Length) return false;
            foreach (var (q, list) in new[] { (q0, sp), (q1, sp) })
            {
                var t = ((q - p0) * r) / (r * r);
                if (t >= -tol / r.Length && t <= 1 + tol / r.Length) { list.Add(Math.Max(0, Math.Min(1, t))); found = true; }
            }
            foreach (var p in new[] { p0, p1 })
            {
                var u = ((p - q0) * s) / (s * s);
                if (u >= -tol / s.Length && u <= 1 + tol / s.Length) { sq.Add(Math.Max(0, Math.Min(1, u))); found = true; }
            }
            return found;
        }

        private static IEnumerable<(Point3d, Point3d)> Pieces(List<Point3d> polygon, List<List<double>> splits, double tol)
        {
            for (var i = 0; i < polygon.Count; i++)
            {
                var line = new Line(polygon[i], polygon[(i + 1) % polygon.Count]);
                var ts = splits[i].OrderBy(t => t).ToList();
                var last = 0.0;
                foreach (var t in ts.Skip(1))
                {
                    if ((t - last) * line.Length <= tol && t < 1) continue;
                    if ((t - last) * line.Length > tol) yield return (line.PointAt(last), line.PointAt(t));
                    last = t;
                }
            }
        }

        /// <summary>The direction of the polygon's edge the point lies on, or null.</summary>
        private static Vector3d? Along(Point3d point, List<Point3d> polygon, double tol)
        {
            for (var i = 0; i < polygon.Count; i++)
            {
                var edge = new Line(polygon[i], polygon[(i + 1) % polygon.Count]);
                if (edge.DistanceTo(point, true) <= tol) return edge.Direction;
            }
            return null;
        }

        /// <summary>Even-odd test of a point against a polygon.</summary>
        private static bool Inside(Point3d point, List<Point3d> polygon)
        {
            var inside = false;
            for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
            {
                Point3d a = polygon[i], b = polygon[j];
                if ((a.Y > point.Y) != (b.Y > point.Y) && point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X) inside = !inside;
            }
            return inside;
        }

        /// <summary>Drops the corners of a closed loop where it runs straight on.</summary>
        private static List<Point3d> Straighten(List<Point3d> loop)
        {
            var points = loop.Take(loop.Count - 1).ToList();
            for (var changed = true; changed && points.Count > 3;)
            {
                changed = false;
                for (var i = 0; i < points.Count; i++)
                {
                    Point3d prev = points[(i + points.Count - 1) % points.Count], next = points[(i + 1) % points.Count];
                    Vector3d u = points[i] - prev, v = next - points[i];
                    if (Math.Abs(Cross2(u, v)) <= 1e-9 * u.Length * v.Length && u * v > 0)
                    {
                        points.RemoveAt(i);
                        changed = true;
                        break;
                    }
                }
            }
            points.Add(points[0]);
            return points;
        }
    }
}
