// Stand-in for RhinoCommon, written for Heteroptera: lines, polylines, circles, arcs, rectangles, boxes and
// bounding boxes with their real math.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public partial struct Line : IEquatable<Line>
    {
        public Point3d From, To;
        public Line(Point3d from, Point3d to) { From = from; To = to; }
        public Line(Point3d start, Vector3d span) { From = start; To = start + span; }
        public Line(double x0, double y0, double z0, double x1, double y1, double z1) : this(new Point3d(x0, y0, z0), new Point3d(x1, y1, z1)) { }
        public static Line Unset => new Line(Point3d.Unset, Point3d.Unset);
        public bool IsValid => From.IsValid && To.IsValid && From != To;
        public Vector3d Direction => To - From;
        public Vector3d UnitTangent { get { var d = Direction; d.Unitize(); return d; } }
        public double Length => From.DistanceTo(To);
        public Point3d PointAt(double t) => From + t * Direction;
        /// <summary>The parameter of the closest point on the infinite line.</summary>
        public double ClosestParameter(Point3d point)
        {
            var d = Direction;
            var l2 = d * d;
            return l2 == 0 ? 0 : ((point - From) * d) / l2;
        }
        public Point3d ClosestPoint(Point3d point, bool limitToFiniteSegment)
        {
            var t = ClosestParameter(point);
            if (limitToFiniteSegment) t = Math.Max(0, Math.Min(1, t));
            return PointAt(t);
        }
        public double DistanceTo(Point3d point, bool limitToFiniteSegment) => point.DistanceTo(ClosestPoint(point, limitToFiniteSegment));
        public BoundingBox BoundingBox => new BoundingBox(new[] { From, To });
        public bool Transform(Transform xform) { From = xform * From; To = xform * To; return true; }
        public void Flip() { var f = From; From = To; To = f; }
        public NurbsCurve ToNurbsCurve() => NurbsCurve.Create(false, 1, new[] { From, To });
        public static bool operator ==(Line a, Line b) => a.Equals(b);
        public static bool operator !=(Line a, Line b) => !a.Equals(b);
        public bool Equals(Line o) => From == o.From && To == o.To;
        public override bool Equals(object obj) => obj is Line l && Equals(l);
        public override int GetHashCode() => From.GetHashCode() ^ (To.GetHashCode() * 31);
        public override string ToString() => $"{From},{To}";
    }

    public partial class Polyline : List<Point3d>
    {
        public Polyline() { }
        public Polyline(int capacity) : base(capacity) { }
        public Polyline(IEnumerable<Point3d> points) : base(points) { }
        /// <summary>
        /// Only the point count is checked here, whereas RhinoCommon's Polyline.IsValid also
        /// rejects polylines with zero-length segments (consecutive duplicate points).
        /// </summary>
        public bool IsValid => Count >= 2;
        public bool IsClosed => Count > 2 && First.DistanceTo(Last) <= RhinoMath.ZeroTolerance;
        public int SegmentCount => Math.Max(0, Count - 1);
        public Point3d First => this[0];
        public Point3d Last => this[Count - 1];
        public double Length => Enumerable.Range(0, SegmentCount).Sum(i => this[i].DistanceTo(this[i + 1]));
        public Line SegmentAt(int index) => new Line(this[index], this[index + 1]);
        public Point3d PointAt(double t)
        {
            if (Count == 0) return Point3d.Unset;
            var i = (int)Math.Floor(t);
            if (i < 0) return First;
            if (i >= SegmentCount) return SegmentCount == 0 || t > SegmentCount ? Last : SegmentAt(SegmentCount - 1).PointAt(t - SegmentCount + 1);
            return SegmentAt(i).PointAt(t - i);
        }
        public double ClosestParameter(Point3d point)
        {
            double best = 0, bestDistance = double.MaxValue;
            for (var i = 0; i < SegmentCount; i++)
            {
                var s = SegmentAt(i);
                var t = Math.Max(0, Math.Min(1, s.ClosestParameter(point)));
                var d = s.PointAt(t).DistanceTo(point);
                if (d < bestDistance) { bestDistance = d; best = i + t; }
            }
            return best;
        }
        public Point3d ClosestPoint(Point3d point) => PointAt(ClosestParameter(point));
        public BoundingBox BoundingBox => new BoundingBox(this);
        public bool Transform(Transform xform)
        {
            for (var i = 0; i < Count; i++) this[i] = xform * this[i];
            return true;
        }
        public Polyline Duplicate() => new Polyline(this);
        public PolylineCurve ToPolylineCurve() => new PolylineCurve(this);
        public NurbsCurve ToNurbsCurve() => NurbsCurve.Create(false, 1, this);
    }

    public partial struct Circle
    {
        public Plane Plane;
        public double Radius;
        public Circle(Plane plane, double radius) { Plane = plane; Radius = radius; }
        public Circle(double radius) : this(Plane.WorldXY, radius) { }
        public Circle(Point3d center, double radius) : this(new Plane(center, Vector3d.XAxis, Vector3d.YAxis), radius) { }
        public Circle(Plane plane, Point3d center, double radius) : this(plane, radius) { Plane.Origin = center; }
        public bool IsValid => Radius > 0 && Plane.IsValid;
        public Point3d Center { get => Plane.Origin; set => Plane.Origin = value; }
        public Vector3d Normal => Plane.ZAxis;
        public double Diameter => 2 * Radius;
        public Point3d PointAt(double t) => Plane.PointAt(Radius * Math.Cos(t), Radius * Math.Sin(t));
        public Vector3d TangentAt(double t) => -Math.Sin(t) * Plane.XAxis + Math.Cos(t) * Plane.YAxis;
        public double ClosestParameter(Point3d point)
        {
            Plane.ClosestParameter(point, out var u, out var v);
            var t = Math.Atan2(v, u);
            return t < 0 ? t + 2 * Math.PI : t;
        }
        public Point3d ClosestPoint(Point3d point) => PointAt(ClosestParameter(point));
        /// <summary>
        /// The box is built from 64 sampled points, one every pi/32, unlike RhinoCommon, which
        /// computes the exact box. The samples at 0, pi/2, pi and 3pi/2 make it exact for a circle
        /// whose plane axes lie along world axes. For a tilted circle, the box can fall slightly
        /// short of the true one.
        /// </summary>
        public BoundingBox BoundingBox { get { var c = this; return new BoundingBox(Enumerable.Range(0, 64).Select(i => c.PointAt(i * Math.PI / 32))); } }
        public bool Transform(Transform xform)
        {
            var scale = (xform * (Plane.Origin + Plane.XAxis)).DistanceTo(xform * Plane.Origin);
            Plane.Transform(xform);
            Radius *= scale;
            return true;
        }
        public NurbsCurve ToNurbsCurve() => new ArcCurve(new Arc(this, new Interval(0, 2 * Math.PI))).ToNurbsCurve();
    }

    public partial struct Arc
    {
        public Plane Plane;
        public double Radius;
        private Interval _angle;
        public Arc(Plane plane, double radius, double angleRadians) : this(new Circle(plane, radius), new Interval(0, angleRadians)) { }
        public Arc(Circle circle, double angleRadians) : this(circle, new Interval(0, angleRadians)) { }
        public Arc(Circle circle, Interval angleIntervalRadians) { Plane = circle.Plane; Radius = circle.Radius; _angle = angleIntervalRadians; }
        /// <summary>The arc through three points.</summary>
        public Arc(Point3d start, Point3d interior, Point3d end)
        {
            var plane = new Plane(start, interior - start, end - start);
            plane.ClosestParameter(interior, out var bx, out var by);
            plane.ClosestParameter(end, out var cx, out var cy);
            var d = 2 * (bx * cy - by * cx);
            var ux = (cy * (bx * bx + by * by) - by * (cx * cx + cy * cy)) / d;
            var uy = (bx * (cx * cx + cy * cy) - cx * (bx * bx + by * by)) / d;
            var center = plane.PointAt(ux, uy);
            var p = new Plane(center, start - center, interior - center);
            Plane = p; Radius = center.DistanceTo(start);
            var c = new Circle(p, Radius);
            var te = c.ClosestParameter(end);
            _angle = new Interval(0, c.ClosestParameter(interior) <= te ? te : te + 2 * Math.PI);
        }
        /// <summary>The arc from start, leaving in the direction of the tangent, to end.</summary>
        public Arc(Point3d pointA, Vector3d tangentA, Point3d pointB)
        {
            var chord = pointB - pointA;
            var normal = Vector3d.CrossProduct(tangentA, chord);
            // a tangent along the chord gives no arc
            if (normal.Length <= RhinoMath.ZeroTolerance * tangentA.Length * chord.Length) { this = default(Arc); return; }
            var toCenter = Vector3d.CrossProduct(normal, tangentA); toCenter.Unitize();
            var radius = (chord * chord) / (2 * (chord * toCenter));
            var center = pointA + radius * toCenter;
            Radius = Math.Abs(radius);
            Plane = new Plane(center, pointA - center, tangentA);
            _angle = new Interval(0, new Circle(Plane, Radius).ClosestParameter(pointB));
        }
        public bool IsValid => Radius > 0 && Plane.IsValid && _angle.Length > 0;
        public Interval AngleDomain { get => _angle; set => _angle = value; }
        public double StartAngle { get => _angle.T0; set => _angle.T0 = value; }
        public double EndAngle { get => _angle.T1; set => _angle.T1 = value; }
        public double Angle => _angle.Length;
        public Point3d Center => Plane.Origin;
        public double Length => Radius * Math.Abs(Angle);
        public Point3d StartPoint => PointAt(_angle.T0);
        public Point3d EndPoint => PointAt(_angle.T1);
        public Point3d MidPoint => PointAt(_angle.Mid);
        public Point3d PointAt(double t) => new Circle(Plane, Radius).PointAt(t);
        public Vector3d TangentAt(double t) => new Circle(Plane, Radius).TangentAt(t);
        public bool Transform(Transform xform)
        {
            var c = new Circle(Plane, Radius);
            c.Transform(xform);
            Plane = c.Plane; Radius = c.Radius;
            return true;
        }
        /// <summary>
        /// The box is built from 65 points sampled evenly over the angle domain, unlike
        /// RhinoCommon's exact arc box. Extremes that fall between samples are missed, so the box
        /// can be slightly small.
        /// </summary>
        public BoundingBox BoundingBox() { var a = this; return new BoundingBox(Enumerable.Range(0, 65).Select(i => a.PointAt(a._angle.ParameterAt(i / 64.0)))); }
        public NurbsCurve ToNurbsCurve() => new ArcCurve(this).ToNurbsCurve();
    }

    public partial struct Rectangle3d
    {
        private Plane _plane;
        private Interval _x, _y;
        public Rectangle3d(Plane plane, Interval x, Interval y) { _plane = plane; _x = x; _y = y; }
        public Rectangle3d(Plane plane, double width, double height) : this(plane, new Interval(0, width), new Interval(0, height)) { }
        public Rectangle3d(Plane plane, Point3d cornerA, Point3d cornerB)
        {
            _plane = plane;
            plane.ClosestParameter(cornerA, out var ax, out var ay);
            plane.ClosestParameter(cornerB, out var bx, out var by);
            _x = new Interval(ax, bx); _y = new Interval(ay, by);
        }
        public Plane Plane { get => _plane; set => _plane = value; }
        public Interval X { get => _x; set => _x = value; }
        public Interval Y { get => _y; set => _y = value; }
        public double Width => Math.Abs(_x.Length);
        public double Height => Math.Abs(_y.Length);
        public double Area => Width * Height;
        public bool IsValid => _plane.IsValid && _x.IsValid && _y.IsValid;
        public Point3d Center => _plane.PointAt(_x.Mid, _y.Mid);
        /// <summary>Corners 0..3, counter-clockwise from (X.T0, Y.T0).</summary>
        public Point3d Corner(int index)
        {
            switch (index % 4)
            {
                case 0: return _plane.PointAt(_x.T0, _y.T0);
                case 1: return _plane.PointAt(_x.T1, _y.T0);
                case 2: return _plane.PointAt(_x.T1, _y.T1);
                default: return _plane.PointAt(_x.T0, _y.T1);
            }
        }
        public Point3d PointAt(double x, double y) => _plane.PointAt(_x.ParameterAt(x), _y.ParameterAt(y));
        public BoundingBox BoundingBox => new BoundingBox(new[] { Corner(0), Corner(1), Corner(2), Corner(3) });
        public bool Transform(Transform xform)
        {
            var a = xform * Corner(0); var b = xform * Corner(2);
            _plane.Transform(xform);
            this = new Rectangle3d(_plane, a, b);
            return true;
        }
        public Polyline ToPolyline() => new Polyline { Corner(0), Corner(1), Corner(2), Corner(3), Corner(0) };
        public NurbsCurve ToNurbsCurve() => ToPolyline().ToNurbsCurve();
    }

    public partial struct Box
    {
        public Plane Plane;
        public Interval X, Y, Z;
        public Box(Plane basePlane, Interval xSize, Interval ySize, Interval zSize) { Plane = basePlane; X = xSize; Y = ySize; Z = zSize; }
        public Box(BoundingBox bbox) : this(Plane.WorldXY, new Interval(bbox.Min.X, bbox.Max.X), new Interval(bbox.Min.Y, bbox.Max.Y), new Interval(bbox.Min.Z, bbox.Max.Z)) { }
        public static Box Unset => new Box(Plane.Unset, Interval.Unset, Interval.Unset, Interval.Unset);
        public bool IsValid => Plane.IsValid && X.IsValid && Y.IsValid && Z.IsValid;
        public Point3d Center => Plane.PointAt(X.Mid, Y.Mid, Z.Mid);
        public Point3d PointAt(double x, double y, double z) => Plane.PointAt(X.ParameterAt(x), Y.ParameterAt(y), Z.ParameterAt(z));
        /// <summary>The eight corners: the bottom four counter-clockwise, then the top four.</summary>
        public Point3d[] GetCorners()
        {
            var p = this;
            return new[] { p.PointAt(0, 0, 0), p.PointAt(1, 0, 0), p.PointAt(1, 1, 0), p.PointAt(0, 1, 0),
                p.PointAt(0, 0, 1), p.PointAt(1, 0, 1), p.PointAt(1, 1, 1), p.PointAt(0, 1, 1) };
        }
        public BoundingBox BoundingBox => new BoundingBox(GetCorners());
        public bool Transform(Transform xform)
        {
            var c = GetCorners().Select(p => xform * p).ToArray();
            var plane = new Plane(c[0], c[1] - c[0], c[3] - c[0]);
            this = new Box(plane, new Interval(0, c[0].DistanceTo(c[1])), new Interval(0, c[0].DistanceTo(c[3])), new Interval(0, c[0].DistanceTo(c[4])));
            return true;
        }
    }

    public partial struct BoundingBox
    {
        public Point3d Min, Max;
        public BoundingBox(Point3d min, Point3d max) { Min = min; Max = max; }
        public BoundingBox(IEnumerable<Point3d> points)
        {
            this = Empty;
            foreach (var p in points) Union(p);
        }
        public static BoundingBox Empty => new BoundingBox(new Point3d(1, 0, 0), new Point3d(-1, 0, 0));
        public static BoundingBox Unset => new BoundingBox(Point3d.Unset, Point3d.Unset);
        public bool IsValid => Min.IsValid && Max.IsValid && Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z;
        public Point3d Center => (Min + Max) / 2;
        public Vector3d Diagonal => Max - Min;
        public Point3d PointAt(double tx, double ty, double tz) =>
            new Point3d(Min.X + tx * (Max.X - Min.X), Min.Y + ty * (Max.Y - Min.Y), Min.Z + tz * (Max.Z - Min.Z));
        public Point3d Corner(bool minX, bool minY, bool minZ) =>
            new Point3d(minX ? Min.X : Max.X, minY ? Min.Y : Max.Y, minZ ? Min.Z : Max.Z);
        public Point3d[] GetCorners() => new Box(this).GetCorners();
        public bool Contains(Point3d p) => Contains(p, false);
        public bool Contains(Point3d p, bool strict) => IsValid && (strict
            ? p.X > Min.X && p.X < Max.X && p.Y > Min.Y && p.Y < Max.Y && p.Z > Min.Z && p.Z < Max.Z
            : p.X >= Min.X && p.X <= Max.X && p.Y >= Min.Y && p.Y <= Max.Y && p.Z >= Min.Z && p.Z <= Max.Z);
        public void Union(Point3d p)
        {
            if (!IsValid) { Min = Max = p; return; }
            Min = new Point3d(Math.Min(Min.X, p.X), Math.Min(Min.Y, p.Y), Math.Min(Min.Z, p.Z));
            Max = new Point3d(Math.Max(Max.X, p.X), Math.Max(Max.Y, p.Y), Math.Max(Max.Z, p.Z));
        }
        public void Union(BoundingBox other)
        {
            if (!other.IsValid) return;
            Union(other.Min); Union(other.Max);
        }
        public static BoundingBox Union(BoundingBox a, BoundingBox b) { a.Union(b); return a; }
        public void Inflate(double amount) { if (IsValid) { Min -= new Vector3d(amount, amount, amount); Max += new Vector3d(amount, amount, amount); } }
        public bool Transform(Transform xform)
        {
            this = new BoundingBox(GetCorners().Select(p => xform * p));
            return true;
        }
        public override string ToString() => $"{Min} - {Max}";
    }
}
