// Stand-in for RhinoCommon, written for Heteroptera: Bezier curves, rotation-minimising (perpendicular) frames
// along a curve, moving a closed polyline's seam, and the one-rail sweep. The sweep is built in its plainest
// form: the cross sections are carried along the rail on perpendicular frames (blended between sections, mitred
// at the rail's kinks) and joined by ruled faces, one face per straight or smooth piece of section and rail.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public partial class BezierCurve
    {
        private readonly Point3d[] _points;
        public BezierCurve(IEnumerable<Point3d> controlPoints) { _points = controlPoints.ToArray(); }
        /// <summary>The Bezier as a clamped NURBS curve of degree count-1 on the domain 0..1.</summary>
        public NurbsCurve ToNurbsCurve() => NurbsCurve.Create(false, _points.Length - 1, _points);
    }

    public partial class Curve
    {
        /// <summary>
        /// A frame whose Z axis is the tangent at t, carried from the start with the least rotation
        /// (the start frame's X axis is any perpendicular of the start tangent).
        /// </summary>
        public bool PerpendicularFrameAt(double t, out Plane plane)
        {
            plane = PerpendicularFrames(new[] { t }, false)[0].After;
            return plane.IsValid;
        }

        /// <summary>Makes a closed polyline start (and end) at the parameter t; false for other curves.</summary>
        public bool ChangeClosedCurveSeam(double t)
        {
            if (!IsClosed) return false;
            List<Point3d> points;
            if (this is PolylineCurve p) points = p.Points.ToList();
            else if (this is NurbsCurve n && n.Degree == 1) points = n.Points.Select(c => c.Location).ToList();
            else return false;
            var d = Domain;
            var i = (int)Math.Floor(Math.Max(d.T0, Math.Min(d.T1, t)) - d.T0);
            i = Math.Max(0, Math.Min(points.Count - 2, i));
            var seam = PointAt(t);
            var result = new List<Point3d> { seam };
            for (var k = i + 1; k < points.Count; k++) result.Add(points[k]);
            for (var k = 1; k <= i; k++) result.Add(points[k]);
            if (result[result.Count - 1] != seam) result.Add(seam);
            if (this is PolylineCurve pc) pc.SetPoints(result);
            else
            {
                var nc = (NurbsCurve)this;
                nc.Points.Clear();
                nc.Points.AddRange(result.Select(x => new ControlPoint(x, 1)));
                nc.Knots.Clear();
                for (var k = 0; k < result.Count; k++) nc.Knots.Add(k);
            }
            return true;
        }

        /// <summary>The unit tangent just before (right=false) or just after t.</summary>
        internal Vector3d SideTangent(double t, bool right)
        {
            var d = Domain;
            var h = d.Length * 1e-7;
            if (t - h < d.T0) right = true;
            if (t + h > d.T1) right = false;
            var v = right ? PointAt(t + h) - PointAt(t) : PointAt(t) - PointAt(t - h);
            v.Unitize();
            return v;
        }

        /// <summary>The ends and the span ends where the tangent turns by more than the angle.</summary>
        internal List<double> KinkParameters(double angleTolerance)
        {
            var spans = SpanParameters().Distinct().OrderBy(x => x).ToList();
            var kinks = new List<double> { spans[0] };
            for (var i = 1; i + 1 < spans.Count; i++)
                if (Vector3d.VectorAngle(SideTangent(spans[i], false), SideTangent(spans[i], true)) > angleTolerance) kinks.Add(spans[i]);
            kinks.Add(spans[spans.Count - 1]);
            return kinks;
        }

        /// <summary>Whether the curve runs straight between the two parameters.</summary>
        internal bool IsStraight(double t0, double t1) =>
            GetLength(new Interval(t0, t1)) - PointAt(t0).DistanceTo(PointAt(t1)) <= RhinoMath.SqrtEpsilon * Math.Max(1, GetLength(new Interval(t0, t1)));

        /// <summary>A frame just before and just after a parameter (they differ at a kink).</summary>
        internal struct SideFrames
        {
            public Plane Before, After;
        }

        /// <summary>
        /// Perpendicular frames at the (ascending) parameters: the X axis is carried along dense samples by the least
        /// rotation that takes one tangent to the next; roadlike frames keep their Y axis toward world Z instead.
        /// </summary>
        internal List<SideFrames> PerpendicularFrames(IList<double> ts, bool roadlike)
        {
            var d = Domain;
            var walk = SampleParameters().Concat(ts.Select(t => Math.Max(d.T0, Math.Min(d.T1, t)))).Distinct().OrderBy(x => x).ToList();
            var z = SideTangent(d.T0, true);
            var x = new Vector3d();
            x.PerpendicularTo(z);
            x.Unitize();
            var frames = new Dictionary<double, SideFrames>();
            foreach (var s in walk)
            {
                var left = SideTangent(s, false);
                x = Transport(x, z, left);
                var before = Frame(PointAt(s), x, left, roadlike);
                var right = SideTangent(s, true);
                x = Transport(x, left, right);
                z = right;
                frames[s] = new SideFrames { Before = before, After = Frame(PointAt(s), x, right, roadlike) };
            }
            return ts.Select(t => frames[Math.Max(d.T0, Math.Min(d.T1, t))]).ToList();
        }

        private static Plane Frame(Point3d origin, Vector3d x, Vector3d tangent, bool roadlike)
        {
            if (roadlike)
            {
                var up = Vector3d.ZAxis - (Vector3d.ZAxis * tangent) * tangent;
                if (up.Unitize()) return new Plane(origin, Vector3d.CrossProduct(up, tangent), up);
            }
            return new Plane(origin, x, Vector3d.CrossProduct(tangent, x));
        }

        /// <summary>The vector turned by the least rotation that takes unit a to unit b, kept perpendicular to b.</summary>
        private static Vector3d Transport(Vector3d x, Vector3d a, Vector3d b)
        {
            var axis = Vector3d.CrossProduct(a, b);
            var sin = axis.Length;
            var cos = a * b;
            if (sin > 1e-12)
            {
                axis /= sin;
                x = x * cos + Vector3d.CrossProduct(axis, x) * sin + axis * ((axis * x) * (1 - cos));
            }
            x -= (x * b) * b;
            if (!x.Unitize()) { x.PerpendicularTo(b); x.Unitize(); }
            return x;
        }
    }

    public partial class PolylineCurve
    {
        internal void SetPoints(IEnumerable<Point3d> points) => _points = new Polyline(points);
    }

    public partial class SweepOneRail
    {
        private bool _roadlike;
        public double AngleToleranceRadians { get; set; } = RhinoMath.ToRadians(1);
        public bool ClosedSweep { get; set; }
        public int MiterType { get; set; }
        public double SweepTolerance { get; set; } = 0.001;
        /// <summary>Keeps the sections upright: their Y axis toward world Z along the rail.</summary>
        public void SetToRoadlikeTop() => _roadlike = true;

        public Brep[] PerformSweep(Curve rail, Curve crossSection) => PerformSweep(rail, new[] { crossSection });

        /// <summary>
        /// One brep of ruled faces through the sections carried along the rail. Each section belongs to the rail
        /// parameter where its plane meets the rail (or the rail point nearest to it); between two sections the
        /// carried sections are blended linearly by rail parameter.
        /// </summary>
        public Brep[] PerformSweep(Curve rail, IEnumerable<Curve> crossSections)
        {
            var shapes = crossSections?.Where(c => c != null).ToList() ?? new List<Curve>();
            if (rail == null || shapes.Count == 0) return new Brep[0];
            var angle = AngleToleranceRadians > 0 ? AngleToleranceRadians : RhinoMath.ToRadians(1);

            // the sections: pieces between kinks (taken from the first section), sampled alike on every section
            var kinks = shapes.Select(s => s.KinkParameters(angle)).ToList();
            var pieces = kinks[0].Count - 1;
            var piecesOf = shapes.Select((s, j) => kinks[j].Count - 1 == pieces
                ? kinks[j]
                : kinks[0].Select(k => s.Domain.ParameterAt(shapes[0].Domain.NormalizedParameterAt(k))).ToList()).ToList();
            var counts = Enumerable.Range(0, pieces)
                .Select(n => shapes.Select((s, j) => s.IsStraight(piecesOf[j][n], piecesOf[j][n + 1])).All(b => b) ? 2 : 65).ToList();
            var samples = shapes.Select((s, j) => Enumerable.Range(0, pieces).SelectMany(n => Enumerable.Range(0, counts[n])
                .Select(k => s.PointAt(piecesOf[j][n] + (piecesOf[j][n + 1] - piecesOf[j][n]) * k / (counts[n] - 1)))).ToList()).ToList();

            // where each section sits on the rail
            var at = shapes.Select((s, j) => RailParameter(rail, samples[j])).ToList();
            var order = Enumerable.Range(0, shapes.Count).OrderBy(j => at[j]).ToList();
            var railKinks = rail.KinkParameters(angle);

            // the stations: rail kinks and span ends, curved spans cut in 16, and the sections' places
            var stations = new List<double>();
            var spans = rail.SampleParameters().Where((t, i) => i % 64 == 0).Concat(new[] { rail.Domain.T1 }).Distinct().OrderBy(x => x).ToList();
            for (var i = 0; i + 1 < spans.Count; i++)
            {
                var n = rail.IsStraight(spans[i], spans[i + 1]) ? 1 : 16;
                for (var k = 0; k < n; k++) stations.Add(spans[i] + (spans[i + 1] - spans[i]) * k / n);
            }
            stations.Add(spans[spans.Count - 1]);
            stations = stations.Concat(railKinks).Concat(at).Distinct().OrderBy(x => x).ToList();

            var frames = rail.PerpendicularFrames(stations, _roadlike);
            var local = order.Select(j =>
            {
                var f = rail.PerpendicularFrames(new[] { at[j] }, _roadlike)[0].After;
                return samples[j].Select(p => { var v = p - f.Origin; return new Vector3d(v * f.XAxis, v * f.YAxis, v * f.ZAxis); }).ToList();
            }).ToList();
            var places = order.Select(j => at[j]).ToList();

            List<Point3d> SectionAt(int station)
            {
                var s = stations[station];
                var kink = railKinks.Skip(1).Take(railKinks.Count - 2).Contains(s);
                var frame = kink ? frames[station].Before : frames[station].After;
                var i = places.FindLastIndex(p => p <= s);
                List<Vector3d> coords;
                if (i < 0) coords = local[0];
                else if (i == places.Count - 1 || places[i + 1] == places[i]) coords = local[i];
                else
                {
                    var w = (s - places[i]) / (places[i + 1] - places[i]);
                    coords = local[i].Zip(local[i + 1], (a, b) => a * (1 - w) + b * w).ToList();
                }
                var section = coords.Select(c => frame.Origin + c.X * frame.XAxis + c.Y * frame.YAxis + c.Z * frame.ZAxis).ToList();
                if (!kink) return section;
                // mitre: slide along the incoming tangent onto the plane halfway to the outgoing one
                var a = frames[station].Before.ZAxis;
                var normal = a + frames[station].After.ZAxis;
                if (normal.Length < 1e-9) return section;
                return section.Select(p => p - ((p - frame.Origin) * normal / (a * normal)) * a).ToList();
            }
            var sections = Enumerable.Range(0, stations.Count).Select(SectionAt).ToList();

            var brep = new Brep();
            for (var r = 0; r + 1 < railKinks.Count; r++)
            {
                var rows = Enumerable.Range(0, stations.Count).Where(k => stations[k] >= railKinks[r] && stations[k] <= railKinks[r + 1]).ToList();
                var first = 0;
                for (var n = 0; n < pieces; n++)
                {
                    var grid = new List<Point3d>();
                    for (var u = 0; u < counts[n]; u++)
                        grid.AddRange(rows.Select(k => sections[k][first + u]));
                    brep.Surfaces.Add(NurbsSurface.CreateFromPoints(grid, counts[n], rows.Count, 1, 1));
                    first += counts[n];
                }
            }
            return new[] { brep };
        }

        /// <summary>Where the section's plane crosses the rail nearest to the section, else the rail point nearest to it.</summary>
        private static double RailParameter(Curve rail, List<Point3d> section)
        {
            var centre = section.Aggregate(Point3d.Origin, (a, p) => a + p) / section.Count;
            var normal = new Vector3d();
            for (var i = 0; i < section.Count; i++)
            {
                var p = section[i] - centre;
                var q = section[(i + 1) % section.Count] - centre;
                normal += Vector3d.CrossProduct(p, q);
            }
            if (normal.Unitize())
            {
                var hits = Intersect.Intersection.CurvePlane(rail, new Plane(centre, normal), RhinoMath.SqrtEpsilon);
                if (hits.Count > 0) return hits.OrderBy(h => h.PointA.DistanceTo(centre)).First().ParameterA;
            }
            rail.ClosestPoint(centre, out var t);
            return t;
        }
    }
}
