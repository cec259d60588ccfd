// Stand-in for RhinoCommon, written for Heteroptera: what the network components compute with: plane fitting,
// 2D points and line members.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino
{
    public static partial class RhinoMath
    {
        public const double HalfPI = Math.PI / 2;
    }
}

namespace Rhino.Geometry
{
    public enum PlaneFitResult { Success, Inconclusive, Failure }

    public partial struct Plane
    {
        /// <summary>The least-squares plane: through the centroid, normal along the direction of least spread.
        /// With fewer than three points it fails and gives the world XY plane through their centroid.</summary>
        public static PlaneFitResult FitPlaneToPoints(IEnumerable<Point3d> points, out Plane plane)
        {
            var list = points.ToList();
            var centre = list.Count == 0 ? Point3d.Origin : list.Aggregate(Point3d.Origin, (a, p) => a + p) / list.Count;
            plane = new Plane(centre, Vector3d.XAxis, Vector3d.YAxis);
            if (list.Count < 3) return PlaneFitResult.Failure;
            var m = new double[3, 3];
            foreach (var p in list)
            {
                var d = new[] { p.X - centre.X, p.Y - centre.Y, p.Z - centre.Z };
                for (var i = 0; i < 3; i++)
                    for (var j = 0; j < 3; j++) m[i, j] += d[i] * d[j];
            }
            var vectors = SymmetricEigenvectors(m, out var values);
            var order = Enumerable.Range(0, 3).OrderBy(i => values[i]).ToArray();
            Vector3d Column(int c) => new Vector3d(vectors[0, c], vectors[1, c], vectors[2, c]);
            plane = new Plane(centre, Column(order[2]), Column(order[1]));
            return values[order[1]] <= 1e-12 ? PlaneFitResult.Inconclusive : PlaneFitResult.Success;
        }

        /// <summary>Jacobi rotations: the eigenvectors (columns) and eigenvalues of a symmetric 3x3 matrix.</summary>
        private static double[,] SymmetricEigenvectors(double[,] a, out double[] values)
        {
            var v = new double[3, 3];
            for (var i = 0; i < 3; i++) v[i, i] = 1;
            for (var sweep = 0; sweep < 50; sweep++)
                for (var p = 0; p < 2; p++)
                    for (var q = p + 1; q < 3; q++)
                    {
                        if (Math.Abs(a[p, q]) < 1e-15) continue;
                        var theta = (a[q, q] - a[p, p]) / (2 * a[p, q]);
                        var t = Math.Sign(theta == 0 ? 1 : theta) / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1));
                        var c = 1 / Math.Sqrt(t * t + 1);
                        var s = t * c;
                        for (var k = 0; k < 3; k++)
                        {
                            var akp = a[k, p]; var akq = a[k, q];
                            a[k, p] = c * akp - s * akq; a[k, q] = s * akp + c * akq;
                        }
                        for (var k = 0; k < 3; k++)
                        {
                            var apk = a[p, k]; var aqk = a[q, k];
                            a[p, k] = c * apk - s * aqk; a[q, k] = s * apk + c * aqk;
                        }
                        for (var k = 0; k < 3; k++)
                        {
                            var vkp = v[k, p]; var vkq = v[k, q];
                            v[k, p] = c * vkp - s * vkq; v[k, q] = s * vkp + c * vkq;
                        }
                    }
            values = new[] { a[0, 0], a[1, 1], a[2, 2] };
            return v;
        }
    }

    public partial struct Vector3d
    {
        /// <summary>Turns the vector around.</summary>
        public bool Reverse()
        {
            // This always returns true. RhinoCommon leaves an invalid vector unchanged and returns
            // false.
            this = -this;
            return true;
        }
    }

    public partial struct Point2d : IComparable<Point2d>
    {
        public Point2d(Point3d point) : this(point.X, point.Y) { }
        public double DistanceTo(Point2d other) => Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y));
        /// <summary>By X, then by Y.</summary>
        public int CompareTo(Point2d other) => X != other.X ? X.CompareTo(other.X) : Y.CompareTo(other.Y);
    }

    public partial struct Rectangle3d
    {
        /// <summary>Moves the plane's origin to the point, keeping the rectangle where it is.</summary>
        public void RecenterPlane(Point3d origin)
        {
            _plane.ClosestParameter(origin, out var u, out var v);
            _plane.Origin = _plane.PointAt(u, v);
            _x = new Interval(_x.T0 - u, _x.T1 - u);
            _y = new Interval(_y.T0 - v, _y.T1 - v);
        }
    }

    public partial struct Line
    {
        public double FromZ { get => From.Z; set => From.Z = value; }
        public double ToZ { get => To.Z; set => To.Z = value; }
    }
}
