/*
 * Blends lists of geometric and numeric values by flattening each value into a fixed-order array
 * of doubles, blending the k-th entries of all arrays with a subclass's scalar rule, and
 * rebuilding one value from the results. The generic Blend does the flattening, length check and
 * rebuild, while each Call overload supplies how its type splits and joins, some using the first
 * item as a template. WAverage weights the entries by a shared list, and Hetropolate interpolates
 * them at a fixed fractional index through Interpolator. Values that flatten to different lengths,
 * such as meshes with different vertex counts, give null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel.Types;
using Rhino.Collections;
using Rhino.Geometry;

namespace Heteroptera
{
    /// <summary>
    /// Blends a list of values of one type into one value, scalar component by scalar component
    /// (channels, coordinates, axes, radii, interval ends, matrix entries, control points, vertices).
    /// A null result means the values can not be blended together.
    /// </summary>
    public abstract class ComponentwiseBlend
    {
        /// <summary>
        /// Blends one scalar component over all the values
        /// </summary>
        protected abstract double Blend(IList<double> values);

        /// <summary>
        /// Empty input gives null. With WAverage weights {1,3}, points (0,0,0) and (4,0,0) split to
        /// [0,0,0] and [4,0,0], and entry 0 becomes (0·1+4·3)/4 = 3, giving (3,0,0).
        /// </summary>
        protected object Blend<T>(IEnumerable<T> items, Func<T, IEnumerable<double>> split, Func<T, double[], T> join)
        {
            var list = items.ToList();
            if (list.Count == 0) return null;
            var parts = list.Select(i => split(i).ToArray()).ToList();
            if (parts.Any(p => p.Length != parts[0].Length)) return null;
            var blended = Enumerable.Range(0, parts[0].Length).Select(k => Blend(parts.Select(p => p[k]).ToList())).ToArray();
            // The first item is passed as a template so curves, meshes and surfaces keep its
            // degree, knots or faces.
            return join(list[0], blended);
        }

        static IEnumerable<double> Split(Point3d p) => new[] { p.X, p.Y, p.Z };
        static IEnumerable<double> Split(Vector3d v) => new[] { v.X, v.Y, v.Z };
        static IEnumerable<double> Split(Interval i) => new[] { i.T0, i.T1 };
        /// <summary>
        /// Nine numbers: origin, then X axis, then Y axis. Plane(v, at) reads them back in that
        /// order.
        /// </summary>
        static IEnumerable<double> Split(Plane p) => Split(p.Origin).Concat(Split(p.XAxis)).Concat(Split(p.YAxis));
        static Point3d Point(double[] v, int at) => new Point3d(v[at], v[at + 1], v[at + 2]);
        static Vector3d Vector(double[] v, int at) => new Vector3d(v[at], v[at + 1], v[at + 2]);
        static Interval Domain(double[] v, int at) => new Interval(v[at], v[at + 1]);
        static Plane Plane(double[] v, int at) => new Plane(Point(v, at), Vector(v, at + 3), Vector(v, at + 6));
        /// <summary>
        /// Rounds, then clamps to 0..255: 255.6 becomes 255 and -3 becomes 0.
        /// </summary>
        static int Channel(double c) => Math.Max(0, Math.Min(255, (int)Math.Round(c)));

        /// <summary>
        /// An empty list gives null from Blend, which becomes NaN here.
        /// </summary>
        public double Call(IEnumerable<double> items) => (double?)Blend(items, i => new[] { i }, (f, v) => v[0]) ?? double.NaN;
        public object Call(IEnumerable<Color> items) => Blend(items, c => new double[] { c.A, c.R, c.G, c.B },
            (f, v) => Color.FromArgb(Channel(v[0]), Channel(v[1]), Channel(v[2]), Channel(v[3])));
        public object Call(IEnumerable<Point3d> items) => Blend(items, Split, (f, v) => Point(v, 0));
        public object Call(IEnumerable<Vector3d> items) => Blend(items, Split, (f, v) => Vector(v, 0));
        public object Call(IEnumerable<Complex> items) => Blend(items, c => new[] { c.Real, c.Imaginary }, (f, v) => new Complex(v[0], v[1]));
        public object Call(IEnumerable<Interval> items) => Blend(items, Split, (f, v) => Domain(v, 0));
        public object Call(IEnumerable<UVInterval> items) => Blend(items, i => Split(i.U).Concat(Split(i.V)),
            (f, v) => new UVInterval(Domain(v, 0), Domain(v, 2)));
        public object Call(IEnumerable<Line> items) => Blend(items, l => Split(l.From).Concat(Split(l.To)), (f, v) => new Line(Point(v, 0), Point(v, 3)));
        /// <summary>
        /// Indices: plane 0–8, X domain 9–10, Y domain 11–12.
        /// </summary>
        public object Call(IEnumerable<Rectangle3d> items) => Blend(items, r => Split(r.Plane).Concat(Split(r.X)).Concat(Split(r.Y)),
            (f, v) => new Rectangle3d(Plane(v, 0), Domain(v, 9), Domain(v, 11)));
        /// <summary>
        /// Plane 0–8, radius 9, angle domain 10–11.
        /// </summary>
        public object Call(IEnumerable<Arc> items) => Blend(items, a => Split(a.Plane).Concat(new[] { a.Radius }).Concat(Split(a.AngleDomain)),
            (f, v) => new Arc(new Circle(Plane(v, 0), v[9]), Domain(v, 10)));
        public object Call(IEnumerable<Circle> items) => Blend(items, c => Split(c.Plane).Concat(new[] { c.Radius }),
            (f, v) => new Circle(Plane(v, 0), v[9]));
        public object Call(IEnumerable<Plane> items) => Blend(items, Split, (f, v) => Plane(v, 0));
        public object Call(IEnumerable<Box> items) => Blend(items, b => Split(b.Plane).Concat(Split(b.X)).Concat(Split(b.Y)).Concat(Split(b.Z)),
            (f, v) => new Box(Plane(v, 0), Domain(v, 9), Domain(v, 11), Domain(v, 13)));
        public object Call(IEnumerable<Point3dList> items) => Blend(items, l => l.SelectMany(Split),
            (f, v) => new Point3dList(Enumerable.Range(0, v.Length / 3).Select(i => Point(v, 3 * i))));
        /// <summary>
        /// Row-major: k = 6 is row 1, column 2.
        /// </summary>
        public object Call(IEnumerable<Transform> items) => Blend(items, t => Enumerable.Range(0, 16).Select(k => t[k / 4, k % 4]),
            (f, v) =>
            {
                var t = new Transform();
                for (var k = 0; k < 16; k++) t[k / 4, k % 4] = v[k];
                return t;
            });
        /// <summary>
        /// Four numbers per control point, the location and then the weight.
        /// </summary>
        public object Call(IEnumerable<NurbsCurve> items) => Blend(items, c => c.Points.SelectMany(p => Split(p.Location).Concat(new[] { p.Weight })),
            (f, v) =>
            {
                var c = (NurbsCurve)f.Duplicate();
                for (var i = 0; i < c.Points.Count; i++) c.Points.SetPoint(i, Point(v, 4 * i), v[4 * i + 3]);
                return c;
            });
        /// <summary>
        /// Only vertex positions are blended.
        /// </summary>
        public object Call(IEnumerable<Mesh> items) => Blend(items, m => m.Vertices.ToPoint3dArray().SelectMany(Split),
            (f, v) =>
            {
                var m = (Mesh)f.Duplicate();
                for (var i = 0; i < m.Vertices.Count; i++) m.Vertices.SetVertex(i, Point(v, 3 * i));
                return m;
            });
        /// <summary>
        /// Point k is (k / CountV, k % CountV): with CountV 3, k = 4 is (1, 1).
        /// </summary>
        public object Call(IEnumerable<NurbsSurface> items) => Blend(items,
            s => Enumerable.Range(0, s.Points.CountU * s.Points.CountV).Select(k => s.Points.GetControlPoint(k / s.Points.CountV, k % s.Points.CountV))
                .SelectMany(p => Split(p.Location).Concat(new[] { p.Weight })),
            (f, v) =>
            {
                var s = (NurbsSurface)f.Duplicate();
                for (var k = 0; k < s.Points.CountU * s.Points.CountV; k++)
                    s.Points.SetControlPoint(k / s.Points.CountV, k % s.Points.CountV, new ControlPoint(Point(v, 4 * k), v[4 * k + 3]));
                return s;
            });
    }

    /// <summary>
    /// The weighted arithmetic mean Σwx/Σw, for values of one type
    /// </summary>
    public class WAverage : ComponentwiseBlend
    {
        readonly List<double> _weights;

        public WAverage(List<double> weights)
        {
            _weights = weights;
        }

        protected override double Blend(IList<double> values)
        {
            // Weights pair with values by position, and the denominator sums only the first
            // values.Count weights. A shorter weight list throws ArgumentOutOfRangeException, and
            // weights summing to zero give NaN or infinity.
            return values.Select((v, i) => v * _weights[i]).Sum() / _weights.Take(values.Count).Sum();
        }
    }

    /// <summary>
    /// Interpolates values of one type at a fractional index t (0 .. count-1)
    /// </summary>
    public class Hetropolate : ComponentwiseBlend
    {
        public enum Method { Nearest, Linear, Cubic, Cosine, Catmull }

        readonly Method _method;
        readonly double _t;

        public Hetropolate(Method method, double t)
        {
            _method = method;
            _t = t;
        }

        protected override double Blend(IList<double> values)
        {
            // A new Interpolator for each scalar entry, built over that entry's values across all
            // items.
            var interpolator = new Interpolator(values);
            switch (_method)
            {
                case Method.Nearest: return interpolator.InterpolateNearestNeighbour(_t);
                case Method.Linear: return interpolator.InterpolateLinear(_t);
                case Method.Cosine: return interpolator.InterpolateCosine(_t);
                case Method.Catmull: return interpolator.InterpolateCatmullRom(_t);
                // Also covers Cubic.
                default: return interpolator.InterpolateCubic(_t);
            }
        }

        /// <summary>
        /// Vectors interpolate in length and (unwrapped) angles
        /// </summary>
        internal object Call(RadioVectorList items)
        {
            var blended = Blend(items, i => new[] { i.Radius, i.Phi, i.Theta }, (f, v) => new RadioVector(v[0], v[1], v[2]));
            // Empty input gives null here.
            return (blended as RadioVector)?.ToVector3d();
        }
    }
}
