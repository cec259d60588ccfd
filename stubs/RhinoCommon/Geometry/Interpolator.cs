// Stand-in for RhinoCommon, written for Heteroptera: interpolation between the values of a list at a
// fractional index, and curve/plane intersections computed from samples refined by bisection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public partial class Interpolator : List<double>
    {
        public Interpolator(IEnumerable<double> collection) : base(collection) { }
        /// <summary>Wraps around the ends instead of repeating them.</summary>
        public bool Cyclical { get; set; }

        private double At(int i)
        {
            if (Cyclical) return this[((i % Count) + Count) % Count];
            return this[Math.Max(0, Math.Min(Count - 1, i))];
        }
        private int Floor(double t, out double mu)
        {
            var i = (int)Math.Floor(t);
            mu = t - i;
            return i;
        }

        public double InterpolateNearestNeighbour(double t) => At((int)Math.Round(t, MidpointRounding.AwayFromZero));
        public double InterpolateLinear(double t)
        {
            var i = Floor(t, out var mu);
            return At(i) * (1 - mu) + At(i + 1) * mu;
        }
        public double InterpolateCosine(double t)
        {
            var i = Floor(t, out var mu);
            var mu2 = (1 - Math.Cos(mu * Math.PI)) / 2;
            return At(i) * (1 - mu2) + At(i + 1) * mu2;
        }
        public double InterpolateCubic(double t)
        {
            var i = Floor(t, out var mu);
            double y0 = At(i - 1), y1 = At(i), y2 = At(i + 1), y3 = At(i + 2), mu2 = mu * mu;
            var a0 = y3 - y2 - y0 + y1;
            var a1 = y0 - y1 - a0;
            var a2 = y2 - y0;
            return a0 * mu * mu2 + a1 * mu2 + a2 * mu + y1;
        }
        public double InterpolateCatmullRom(double t)
        {
            var i = Floor(t, out var mu);
            double y0 = At(i - 1), y1 = At(i), y2 = At(i + 1), y3 = At(i + 2), mu2 = mu * mu;
            return 0.5 * (2 * y1 + (-y0 + y2) * mu + (2 * y0 - 5 * y1 + 4 * y2 - y3) * mu2 + (-y0 + 3 * y1 - 3 * y2 + y3) * mu2 * mu);
        }
    }
}

namespace Rhino.Geometry.Intersect
{
    public partial class IntersectionEvent
    {
        public Point3d PointA { get; internal set; }
        public Point3d PointB { get; internal set; }
        public double ParameterA { get; internal set; }
    }

    public partial class CurveIntersections : List<IntersectionEvent> { }

    public static partial class Intersection
    {
        /// <summary>Where the curve crosses or touches the plane, in curve parameter order.</summary>
        public static CurveIntersections CurvePlane(Curve curve, Plane plane, double tolerance)
        {
            var result = new CurveIntersections();
            var ts = curve.SampleParameters();
            double D(double t) => plane.DistanceTo(curve.PointAt(t));
            var ds = ts.Select(D).ToList();
            var roots = new List<double>();
            for (var i = 0; i < ts.Count; i++)
            {
                // A curve lying in the plane gives a string of points here, one for each sample
                // that is farther than the tolerance from the last point kept. RhinoCommon reports
                // such a stretch as an overlap event.
                if (ds[i] == 0) roots.Add(ts[i]);
                else if (i > 0 && ds[i - 1] * ds[i] < 0)
                {
                    double a = ts[i - 1], b = ts[i], da = ds[i - 1];
                    for (var k = 0; k < 60; k++)
                    {
                        var m = (a + b) / 2;
                        var dm = D(m);
                        if (da * dm <= 0) b = m; else { a = m; da = dm; }
                    }
                    roots.Add((a + b) / 2);
                }
                else if (Math.Abs(ds[i]) <= tolerance && (i == 0 || Math.Abs(ds[i]) < Math.Abs(ds[i - 1])) &&
                         (i == ts.Count - 1 || Math.Abs(ds[i]) <= Math.Abs(ds[i + 1])) &&
                         (i == 0 || ds[i - 1] * ds[i] > 0) && (i == ts.Count - 1 || ds[i + 1] * ds[i] > 0))
                    roots.Add(ts[i]);
            }
            foreach (var t in roots)
            {
                var p = curve.PointAt(t);
                if (result.Count > 0 && result[result.Count - 1].PointA.DistanceTo(p) <= tolerance) continue;
                result.Add(new IntersectionEvent { PointA = p, PointB = plane.ClosestPoint(p), ParameterA = t });
            }
            return result;
        }
    }
}
