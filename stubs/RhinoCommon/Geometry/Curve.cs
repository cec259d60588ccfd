// Stand-in for RhinoCommon, written for Heteroptera: geometry base and curves. Each curve evaluates itself
// exactly; what Rhino computes by its own algorithms (length, closest point, division, intersections) is
// computed here from dense samples refined on the curve.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Runtime
{
    public abstract partial class CommonObject : IDisposable
    {
        /// <summary>
        /// Dispose does nothing in this stub, whereas in RhinoCommon it releases the native object
        /// that the managed one wraps.
        /// </summary>
        public void Dispose() { }
    }
}

namespace Rhino.Geometry
{
    public abstract partial class GeometryBase : Runtime.CommonObject
    {
        public abstract bool Transform(Transform xform);
        public abstract GeometryBase Duplicate();
        /// <summary>The world-aligned box of the geometry.</summary>
        public abstract BoundingBox GetBoundingBox(bool accurate);
        public bool Translate(Vector3d translationVector) => Transform(Geometry.Transform.Translation(translationVector));
        public bool Translate(double x, double y, double z) => Translate(new Vector3d(x, y, z));
        public bool Rotate(double angleRadians, Vector3d rotationAxis, Point3d rotationCenter) =>
            Transform(Geometry.Transform.Rotation(angleRadians, rotationAxis, rotationCenter));
        public bool Scale(double scaleFactor) => Transform(Geometry.Transform.Scale(Point3d.Origin, scaleFactor));
    }

    public abstract partial class Curve : GeometryBase
    {
        protected const int SamplesPerSpan = 64;
        public abstract Interval Domain { get; set; }
        public abstract Point3d PointAt(double t);
        /// <summary>Parameters where the curve may kink (span ends); the samples include them.</summary>
        protected virtual IEnumerable<double> SpanParameters() => new[] { Domain.T0, Domain.T1 };

        public Point3d PointAtStart => PointAt(Domain.T0);
        public Point3d PointAtEnd => PointAt(Domain.T1);
        public Vector3d TangentAtStart => TangentAt(Domain.T0);
        public virtual bool IsClosed => PointAtStart.DistanceTo(PointAtEnd) <= RhinoMath.ZeroTolerance * 1000;
        /// <summary>
        /// Validity here checks only that the domain increases, whereas RhinoCommon runs the full
        /// native validity check of the geometry.
        /// </summary>
        public virtual bool IsValid => Domain.IsIncreasing;

        /// <summary>The unit tangent, from a one-sided difference at the ends.</summary>
        public virtual Vector3d TangentAt(double t)
        {
            var d = Domain;
            var h = d.Length * 1e-6;
            var a = Math.Max(d.T0, t - h);
            var b = Math.Min(d.T1, t + h);
            var v = PointAt(b) - PointAt(a);
            v.Unitize();
            return v;
        }

        /// <summary>Sample parameters: every span cut into SamplesPerSpan pieces.</summary>
        internal List<double> SampleParameters()
        {
            var spans = SpanParameters().Distinct().OrderBy(x => x).ToList();
            var result = new List<double>();
            for (var i = 0; i + 1 < spans.Count; i++)
                for (var k = 0; k < SamplesPerSpan; k++)
                    result.Add(spans[i] + (spans[i + 1] - spans[i]) * k / SamplesPerSpan);
            result.Add(spans[spans.Count - 1]);
            return result;
        }

        public double GetLength() => GetLength(Domain);
        public double GetLength(Interval subdomain)
        {
            var ts = SampleParameters().Where(t => t > subdomain.Min && t < subdomain.Max).ToList();
            ts.Insert(0, subdomain.Min); ts.Add(subdomain.Max);
            double sum = 0;
            for (var i = 1; i < ts.Count; i++) sum += PointAt(ts[i - 1]).DistanceTo(PointAt(ts[i]));
            return sum;
        }

        /// <summary>The parameter at which the length from the start reaches the given length.</summary>
        public bool LengthParameter(double segmentLength, out double t)
        {
            var ts = SampleParameters();
            double sum = 0;
            for (var i = 1; i < ts.Count; i++)
            {
                var step = PointAt(ts[i - 1]).DistanceTo(PointAt(ts[i]));
                if (sum + step >= segmentLength)
                {
                    t = ts[i - 1] + (ts[i] - ts[i - 1]) * (step == 0 ? 0 : (segmentLength - sum) / step);
                    return true;
                }
                sum += step;
            }
            t = Domain.T1;
            return segmentLength <= sum + RhinoMath.SqrtEpsilon;
        }
        /// <summary>The parameter at a fraction (0..1) of the curve's length.</summary>
        public bool NormalizedLengthParameter(double s, out double t) => LengthParameter(s * GetLength(), out t);

        /// <summary>A frame on the curve: X along the tangent, Y toward the centre of curvature (or any perpendicular where straight).</summary>
        public bool FrameAt(double t, out Plane plane)
        {
            var tangent = TangentAt(t);
            var h = Domain.Length * 1e-4;
            var a = Math.Max(Domain.T0, t - h);
            var b = Math.Min(Domain.T1, t + h);
            var bend = TangentAt(b) - TangentAt(a);
            var y = bend - (bend * tangent) * tangent;
            if (y.Length < 1e-9) y.PerpendicularTo(tangent);
            plane = new Plane(PointAt(t), tangent, y);
            return true;
        }

        public double[] DivideByCount(int segmentCount, bool includeEnds)
        {
            if (segmentCount < 1) return null;
            var length = GetLength();
            var result = new List<double>();
            for (var i = includeEnds ? 0 : 1; i <= (includeEnds ? segmentCount : segmentCount - 1); i++)
            {
                if (IsClosed && includeEnds && i == segmentCount) break;
                LengthParameter(length * i / segmentCount, out var t);
                result.Add(t);
            }
            return result.ToArray();
        }

        /// <summary>The parameter of the closest point: the nearest sample, refined by golden-section search.</summary>
        public bool ClosestPoint(Point3d testPoint, out double t)
        {
            var ts = SampleParameters();
            var best = 0;
            var bestDistance = double.MaxValue;
            for (var i = 0; i < ts.Count; i++)
            {
                var d = PointAt(ts[i]).DistanceTo(testPoint);
                if (d < bestDistance) { bestDistance = d; best = i; }
            }
            double a = ts[Math.Max(0, best - 1)], b = ts[Math.Min(ts.Count - 1, best + 1)];
            for (var k = 0; k < 60; k++)
            {
                var m1 = a + (b - a) * 0.382; var m2 = a + (b - a) * 0.618;
                if (PointAt(m1).DistanceTo(testPoint) < PointAt(m2).DistanceTo(testPoint)) b = m2; else a = m1;
            }
            t = (a + b) / 2;
            if (PointAt(ts[best]).DistanceTo(testPoint) < PointAt(t).DistanceTo(testPoint)) t = ts[best];
            return true;
        }

        /// <summary>A polyline through the curve: its spans cut so no edge exceeds maxEdgeLength (when above 0).</summary>
        public PolylineCurve ToPolyline(int mainSegmentCount, int subSegmentCount, double maxAngleRadians, double maxChordLengthRatio,
            double maxAspectRatio, double tolerance, double minEdgeLength, double maxEdgeLength, bool keepStartPoint)
        {
            // Of the tessellation settings, only mainSegmentCount and maxEdgeLength are used here.
            // The stub ignores subSegmentCount, the angle, chord-ratio and aspect-ratio limits,
            // the tolerance, minEdgeLength and keepStartPoint, all of which RhinoCommon honours.
            var spans = SpanParameters().Distinct().OrderBy(x => x).ToList();
            var points = new Polyline { PointAt(spans[0]) };
            for (var i = 0; i + 1 < spans.Count; i++)
            {
                var span = new Interval(spans[i], spans[i + 1]);
                var length = GetLength(span);
                var straight = PointAt(span.T0).DistanceTo(PointAt(span.T1));
                var n = Math.Abs(length - straight) <= RhinoMath.SqrtEpsilon * Math.Max(1, length) ? 1 : 16;
                if (maxEdgeLength > 0) n = Math.Max(n, (int)Math.Ceiling(length / maxEdgeLength));
                n = Math.Max(n, Math.Max(mainSegmentCount, 1));
                for (var k = 1; k <= n; k++) points.Add(PointAt(span.ParameterAt((double)k / n)));
            }
            return new PolylineCurve(points);
        }

        /// <summary>
        /// For curve types without their own override, this gives a degree-1 polyline through the
        /// sample points, which only approximates the curve. RhinoCommon returns an exact NURBS
        /// form of the curve instead.
        /// </summary>
        public virtual NurbsCurve ToNurbsCurve() => NurbsCurve.Create(false, 1, SampleParameters().Select(PointAt));
        public Curve DuplicateCurve() => (Curve)Duplicate();
        /// <summary>
        /// The accurate flag is ignored and the box encloses only the sample points, so it can fall
        /// a little short of the curve. RhinoCommon returns a tight box when accurate is true.
        /// </summary>
        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(SampleParameters().Select(PointAt));
        public bool TryGetPolyline(out Polyline polyline)
        {
            polyline = null;
            // Only a PolylineCurve succeeds here, whereas RhinoCommon also gives a polyline for a
            // LineCurve.
            if (!(this is PolylineCurve p)) return false;
            polyline = new Polyline(p.Points);
            return true;
        }
        public bool IsPolyline() => this is PolylineCurve || this is LineCurve || (this is NurbsCurve n && n.Degree == 1);
    }

    public partial class LineCurve : Curve
    {
        private Interval _domain;
        public LineCurve(Line line) { Line = line; _domain = new Interval(0, line.Length); }
        public LineCurve(Point3d from, Point3d to) : this(new Line(from, to)) { }
        public Line Line { get; private set; }
        public override Interval Domain { get => _domain; set => _domain = value; }
        public override Point3d PointAt(double t) => Line.PointAt(_domain.NormalizedParameterAt(t));
        public override bool Transform(Transform xform) { var l = Line; l.Transform(xform); Line = l; return true; }
        public override GeometryBase Duplicate() => new LineCurve(Line) { _domain = _domain };
        public override NurbsCurve ToNurbsCurve() { var n = NurbsCurve.Create(false, 1, new[] { Line.From, Line.To }); n.Domain = _domain; return n; }
    }

    public partial class PolylineCurve : Curve
    {
        private Polyline _points;
        public PolylineCurve(IEnumerable<Point3d> points) { _points = new Polyline(points); }
        public int PointCount => _points.Count;
        internal Polyline Points => _points;
        public Point3d Point(int index) => _points[index];
        /// <summary>
        /// Setting the domain is silently ignored in this stub, whereas RhinoCommon reparameterises
        /// the polyline to the new interval.
        /// </summary>
        public override Interval Domain { get => new Interval(0, Math.Max(1, _points.Count - 1)); set { } }
        protected override IEnumerable<double> SpanParameters() => Enumerable.Range(0, Math.Max(2, _points.Count)).Select(i => (double)i);
        public override Point3d PointAt(double t) => _points.PointAt(t);
        public override bool Transform(Transform xform) => _points.Transform(xform);
        public override GeometryBase Duplicate() => new PolylineCurve(_points);
        public override NurbsCurve ToNurbsCurve() => NurbsCurve.Create(false, 1, _points);
        public Polyline ToPolyline() => new Polyline(_points);
    }

    public partial class ArcCurve : Curve
    {
        public ArcCurve(Arc arc) { Arc = arc; }
        public ArcCurve(Circle circle) : this(new Arc(circle, 2 * Math.PI)) { }
        public Arc Arc { get; private set; }
        public double Radius => Arc.Radius;
        /// <summary>
        /// As with PolylineCurve, the setter does nothing here, while RhinoCommon lets the domain
        /// of an ArcCurve be changed.
        /// </summary>
        public override Interval Domain { get => Arc.AngleDomain; set { } }
        protected override IEnumerable<double> SpanParameters() => Enumerable.Range(0, 9).Select(i => Arc.AngleDomain.ParameterAt(i / 8.0));
        public override Point3d PointAt(double t) => Arc.PointAt(t);
        public override bool Transform(Transform xform) { var a = Arc; a.Transform(xform); Arc = a; return true; }
        public override GeometryBase Duplicate() => new ArcCurve(Arc);

        /// <summary>The exact rational quadratic form: spans of at most a quarter turn.</summary>
        public override NurbsCurve ToNurbsCurve()
        {
            var arc = Arc;
            var spans = Math.Max(1, (int)Math.Ceiling(Math.Abs(arc.Angle) / (Math.PI / 2) - 1e-9));
            var step = arc.Angle / spans;
            var w = Math.Cos(step / 2);
            var curve = new NurbsCurve(2, 2 * spans + 1);
            for (var i = 0; i <= spans; i++)
            {
                var a = arc.StartAngle + i * step;
                curve.Points.SetPoint(2 * i, arc.PointAt(a), 1);
                if (i < spans)
                {
                    var mid = a + step / 2;
                    var p = arc.Plane.PointAt(arc.Radius * Math.Cos(mid) / w, arc.Radius * Math.Sin(mid) / w);
                    curve.Points.SetPoint(2 * i + 1, p, w);
                }
            }
            var knots = new List<double> { arc.StartAngle, arc.StartAngle };
            for (var i = 1; i < spans; i++) { knots.Add(arc.StartAngle + i * step); knots.Add(arc.StartAngle + i * step); }
            knots.Add(arc.EndAngle); knots.Add(arc.EndAngle);
            for (var i = 0; i < knots.Count; i++) curve.Knots[i] = knots[i];
            return curve;
        }
    }

    public partial struct ControlPoint
    {
        public ControlPoint(Point3d location, double weight) { Location = location; Weight = weight; }
        public Point3d Location;
        public double Weight;
    }

    public partial class NurbsCurve : Curve
    {
        public NurbsCurve(int degree, int pointCount)
        {
            Degree = degree;
            for (var i = 0; i < pointCount; i++) Points.Add(new ControlPoint(Point3d.Origin, 1));
            for (var i = 0; i < pointCount + degree - 1; i++) Knots.Add(Math.Min(Math.Max(0, i - degree + 1), pointCount - degree));
        }
        public int Degree { get; }
        public NurbsCurvePointList Points { get; } = new NurbsCurvePointList();
        public NurbsCurveKnotList Knots { get; } = new NurbsCurveKnotList();

        /// <summary>A clamped curve with uniform knots on the control points.</summary>
        public static NurbsCurve Create(bool periodic, int degree, IEnumerable<Point3d> points)
        {
            var list = points.ToList();
            // With periodic set, the first degree points are only appended and the curve is still
            // built clamped, not periodic as RhinoCommon makes it.
            if (periodic) list.AddRange(list.Take(degree).ToList());
            degree = Math.Max(1, Math.Min(degree, list.Count - 1));
            if (list.Count < 2) return null;
            var curve = new NurbsCurve(degree, list.Count);
            for (var i = 0; i < list.Count; i++) curve.Points.SetPoint(i, list[i], 1);
            return curve;
        }

        public override Interval Domain
        {
            get => new Interval(Knots[Degree - 1], Knots[Points.Count - 1]);
            set
            {
                var old = Domain;
                for (var i = 0; i < Knots.Count; i++) Knots[i] = value.ParameterAt(old.NormalizedParameterAt(Knots[i]));
            }
        }
        protected override IEnumerable<double> SpanParameters() => Knots.Skip(Degree - 1).Take(Points.Count - Degree + 1);

        /// <summary>De Boor's algorithm on the homogeneous control points.</summary>
        public override Point3d PointAt(double t)
        {
            var knots = new List<double> { Knots[0] };
            knots.AddRange(Knots);
            knots.Add(Knots[Knots.Count - 1]);
            var p = Degree;
            t = Math.Max(Domain.T0, Math.Min(Domain.T1, t));
            var k = p;
            while (k < Points.Count - 1 && t >= knots[k + 1]) k++;
            var d = new double[p + 1, 4];
            for (var j = 0; j <= p; j++)
            {
                var cp = Points[j + k - p];
                d[j, 0] = cp.Location.X * cp.Weight; d[j, 1] = cp.Location.Y * cp.Weight; d[j, 2] = cp.Location.Z * cp.Weight; d[j, 3] = cp.Weight;
            }
            for (var r = 1; r <= p; r++)
                for (var j = p; j >= r; j--)
                {
                    var denominator = knots[j + 1 + k - r] - knots[j + k - p];
                    var alpha = denominator == 0 ? 0 : (t - knots[j + k - p]) / denominator;
                    for (var c = 0; c < 4; c++) d[j, c] = (1 - alpha) * d[j - 1, c] + alpha * d[j, c];
                }
            return new Point3d(d[p, 0] / d[p, 3], d[p, 1] / d[p, 3], d[p, 2] / d[p, 3]);
        }

        public override bool Transform(Transform xform)
        {
            for (var i = 0; i < Points.Count; i++) Points.SetPoint(i, xform * Points[i].Location);
            return true;
        }
        public override GeometryBase Duplicate()
        {
            var copy = new NurbsCurve(Degree, Points.Count);
            for (var i = 0; i < Points.Count; i++) copy.Points[i] = Points[i];
            for (var i = 0; i < Knots.Count; i++) copy.Knots[i] = Knots[i];
            return copy;
        }
        public override NurbsCurve ToNurbsCurve() => (NurbsCurve)Duplicate();
    }
}

namespace Rhino.Geometry.Collections
{
    public partial class NurbsCurvePointList : List<ControlPoint>
    {
        public bool SetPoint(int index, Point3d point, double weight) { this[index] = new ControlPoint(point, weight); return true; }
        public bool SetPoint(int index, Point3d point) => SetPoint(index, point, this[index].Weight);
    }

    /// <summary>Rhino's knot list: the control point count plus the degree, less one (no end knots repeated twice).</summary>
    public partial class NurbsCurveKnotList : List<double> { }

}
