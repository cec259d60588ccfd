// Stand-in for RhinoCommon, written for Heteroptera: Rhino's point and vector value types with their real math.
using System;
using System.Globalization;

namespace Rhino
{
    public static partial class RhinoMath
    {
        public const double UnsetValue = -1.23432101234321E+308;
        public const double ZeroTolerance = 2.3283064365386963E-10;
        public const double SqrtEpsilon = 1.490116119385E-08;
        public static double ToRadians(double degrees) => degrees * Math.PI / 180.0;
        public static double ToDegrees(double radians) => radians * 180.0 / Math.PI;
        public static bool IsValidDouble(double x) => x != UnsetValue && !double.IsNaN(x) && !double.IsInfinity(x);
        /// <summary>
        /// Rounds to at most three decimals with the invariant culture, and the point, vector and
        /// Point2d ToString methods here go through it. RhinoCommon prints Point3d and Vector3d
        /// coordinates at full precision, so 1.23456,0,0 reads 1.235,0,0 here.
        /// </summary>
        internal static string Format(double x) => x.ToString("0.###", CultureInfo.InvariantCulture);
    }
}

namespace Rhino.Geometry
{
    public partial struct Point3d : IEquatable<Point3d>, IComparable<Point3d>
    {
        public double X, Y, Z;
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Point3d(Vector3d v) : this(v.X, v.Y, v.Z) { }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public static Point3d Unset => new Point3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);
        public bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z);
        public double DistanceTo(Point3d other) => (this - other).Length;
        public void Transform(Transform xform) => this = xform * this;
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3d operator +(Point3d p, Point3d q) => new Point3d(p.X + q.X, p.Y + q.Y, p.Z + q.Z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public static Vector3d operator -(Point3d p, Point3d q) => new Vector3d(p.X - q.X, p.Y - q.Y, p.Z - q.Z);
        public static Point3d operator -(Point3d p) => new Point3d(-p.X, -p.Y, -p.Z);
        public static Point3d operator *(Point3d p, double t) => new Point3d(p.X * t, p.Y * t, p.Z * t);
        public static Point3d operator *(double t, Point3d p) => p * t;
        public static Point3d operator /(Point3d p, double t) => new Point3d(p.X / t, p.Y / t, p.Z / t);
        public static bool operator ==(Point3d a, Point3d b) => a.Equals(b);
        public static bool operator !=(Point3d a, Point3d b) => !a.Equals(b);
        public static implicit operator Point3d(Vector3d v) => new Point3d(v);
        public bool Equals(Point3d o) => X == o.X && Y == o.Y && Z == o.Z;
        /// <summary>By X, then Y, then Z.</summary>
        public int CompareTo(Point3d o) => X != o.X ? X.CompareTo(o.X) : Y != o.Y ? Y.CompareTo(o.Y) : Z.CompareTo(o.Z);
        public override bool Equals(object obj) => obj is Point3d p && Equals(p);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public bool EpsilonEquals(Point3d o, double epsilon) =>
            Math.Abs(X - o.X) <= epsilon && Math.Abs(Y - o.Y) <= epsilon && Math.Abs(Z - o.Z) <= epsilon;
        public override string ToString() => $"{RhinoMath.Format(X)},{RhinoMath.Format(Y)},{RhinoMath.Format(Z)}";
    }

    public partial struct Vector3d : IEquatable<Vector3d>
    {
        public double X, Y, Z;
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Vector3d(Point3d p) : this(p.X, p.Y, p.Z) { }
        public static Vector3d Zero => new Vector3d(0, 0, 0);
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public static Vector3d Unset => new Vector3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);
        public bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public double SquareLength => X * X + Y * Y + Z * Z;
        public bool IsZero => X == 0 && Y == 0 && Z == 0;
        public bool Unitize()
        {
            var l = Length;
            if (l <= 0 || !IsValid) return false;
            X /= l; Y /= l; Z /= l;
            return true;
        }
        /// <summary>The angle between two vectors, 0..π.</summary>
        public static double VectorAngle(Vector3d a, Vector3d b)
        {
            if (!a.Unitize() || !b.Unitize()) return RhinoMath.UnsetValue;
            return Math.Acos(Math.Max(-1, Math.Min(1, a * b)));
        }
        /// <summary>The angle from a to b measured counter-clockwise in the plane, 0..2π.</summary>
        public static double VectorAngle(Vector3d a, Vector3d b, Plane plane)
        {
            var a2 = new Vector3d(a * plane.XAxis, a * plane.YAxis, 0);
            var b2 = new Vector3d(b * plane.XAxis, b * plane.YAxis, 0);
            if (a2.IsZero || b2.IsZero) return RhinoMath.UnsetValue;
            var angle = Math.Atan2(b2.Y, b2.X) - Math.Atan2(a2.Y, a2.X);
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }
        /// <summary>Makes this a vector perpendicular to the given one.</summary>
        public bool PerpendicularTo(Vector3d v)
        {
            var ax = Math.Abs(v.X); var ay = Math.Abs(v.Y); var az = Math.Abs(v.Z);
            this = ax <= ay && ax <= az ? new Vector3d(0, -v.Z, v.Y) : ay <= az ? new Vector3d(-v.Z, 0, v.X) : new Vector3d(-v.Y, v.X, 0);
            return !IsZero;
        }
        public void Transform(Transform xform) => this = xform * this;
        public bool Rotate(double angleRadians, Vector3d rotationAxis)
        {
            Transform(Geometry.Transform.Rotation(angleRadians, rotationAxis, Point3d.Origin));
            return true;
        }
        public static Vector3d CrossProduct(Vector3d a, Vector3d b) =>
            new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);
        public static Vector3d operator *(Vector3d a, double t) => new Vector3d(a.X * t, a.Y * t, a.Z * t);
        public static Vector3d operator *(double t, Vector3d a) => a * t;
        public static double operator *(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static Vector3d operator /(Vector3d a, double t) => new Vector3d(a.X / t, a.Y / t, a.Z / t);
        public static bool operator ==(Vector3d a, Vector3d b) => a.Equals(b);
        public static bool operator !=(Vector3d a, Vector3d b) => !a.Equals(b);
        public bool Equals(Vector3d o) => X == o.X && Y == o.Y && Z == o.Z;
        public override bool Equals(object obj) => obj is Vector3d v && Equals(v);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => $"{RhinoMath.Format(X)},{RhinoMath.Format(Y)},{RhinoMath.Format(Z)}";
    }
}

namespace Rhino.Collections
{
    public partial class Point3dList : System.Collections.Generic.List<Rhino.Geometry.Point3d>
    {
        /// <summary>
        /// This list derives from System.Collections.Generic.List&lt;Point3d&gt;. RhinoCommon's
        /// Point3dList derives from RhinoList&lt;Point3d&gt;.
        /// </summary>
        public Point3dList() { }
        public Point3dList(int capacity) : base(capacity) { }
        public Point3dList(System.Collections.Generic.IEnumerable<Rhino.Geometry.Point3d> points) : base(points) { }
        public void Add(double x, double y, double z) => Add(new Rhino.Geometry.Point3d(x, y, z));
    }
}

namespace Rhino.Geometry
{
    public partial struct Point2d
    {
        public double X, Y;
        public Point2d(double x, double y) { X = x; Y = y; }
        public override string ToString() => $"{RhinoMath.Format(X)},{RhinoMath.Format(Y)}";
    }
}
