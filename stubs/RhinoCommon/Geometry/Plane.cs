// Stand-in for RhinoCommon, written for Heteroptera: planes and 4x4 transformations with their real math.
using System;
using System.Linq;

namespace Rhino.Geometry
{
    public partial struct Plane : IEquatable<Plane>
    {
        private Point3d _origin;
        private Vector3d _x, _y, _z;

        /// <summary>A plane through origin with x along xDirection and y in the xDirection/yDirection plane.</summary>
        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
        {
            _origin = origin;
            _x = xDirection; _x.Unitize();
            _z = Vector3d.CrossProduct(_x, yDirection); _z.Unitize();
            _y = Vector3d.CrossProduct(_z, _x);
        }
        public Plane(Point3d origin, Vector3d normal)
        {
            var x = new Vector3d();
            x.PerpendicularTo(normal);
            this = new Plane(origin, x, Vector3d.CrossProduct(normal, x));
        }
        public Plane(Plane other) { this = other; }

        public static Plane WorldXY => new Plane(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis);
        public static Plane WorldYZ => new Plane(Point3d.Origin, Vector3d.YAxis, Vector3d.ZAxis);
        public static Plane WorldZX => new Plane(Point3d.Origin, Vector3d.ZAxis, Vector3d.XAxis);
        public static Plane Unset => new Plane { _origin = Point3d.Unset, _x = Vector3d.Unset, _y = Vector3d.Unset, _z = Vector3d.Unset };

        public Point3d Origin { get => _origin; set => _origin = value; }
        public double OriginX { get => _origin.X; set => _origin.X = value; }
        public double OriginY { get => _origin.Y; set => _origin.Y = value; }
        public double OriginZ { get => _origin.Z; set => _origin.Z = value; }
        public Vector3d XAxis { get => _x; set => _x = value; }
        public Vector3d YAxis { get => _y; set => _y = value; }
        public Vector3d ZAxis { get => _z; set => _z = value; }
        public Vector3d Normal => _z;
        /// <summary>
        /// Only the origin, the X axis and the length of the normal are checked here, whereas
        /// RhinoCommon's Plane.IsValid also requires the three axes to be unit length and mutually
        /// perpendicular.
        /// </summary>
        public bool IsValid => _origin.IsValid && _x.IsValid && _z.Length > 0.5;

        public Point3d PointAt(double u, double v) => _origin + u * _x + v * _y;
        public Point3d PointAt(double u, double v, double w) => _origin + u * _x + v * _y + w * _z;
        public bool ClosestParameter(Point3d point, out double u, out double v)
        {
            var d = point - _origin;
            u = d * _x; v = d * _y;
            return true;
        }
        public Point3d ClosestPoint(Point3d point) => point - DistanceTo(point) * _z;
        /// <summary>Signed distance along the normal.</summary>
        public double DistanceTo(Point3d point) => (point - _origin) * _z;
        public bool Translate(Vector3d delta) { _origin += delta; return true; }
        public bool Rotate(double angle, Vector3d axis) => Rotate(angle, axis, _origin);
        public bool Rotate(double angle, Vector3d axis, Point3d center) => Transform(Geometry.Transform.Rotation(angle, axis, center));
        public bool Transform(Transform xform)
        {
            var o = xform * _origin;
            var x = xform * (_origin + _x) - o;
            var y = xform * (_origin + _y) - o;
            this = new Plane(o, x, y);
            return true;
        }
        public void Flip()
        {
            var x = _x; _x = _y; _y = x; _z = -_z;
        }

        public static bool operator ==(Plane a, Plane b) => a.Equals(b);
        public static bool operator !=(Plane a, Plane b) => !a.Equals(b);
        public bool Equals(Plane o) => _origin == o._origin && _x == o._x && _y == o._y && _z == o._z;
        public override bool Equals(object obj) => obj is Plane p && Equals(p);
        public override int GetHashCode() => _origin.GetHashCode() ^ _z.GetHashCode();
        public override string ToString() => $"O({_origin}) Z({_z})";
    }

    /// <summary>A 4x4 matrix acting on points (w=1) and vectors (w=0).</summary>
    public partial struct Transform : IEquatable<Transform>
    {
        public double M00, M01, M02, M03, M10, M11, M12, M13, M20, M21, M22, M23, M30, M31, M32, M33;

        public Transform(double diagonal) : this()
        {
            M00 = M11 = M22 = M33 = diagonal;
        }
        public static Transform Identity => new Transform(1);

        public double this[int row, int column]
        {
            get
            {
                switch (row * 4 + column)
                {
                    case 0: return M00; case 1: return M01; case 2: return M02; case 3: return M03;
                    case 4: return M10; case 5: return M11; case 6: return M12; case 7: return M13;
                    case 8: return M20; case 9: return M21; case 10: return M22; case 11: return M23;
                    case 12: return M30; case 13: return M31; case 14: return M32; default: return M33;
                }
            }
            set
            {
                switch (row * 4 + column)
                {
                    case 0: M00 = value; break; case 1: M01 = value; break; case 2: M02 = value; break; case 3: M03 = value; break;
                    case 4: M10 = value; break; case 5: M11 = value; break; case 6: M12 = value; break; case 7: M13 = value; break;
                    case 8: M20 = value; break; case 9: M21 = value; break; case 10: M22 = value; break; case 11: M23 = value; break;
                    case 12: M30 = value; break; case 13: M31 = value; break; case 14: M32 = value; break; default: M33 = value; break;
                }
            }
        }

        /// <summary>
        /// Only the sum of the four diagonal entries is tested for NaN here, whereas RhinoCommon's
        /// Transform.IsValid checks that every one of the sixteen entries is a valid number.
        /// </summary>
        public bool IsValid => !double.IsNaN(M00 + M11 + M22 + M33);

        public static Transform Translation(Vector3d motion) => Translation(motion.X, motion.Y, motion.Z);
        public static Transform Translation(double dx, double dy, double dz)
        {
            var t = Identity;
            t.M03 = dx; t.M13 = dy; t.M23 = dz;
            return t;
        }
        public static Transform Scale(Point3d anchor, double factor) => Scale(new Plane(anchor, Vector3d.ZAxis), factor, factor, factor);
        public static Transform Scale(Plane plane, double x, double y, double z) =>
            PlaneToPlane(Plane.WorldXY, plane) * Diagonal(x, y, z) * PlaneToPlane(plane, Plane.WorldXY);
        private static Transform Diagonal(double x, double y, double z)
        {
            var t = Identity;
            t.M00 = x; t.M11 = y; t.M22 = z;
            return t;
        }
        /// <summary>Rotation by angle (radians, right hand) about an axis through center.</summary>
        public static Transform Rotation(double angle, Vector3d axis, Point3d center)
        {
            axis.Unitize();
            double c = Math.Cos(angle), s = Math.Sin(angle), k = 1 - c, x = axis.X, y = axis.Y, z = axis.Z;
            var r = Identity;
            r.M00 = c + x * x * k; r.M01 = x * y * k - z * s; r.M02 = x * z * k + y * s;
            r.M10 = y * x * k + z * s; r.M11 = c + y * y * k; r.M12 = y * z * k - x * s;
            r.M20 = z * x * k - y * s; r.M21 = z * y * k + x * s; r.M22 = c + z * z * k;
            return Translation(new Vector3d(center)) * r * Translation(-new Vector3d(center));
        }
        /// <summary>Maps plane a onto plane b (origin to origin, axes to axes).</summary>
        public static Transform PlaneToPlane(Plane a, Plane b)
        {
            var toA = Identity;
            toA.M00 = a.XAxis.X; toA.M01 = a.XAxis.Y; toA.M02 = a.XAxis.Z;
            toA.M10 = a.YAxis.X; toA.M11 = a.YAxis.Y; toA.M12 = a.YAxis.Z;
            toA.M20 = a.ZAxis.X; toA.M21 = a.ZAxis.Y; toA.M22 = a.ZAxis.Z;
            var fromB = Identity;
            fromB.M00 = b.XAxis.X; fromB.M01 = b.YAxis.X; fromB.M02 = b.ZAxis.X;
            fromB.M10 = b.XAxis.Y; fromB.M11 = b.YAxis.Y; fromB.M12 = b.ZAxis.Y;
            fromB.M20 = b.XAxis.Z; fromB.M21 = b.YAxis.Z; fromB.M22 = b.ZAxis.Z;
            return Translation(new Vector3d(b.Origin)) * fromB * toA * Translation(-new Vector3d(a.Origin));
        }
        public static Transform Mirror(Plane mirrorPlane)
        {
            var n = mirrorPlane.Normal;
            var t = Identity;
            for (var i = 0; i < 3; i++)
                for (var j = 0; j < 3; j++)
                    t[i, j] = (i == j ? 1 : 0) - 2 * N(n, i) * N(n, j);
            var d = 2 * (new Vector3d(mirrorPlane.Origin) * n);
            t.M03 = d * n.X; t.M13 = d * n.Y; t.M23 = d * n.Z;
            return t;
        }
        private static double N(Vector3d v, int i) => i == 0 ? v.X : i == 1 ? v.Y : v.Z;

        public static Transform Multiply(Transform a, Transform b) => a * b;
        public static Transform operator *(Transform a, Transform b)
        {
            var r = new Transform();
            for (var i = 0; i < 4; i++)
                for (var j = 0; j < 4; j++)
                {
                    double sum = 0;
                    for (var k = 0; k < 4; k++) sum += a[i, k] * b[k, j];
                    r[i, j] = sum;
                }
            return r;
        }
        public static Point3d operator *(Transform t, Point3d p)
        {
            var w = t.M30 * p.X + t.M31 * p.Y + t.M32 * p.Z + t.M33;
            if (w == 0) w = 1;
            return new Point3d((t.M00 * p.X + t.M01 * p.Y + t.M02 * p.Z + t.M03) / w,
                (t.M10 * p.X + t.M11 * p.Y + t.M12 * p.Z + t.M13) / w,
                (t.M20 * p.X + t.M21 * p.Y + t.M22 * p.Z + t.M23) / w);
        }
        public static Vector3d operator *(Transform t, Vector3d v) =>
            new Vector3d(t.M00 * v.X + t.M01 * v.Y + t.M02 * v.Z, t.M10 * v.X + t.M11 * v.Y + t.M12 * v.Z, t.M20 * v.X + t.M21 * v.Y + t.M22 * v.Z);

        public static bool operator ==(Transform a, Transform b) => a.Equals(b);
        public static bool operator !=(Transform a, Transform b) => !a.Equals(b);
        public bool Equals(Transform o)
        {
            for (var i = 0; i < 16; i++) if (this[i / 4, i % 4] != o[i / 4, i % 4]) return false;
            return true;
        }
        public override bool Equals(object obj) => obj is Transform t && Equals(t);
        public override int GetHashCode() => M00.GetHashCode() ^ M11.GetHashCode() ^ M03.GetHashCode();
        public override string ToString()
        {
            var rows = new string[4];
            for (var i = 0; i < 4; i++)
                rows[i] = string.Join(",", new[] { this[i, 0], this[i, 1], this[i, 2], this[i, 3] }.Select(RhinoMath.Format));
            return "R0=(" + rows[0] + "), R1=(" + rows[1] + "), R2=(" + rows[2] + "), R3=(" + rows[3] + ")";
        }
    }
}
