// Stand-in for RhinoCommon, written for Heteroptera: the geometry members the vector fields read: closest points
// on meshes and surfaces, curve and surface curvature, box containment, brep faces and small vector helpers.
// Derivatives are taken by central differences on the exact evaluators; closest points by sampling, refined.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public partial struct Vector3d
    {
        public static Vector3d Add(Vector3d a, Vector3d b) => a + b;
        public bool EpsilonEquals(Vector3d o, double epsilon) =>
            Math.Abs(X - o.X) <= epsilon && Math.Abs(Y - o.Y) <= epsilon && Math.Abs(Z - o.Z) <= epsilon;
        /// <summary>Whether every component is within the tolerance of zero.</summary>
        public bool IsTiny(double tolerance) => Math.Abs(X) <= tolerance && Math.Abs(Y) <= tolerance && Math.Abs(Z) <= tolerance;
        public bool IsTiny() => IsTiny(RhinoMath.ZeroTolerance);
    }

    public partial struct Box
    {
        /// <summary>A box with no extent and no plane: not valid.</summary>
        public static Box Empty => new Box(Plane.Unset, new Interval(0, 0), new Interval(0, 0), new Interval(0, 0));

        /// <summary>Whether the point lies in the box or on its faces.</summary>
        public bool Contains(Point3d point)
        {
            if (!IsValid) return false;
            var d = point - Plane.Origin;
            return Near(X, d * Plane.XAxis) && Near(Y, d * Plane.YAxis) && Near(Z, d * Plane.ZAxis);
        }
        private static bool Near(Interval i, double t) => t >= i.Min - 1e-9 && t <= i.Max + 1e-9;
    }

    public partial class Polyline
    {
        /// <summary>Removes the points closer than the tolerance to the one before; the count removed.</summary>
        public int DeleteShortSegments(double tolerance)
        {
            var removed = 0;
            for (var i = Count - 1; i > 0; i--)
                if (this[i].DistanceTo(this[i - 1]) <= tolerance && Count > 2)
                {
                    RemoveAt(i == Count - 1 ? i - 1 : i);
                    removed++;
                }
            return removed;
        }
    }

    public abstract partial class Curve
    {
        /// <summary>The curvature vector: toward the centre of curvature, its length 1/radius.</summary>
        public virtual Vector3d CurvatureAt(double t)
        {
            var d = Domain;
            var h = d.Length * 1e-4;
            var a = Math.Max(d.T0, Math.Min(d.T1 - 2 * h, t - h));
            var p0 = PointAt(a); var p1 = PointAt(a + h); var p2 = PointAt(a + 2 * h);
            var first = (p2 - p0) / (2 * h);
            var second = (new Vector3d(p2) - 2 * new Vector3d(p1) + new Vector3d(p0)) / (h * h);
            var speed2 = first.SquareLength;
            if (speed2 == 0) return Vector3d.Zero;
            var normal = second - (second * first / speed2) * first;
            return normal / speed2;
        }

        /// <summary>A curve with the points as its control points.</summary>
        public static NurbsCurve CreateControlPointCurve(IEnumerable<Point3d> points, int degree) => NurbsCurve.Create(false, degree, points);
    }

    public partial class LineCurve
    {
        public override Vector3d CurvatureAt(double t) => Vector3d.Zero;
    }

    public partial class ArcCurve
    {
        public override Vector3d CurvatureAt(double t)
        {
            var toCentre = Arc.Center - PointAt(t);
            return toCentre / toCentre.SquareLength;
        }
    }

    public abstract partial class Surface
    {
        public Surface DuplicateShallow() => (Surface)Duplicate();

        /// <summary>The parameters of the closest point: the nearest of a 24x24 sample grid, refined by a pattern search.</summary>
        public bool ClosestPoint(Point3d testPoint, out double u, out double v)
        {
            Interval du = Domain(0), dv = Domain(1);
            const int n = 24;
            double bestU = du.T0, bestV = dv.T0, best = double.MaxValue;
            for (var i = 0; i <= n; i++)
                for (var j = 0; j <= n; j++)
                {
                    double su = du.ParameterAt((double)i / n), sv = dv.ParameterAt((double)j / n);
                    var dist = PointAt(su, sv).DistanceTo(testPoint);
                    if (dist < best) { best = dist; bestU = su; bestV = sv; }
                }
            double stepU = du.Length / n, stepV = dv.Length / n;
            while (stepU > du.Length * 1e-12 || stepV > dv.Length * 1e-12)
            {
                var moved = false;
                foreach (var (mu, mv) in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
                {
                    var tu = Math.Max(du.Min, Math.Min(du.Max, bestU + mu * stepU));
                    var tv = Math.Max(dv.Min, Math.Min(dv.Max, bestV + mv * stepV));
                    var dist = PointAt(tu, tv).DistanceTo(testPoint);
                    if (dist < best) { best = dist; bestU = tu; bestV = tv; moved = true; }
                }
                if (!moved) { stepU /= 2; stepV /= 2; }
            }
            u = bestU; v = bestV;
            // This stub always reports success, even when the grid and pattern search settle on a
            // local nearest point rather than the true one. RhinoCommon's Surface.ClosestPoint
            // returns false when it cannot find a closest point.
            return true;
        }

        /// <summary>Curvature from the first and second fundamental forms.</summary>
        public SurfaceCurvature CurvatureAt(double u, double v)
        {
            Interval du = Domain(0), dv = Domain(1);
            double hu = du.Length * 1e-4, hv = dv.Length * 1e-4;
            u = Math.Max(du.Min + hu, Math.Min(du.Max - hu, u));
            v = Math.Max(dv.Min + hv, Math.Min(dv.Max - hv, v));
            Vector3d P(double a, double b) => new Vector3d(PointAt(a, b));
            var s = P(u, v);
            var su = (P(u + hu, v) - P(u - hu, v)) / (2 * hu);
            var sv = (P(u, v + hv) - P(u, v - hv)) / (2 * hv);
            var suu = (P(u + hu, v) - 2 * s + P(u - hu, v)) / (hu * hu);
            var svv = (P(u, v + hv) - 2 * s + P(u, v - hv)) / (hv * hv);
            var suv = (P(u + hu, v + hv) - P(u + hu, v - hv) - P(u - hu, v + hv) + P(u - hu, v - hv)) / (4 * hu * hv);
            var normal = Vector3d.CrossProduct(su, sv);
            normal.Unitize();
            double e = su * su, f = su * sv, g = sv * sv, l = suu * normal, m = suv * normal, nn = svv * normal;
            var det = e * g - f * f;
            var gaussian = (l * nn - m * m) / det;
            var mean = (e * nn - 2 * f * m + g * l) / (2 * det);
            var root = Math.Sqrt(Math.Max(0, mean * mean - gaussian));
            var kappa = new[] { mean + root, mean - root };
            var directions = kappa.Select(k =>
            {
                // (L - kE) du + (M - kF) dv = 0, or the second row where the first vanishes
                double a = l - k * e, b = m - k * f, c = m - k * f, d = nn - k * g;
                var dir = Math.Abs(a) + Math.Abs(b) >= Math.Abs(c) + Math.Abs(d) ? b * su - a * sv : d * su - c * sv;
                if (dir.IsTiny(1e-12)) dir = su;
                dir.Unitize();
                return dir;
            }).ToArray();
            return new SurfaceCurvature(PointAt(u, v), normal, kappa, directions, gaussian, mean);
        }
    }

    /// <summary>The curvature of a surface at a point.</summary>
    public partial class SurfaceCurvature
    {
        private readonly double[] _kappa;
        private readonly Vector3d[] _directions;
        internal SurfaceCurvature(Point3d point, Vector3d normal, double[] kappa, Vector3d[] directions, double gaussian, double mean)
        {
            Point = point; Normal = normal; _kappa = kappa; _directions = directions; Gaussian = gaussian; Mean = mean;
        }
        public Point3d Point { get; }
        public Vector3d Normal { get; }
        public double Gaussian { get; }
        public double Mean { get; }
        /// <summary>The principal curvature: 0 the larger, 1 the smaller.</summary>
        public double Kappa(int direction) => _kappa[direction];
        public Vector3d Direction(int direction) => _directions[direction];
    }

    public partial class Mesh
    {
        public Mesh DuplicateMesh() => (Mesh)Duplicate();

        /// <summary>The closest point on the faces (quads as two triangles); on the vertices if there are no faces.</summary>
        public Point3d ClosestPoint(Point3d testPoint)
        {
            var best = Point3d.Unset;
            var bestDistance = double.MaxValue;
            void Consider(Point3d p)
            {
                var d = p.DistanceTo(testPoint);
                if (d < bestDistance) { bestDistance = d; best = p; }
            }
            foreach (var f in Faces)
            {
                Consider(ClosestOnTriangle(testPoint, Vertices[f.A], Vertices[f.B], Vertices[f.C]));
                if (f.IsQuad) Consider(ClosestOnTriangle(testPoint, Vertices[f.A], Vertices[f.C], Vertices[f.D]));
            }
            if (Faces.Count == 0) foreach (var p in Vertices) Consider(p);
            return best;
        }

        private static Point3d ClosestOnTriangle(Point3d p, Point3d a, Point3d b, Point3d c)
        {
            Vector3d ab = b - a, ac = c - a, ap = p - a;
            double d1 = ab * ap, d2 = ac * ap;
            if (d1 <= 0 && d2 <= 0) return a;
            var bp = p - b;
            double d3 = ab * bp, d4 = ac * bp;
            if (d3 >= 0 && d4 <= d3) return b;
            var vc = d1 * d4 - d3 * d2;
            if (vc <= 0 && d1 >= 0 && d3 <= 0) return a + ab * (d1 / (d1 - d3));
            var cp = p - c;
            double d5 = ab * cp, d6 = ac * cp;
            if (d6 >= 0 && d5 <= d6) return c;
            var vb = d5 * d2 - d1 * d6;
            if (vb <= 0 && d2 >= 0 && d6 <= 0) return a + ac * (d2 / (d2 - d6));
            var va = d3 * d6 - d5 * d4;
            if (va <= 0 && d4 - d3 >= 0 && d5 - d6 >= 0) return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
            var denominator = 1 / (va + vb + vc);
            return a + ab * (vb * denominator) + ac * (vc * denominator);
        }
    }
}

namespace Rhino.Geometry.Collections
{
    public partial class NurbsSurfacePointList
    {
        public bool GetPoint(int u, int v, out Point3d point)
        {
            point = GetControlPoint(u, v).Location;
            return true;
        }
    }

}

namespace Rhino.Collections
{
    public partial class Point3dList
    {
        public Point3dList Duplicate() => new Point3dList(this);
    }
}
