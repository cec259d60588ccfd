/*
 * Tests for the field, meta-vector and field-driven geometry components, run through Script
 * command lines. Each test places components, wires and sets their inputs, and runs "solve",
 * "menu", "preview" or "copy" commands. It then reads output values, formatted output strings,
 * runtime messages or printed preview lines. Most field tests sample a field by wiring it into a
 * Display Tensor component at chosen points, through the Tensors helper. The expected magnitudes
 * repeat across components: 0.599 is the pull at distance 3 from a trap's element, and 0.630 is
 * the push at distance 5 from a curve or radio element.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Xunit;

namespace Heteroptera.Tests
{
    public class FieldTests
    {
        /// <summary>
        /// Compares each coordinate to the given number of decimal places, because the fields'
        /// outputs are floating-point values checked against constants rounded to three places.
        /// </summary>
        private static void Near(Vector3d expected, Vector3d actual, int digits = 3)
        {
            Assert.Equal(expected.X, actual.X, digits);
            Assert.Equal(expected.Y, actual.Y, digits);
            Assert.Equal(expected.Z, actual.Z, digits);
        }

        /// <summary>
        /// Lifts points into vectors so that positions are checked with the same per-coordinate
        /// rounding.
        /// </summary>
        private static void Near(Point3d expected, Point3d actual) => Near(new Vector3d(expected), new Vector3d(actual));

        /// <summary>Places the field component as f, feeds it, and samples its field at the points through Display Tensor.</summary>
        private static Vector3d[] Tensors(string component, string points, params string[] inputs)
        {
            // The script names the field component f and prefixes each input assignment with "f.",
            // so callers pass inputs as "V = {1,2,3}". It then feeds f's F output and the sample
            // points into a display component named d and solves.
            var lines = new[] { "f = " + component }.Concat(inputs.Select(i => "f." + i))
                .Concat(new[] { "d = DisplayVector_in_field", "d.F = f.F", "d.P = " + points, "solve" }).ToArray();
            // Output 0 of the display component holds the sampled tensors in the same order as the
            // points.
            return new Script(lines).Values<Vector3d>("d", 0);
        }

        /// <summary>
        /// A constant vector field must return its own vector at any point, here at the origin and
        /// at an arbitrary far point.
        /// </summary>
        [Fact]
        public void MonotoneFieldIsItsVectorEverywhere()
        {
            var t = Tensors("Geometry_Field_Vector", "{0,0,0}; {5,-5,9}", "V = {1,2,3}");
            Assert.Equal(new[] { new Vector3d(1, 2, 3), new Vector3d(1, 2, 3) }, t);
        }

        /// <summary>
        /// Output 1 is the tensor's length, 2 for {0,0,2}. The preview must draw an arrow from the
        /// sample point {1,0,0} to that point plus the tensor, {1,0,2}.
        /// </summary>
        [Fact]
        public void DisplayTensorGivesTheTensorItsLengthAndColourAndDrawsArrows()
        {
            var s = new Script("m = Geometry_Field_Vector", "m.V = {0,0,2}", "d = DisplayVector_in_field", "d.F = m.F",
                "d.P = {1,0,0}", "solve", "preview d");
            Assert.Equal(new[] { new Vector3d(0, 0, 2) }, s.Values<Vector3d>("d", 0));
            Assert.Equal(new[] { 2.0 }, s.Values<double>("d", 1));
            Assert.Equal(new[] { "{0} 255,127,127,255" }, s.Out("d", "C"));
            Assert.Contains("arrow 127,127,255 {1,0,0} {1,0,2}", s.Printed.ToString());
        }

        /// <summary>
        /// With the point at the origin and D = 2, samples at distances 1 and 0.2 pull back toward
        /// the origin with magnitudes 0.158 and 0.929. The sample exactly at the point gives zero.
        /// With a box of half-size 0.5 as B, the sample at x = 1 lies outside and becomes zero,
        /// while x = 0.2 keeps its unbounded value.
        /// </summary>
        [Fact]
        public void GaussianPointFieldPullsTowardItsPointAndIsZeroOutsideItsBounds()
        {
            var t = Tensors("Geometry_Field_GaussianFX", "{1,0,0}; {0.2,0,0}; {0,0,0}", "P = {0,0,0}", "D = 2");
            Near(new Vector3d(-0.158, 0, 0), t[0]);
            Near(new Vector3d(-0.929, 0, 0), t[1]);
            Near(Vector3d.Zero, t[2]);
            var bounded = Tensors("Geometry_Field_GaussianFX", "{1,0,0}; {0.2,0,0}", "P = {0,0,0}", "B = box {-0.5,-0.5,-0.5} {0.5,0.5,0.5}");
            Assert.Equal(Vector3d.Zero, bounded[0]);
            Near(new Vector3d(-0.929, 0, 0), bounded[1]);
        }

        /// <summary>
        /// A point trap at the origin pulls samples toward it: 0.599 at distance 3 and tanh(e/2) at
        /// distance 0.25. A sample at distance 12 gets nothing. The preview circle of radius 10
        /// shows the range that the distance 12 falls outside.
        /// </summary>
        [Fact]
        public void TrapFieldPullsTowardAPointEasedWithinItsRange()
        {
            var s = new Script("f = Geometry_Field_Trap", "f.E = {0,0,0}", "d = DisplayVector_in_field", "d.F = f.F",
                "d.P = {3,0,0}; {0.25,0,0}; {12,0,0}", "solve", "preview f");
            var t = s.Values<Vector3d>("d", 0);
            Near(new Vector3d(-0.599, 0, 0), t[0]);
            Near(new Vector3d(-Math.Tanh(Math.E / 2), 0, 0), t[1]);
            Assert.Equal(Vector3d.Zero, t[2]);
            Assert.Contains("circle 150,0,0 {0,0,0} r=10", s.Printed.ToString());
        }

        /// <summary>
        /// Every element kind here yields the same magnitude for the same distance. The plane, the
        /// circle of radius 10 seen from {0,7,0}, the top of the surface and the top of the mesh
        /// box are each 3 away, giving 0.599. Points beside the rectangle's edge and beside the
        /// box's side are 2 away, giving 0.832.
        /// </summary>
        [Fact]
        public void TrapFieldTrapsByAPlaneACurveASurfaceAndAMesh()
        {
            Near(new Vector3d(0, 0, -0.599), Tensors("Geometry_Field_Trap", "{0,0,3}", "E = plane {0,0,0}")[0]);
            Near(new Vector3d(0, 0.599, 0), Tensors("Geometry_Field_Trap", "{0,7,0}", "E = circle {0,0,0} 10")[0]);
            var s = new Script("s = Param_Surface", "s.0 = rect {0,0,0} 10 10", "m = Param_Mesh", "m.0 = box {0,0,0} {2,2,2}",
                "ts = Geometry_Field_Trap", "ts.E = s.0", "tm = Geometry_Field_Trap", "tm.E = m.0",
                "ds = DisplayVector_in_field", "ds.F = ts.F", "ds.P = {5,5,3}; {12,5,0}",
                "dm = DisplayVector_in_field", "dm.F = tm.F", "dm.P = {1,1,5}; {4,1,1}", "solve");
            // The surface trap and the mesh trap are checked together, since their sample points
            // were placed at matching distances and directions from their elements.
            foreach (var d in new[] { "ds", "dm" })
            {
                Near(new Vector3d(0, 0, -0.599), s.Values<Vector3d>(d, 0)[0]);
                Near(new Vector3d(-0.832, 0, 0), s.Values<Vector3d>(d, 0)[1]);
            }
        }

        /// <summary>
        /// A box as trap element produces no field and exactly one error message. A charge of zero
        /// still produces one field, but it holds no elements.
        /// </summary>
        [Fact]
        public void TrapFieldRefusesABoxAndIsEmptyWithoutCharge()
        {
            var s = new Script("t = Geometry_Field_Trap", "t.E = box {0,0,0} {1,1,1}", "c = Geometry_Field_Trap", "c.E = {0,0,0}",
                "c.C = 0", "solve");
            Assert.Empty(s.Values<GH_Field>("t", 0));
            Assert.Single(s.Messages("t", GH_RuntimeMessageLevel.Error));
            Assert.Empty(s.Values<GH_Field>("c", 0).Single().Elements);
        }

        /// <summary>
        /// A circle of radius 10 has curvature 0.1, so a sample 0.5 outside it gets 0.1 times the
        /// Gaussian factor of 0.5, checked to six places. A straight line has zero curvature and
        /// gives a zero vector.
        /// </summary>
        [Fact]
        public void CurvatureFieldPushesAwayFromTheCentreByTheCurvature()
        {
            var s = new Script("c = Param_Curve", "c.0 = circle {0,0,0} 10", "l = Param_Curve", "l.0 = line {0,0,0} {10,0,0}",
                "f = Geometry_Field_Curvature", "f.C = c.0", "g = Geometry_Field_Curvature", "g.C = l.0",
                "d = DisplayVector_in_field", "d.F = f.F", "d.P = {10.5,0,0}", "e = DisplayVector_in_field", "e.F = g.F", "e.P = {5,0.5,0}", "solve");
            // The expected value is built from VectorX.GaussianUnit so the test does not hard-code
            // the falloff constant.
            Near(new Vector3d(0.1 * VectorX.GaussianUnit(0.5), 0, 0), s.Values<Vector3d>("d", 0)[0], 6);
            Assert.Equal(Vector3d.Zero, s.Values<Vector3d>("e", 0)[0]);
        }

        /// <summary>
        /// On a circle about the origin, the sample at {11,0,0} gets +Y and the one at {0,-11,0}
        /// gets +X. Both are the circle's tangent direction at the nearest point, with equal
        /// magnitude 0.398 at equal distance 1.
        /// </summary>
        [Fact]
        public void CurveAlongFieldFollowsTheTangent()
        {
            var s = new Script("c = Param_Curve", "c.0 = circle {0,0,0} 10", "f = Geometry_Field_Along", "f.0 = c.0",
                "d = DisplayVector_in_field", "d.F = f.F", "d.P = {11,0,0}; {0,-11,0}", "solve");
            var t = s.Values<Vector3d>("d", 0);
            Near(new Vector3d(0, 0.398, 0), t[0]);
            Near(new Vector3d(0.398, 0, 0), t[1]);
        }

        /// <summary>
        /// Input 2 set to -1 on a straight line still gives a zero vector.
        /// </summary>
        [Fact]
        public void CurveAlongFieldWithANegativeCurvatureIsZeroOnAStraightCurve()
        {
            var t = Tensors("Geometry_Field_Along", "{5,1,0}", "0 = line {0,0,0} {10,0,0}", "2 = -1");
            Assert.Equal(Vector3d.Zero, t[0]);
        }

        /// <summary>
        /// A number wired where a curve is expected must be skipped quietly: no error message and
        /// no field out, for each of the three curve-based components.
        /// </summary>
        [Theory]
        [InlineData("Geometry_Field_Curvature")]
        [InlineData("Geometry_Field_Along")]
        [InlineData("Geometry_Field_Curve")]
        public void CurveFieldsGiveNothingForAnItemThatIsNoCurve(string component)
        {
            var s = new Script("n = Param_Number", "n.0 = 1", "f = " + component, "f.0 = n.0", "solve");
            Assert.Empty(s.Messages("f", GH_RuntimeMessageLevel.Error));
            Assert.Empty(s.Values<GH_Field>("f", 0));
        }

        /// <summary>
        /// Five units beside a line along X, the plain curve field pushes in +Y with 0.630. With A
        /// = π/2, the same push is turned a quarter turn about the tangent (the X axis) into +Z.
        /// </summary>
        [Fact]
        public void CurveFieldPushesAwayFromTheCurveAndTurnsAboutTheTangent()
        {
            var s = new Script("l = Param_Curve", "l.0 = line {0,0,0} {10,0,0}", "f = Geometry_Field_Curve", "f.C = l.0",
                "g = Geometry_Field_Curve", "g.C = l.0", "g.A = 1.5707963267949",
                "d = DisplayVector_in_field", "d.F = f.F", "d.P = {5,5,0}", "e = DisplayVector_in_field", "e.F = g.F", "e.P = {5,5,0}", "solve");
            Near(new Vector3d(0, 0.630, 0), s.Values<Vector3d>("d", 0)[0]);
            Near(new Vector3d(0, 0, 0.630), s.Values<Vector3d>("e", 0)[0]);
        }

        /// <summary>
        /// The drag field is its vector V in full at its point and fades to 0.158 of it ten units
        /// away.
        /// </summary>
        [Fact]
        public void DragFieldIsItsVectorFadingWithTheDistance()
        {
            var t = Tensors("Geometry_Field_Drag", "{10,0,0}; {0,0,0}", "P = {0,0,0}", "V = {1,0,0}");
            Near(new Vector3d(0.158, 0, 0), t[0]);
            Near(new Vector3d(1, 0, 0), t[1]);
        }

        /// <summary>
        /// Two samples 0.01 apart must differ by less than 0.01, which checks smoothness. The
        /// values must also match a SimplexNoiseVector built from the same seed to nine places. The
        /// second component fades by the Gaussian factor of 0.5 at distance 2.5 with D = 5. A scale
        /// of 0.005 yields no field at all.
        /// </summary>
        [Fact]
        public void NoiseFieldIsSmoothFadesFromItsPointAndSkipsATinyScale()
        {
            var s = new Script("n = Geometry_Field_Noise", "n.S = 10", "a = Geometry_Field_Noise", "a.S = 10", "a.P = {1,2,3}", "a.D = 5",
                "d = DisplayVector_in_field", "d.F = n.F", "d.P = {1,2,3}; {1.01,2,3}",
                "e = DisplayVector_in_field", "e.F = a.F", "e.P = {1,2,3}; {3.5,2,3}", "solve");
            var t = s.Values<Vector3d>("d", 0);
            Assert.InRange(t[0].Length, 0.01, 1.8);
            Assert.True((t[0] - t[1]).Length < 0.01);
            // the seed comes from the canvas pivot: the host places the n-th component at (100, 100 + 100 n)
            var noise = new SimplexNoiseVector(((int)(100 * 43)) ^ ((int)(100 * 651)), 10);
            Near(noise.Evaluate(new Point3d(1, 2, 3)), t[0], 9);
            var faded = s.Values<Vector3d>("e", 0);
            var second = new SimplexNoiseVector(((int)(100 * 43)) ^ ((int)(200 * 651)), 10);
            Near(second.Evaluate(new Point3d(1, 2, 3)), faded[0], 9);
            Near(second.Evaluate(new Point3d(3.5, 2, 3)) * VectorX.GaussianUnit(0.5), faded[1], 9);
            s.Then("n.S = 0.005", "solve");
            Assert.Empty(s.Values<GH_Field>("n", 0));
        }

        /// <summary>
        /// Construct normalises its inputs and drops repeats, so {2,0,0} and {4,0,0} become one
        /// element and three inputs give two. With B set, each of the two elements gains its
        /// reverse, giving four.
        /// </summary>
        [Fact]
        public void MetaVectorsAreUnitAndDistinctAndTheAxisAddsTheirReverse()
        {
            var s = new Script("m = Geometry_MetaVector_Construct", "m.V = {2,0,0}; {0,3,0}; {4,0,0}", "a = Geometry_MetaVector_Construct",
                "a.V = {2,0,0}; {0,3,0}", "a.B = true", "solve");
            Assert.Equal(new[] { new Vector3d(1, 0, 0), new Vector3d(0, 1, 0) }, s.Values<MetaVector>("m", 0).Single().Elements);
            Assert.Equal(4, s.Values<MetaVector>("a", 0).Single().Elements.Length);
        }

        /// <summary>
        /// Wiring a meta-vector into a vector parameter gives the unit-length average of its
        /// elements: (1,0,0) and (0,1,0) give 0.707 in X and Y.
        /// </summary>
        [Fact]
        public void AMetaVectorIsCastToItsAverageVector()
        {
            var s = new Script("m = Geometry_MetaVector_Construct", "m.V = {2,0,0}; {0,3,0}", "v = Param_Vector", "v.0 = m.M", "solve");
            Assert.Equal(new[] { "{0} {0.707,0.707,0}" }, s.Out("v", "0"));
        }

        /// <summary>
        /// {3,1,0} is closest to element 0 (1,0,0) and {-1,4,0} to element 1 (0,1,0). Output 2 for
        /// the first is that element scaled to the input's length √10. Output 4 for the first is
        /// the projection (3,0,0), and output 3 for the second is (0,4,0).
        /// </summary>
        [Fact]
        public void SimilarVectorPicksTheClosestElement()
        {
            var s = new Script("m = Geometry_MetaVector_Construct", "m.V = {2,0,0}; {0,3,0}", "v = Geometry_Meta_Vector_Datum",
                "v.M = m.M", "v.V = {3,1,0}; {-1,4,0}", "solve");
            Assert.Equal(new[] { 0, 1 }, s.Values<int>("v", 0));
            Assert.Equal(new[] { new Vector3d(1, 0, 0), new Vector3d(0, 1, 0) }, s.Values<Vector3d>("v", 1));
            Near(new Vector3d(Math.Sqrt(10), 0, 0), s.Values<Vector3d>("v", 2)[0]);
            Near(new Vector3d(0, 4, 0), s.Values<Vector3d>("v", 3)[1]);
            Near(new Vector3d(3, 0, 0), s.Values<Vector3d>("v", 4)[0]);
        }

        /// <summary>
        /// A single element (1,0,0) from the origin sends 0.630 straight ahead at distance 5 and
        /// 0.140 on each axis off to the side at {5,5,0}. It sends nothing behind the point and
        /// exactly (1,0,0) at the point itself.
        /// </summary>
        [Fact]
        public void RadioFieldSendsAlongEachMetaVectorElement()
        {
            var s = new Script("m = Geometry_MetaVector_Construct", "m.V = {1,0,0}", "f = Geometry_Field_Radio", "f.P = {0,0,0}", "f.V = m.M",
                "d = DisplayVector_in_field", "d.F = f.F", "d.P = {5,0,0}; {5,5,0}; {-5,0,0}; {0,0,0}", "solve");
            var t = s.Values<Vector3d>("d", 0);
            Near(new Vector3d(0.630, 0, 0), t[0]);
            Near(new Vector3d(0.140, 0.140, 0), t[1]);
            Assert.Equal(Vector3d.Zero, t[2]);
            Assert.Equal(new Vector3d(1, 0, 0), t[3]);
        }

        /// <summary>
        /// The vector field is left at its default and lifts every kind of geometry to z = 20. The
        /// outputs come back as point, line, mesh, curve, brep, so index 2 is the mesh even though
        /// the curve was wired before it. Switching the Zombie menu item must leave the point
        /// result unchanged.
        /// </summary>
        [Fact]
        public void TransformByFieldMovesPointsLinesCurvesSurfacesAndMeshes()
        {
            var s = new Script("m = Geometry_Field_Vector", "p = Param_Point", "p.0 = {0,0,0}", "l = Param_Line", "l.0 = line {0,0,0} {1,0,0}",
                "c = Param_Curve", "c.0 = circle {0,0,0} 10", "s = Param_Surface", "s.0 = rect {0,0,0} 10 10", "me = Param_Mesh", "me.0 = box {0,0,0} {2,2,2}",
                "x = Geometry_F_TraformInField", "x.F = m.F", "x.G = p.0", "x.G = l.0", "x.G = c.0", "x.G = s.0", "x.G = me.0", "solve");
            var g = s.Values<object>("x", 0);
            Near(new Point3d(0, 0, 20), (Point3d)g[0]);
            Assert.Equal(new Line(new Point3d(0, 0, 20), new Point3d(1, 0, 20)), (Line)g[1]);
            Assert.All(((Mesh)g[2]).Vertices, v => Assert.InRange(v.Z, 20, 22));
            Near(new Point3d(0, 10, 20), ((Curve)g[3]).PointAt(Math.PI / 2));
            Near(new Point3d(5, 5, 20), ((Brep)g[4]).Surfaces[0].PointAt(0.5, 0.5));
            s.Then("menu x Zombie");
            Near(new Point3d(0, 0, 20), (Point3d)s.Values<object>("x", 0)[0]);
        }

        /// <summary>
        /// In Surgery mode the output is the very mesh instance held by the upstream parameter,
        /// which is fetched from the host. With I = 3 its lowest vertex is lifted from 0 to 3.
        /// </summary>
        [Fact]
        public void TransformByFieldSurgeryMovesTheUpstreamMesh()
        {
            var s = new Script("m = Geometry_Field_Vector", "me = Param_Mesh", "me.0 = box {0,0,0} {2,2,2}", "x = Geometry_F_TraformInField",
                "x.F = m.F", "x.G = me.0", "x.I = 3", "menu x Surgery");
            var upstream = (Mesh)((IGH_Param)s.Host["me"]).VolatileData.AllData(true).Single().ScriptVariable();
            Assert.Same(upstream, s.Values<Mesh>("x", 0).Single());
            Assert.Equal(3, upstream.Vertices.Min(v => v.Z));
        }

        /// <summary>
        /// Surgery must also handle a polyline and a planar rectangle without an error. Both are
        /// lifted by 3, so the polyline's end {1,1,0} goes to {1,1,3} and the rectangle's middle
        /// goes to {5,5,3}.
        /// </summary>
        [Fact]
        public void TransformByFieldSurgeryMovesAPolylineAndAPlaneSurface()
        {
            var s = new Script("m = Geometry_Field_Vector", "x = Geometry_F_TraformInField", "x.F = m.F",
                "c = Param_Curve", "c.0 = polyline {0,0,0} {1,0,0} {1,1,0}",
                "r = Param_Surface", "r.0 = rect {0,0,0} 10 10", "x.G = c.0", "x.G = r.0", "x.I = 3", "menu x Surgery");
            Assert.Empty(s.Messages("x", GH_RuntimeMessageLevel.Error));
            var g = s.Values<object>("x", 0);
            Near(new Point3d(1, 1, 3), ((Curve)g[0]).PointAtEnd);
            Near(new Point3d(5, 5, 3), ((Brep)g[1]).Surfaces[0].PointAt(0.5, 0.5));
        }

        /// <summary>
        /// Starting at the origin in a field of (1,0,0), the default mode returns a degree-3 NURBS
        /// curve with 101 control points ending at {40,0,0}. The Polyline Curve mode must reach the
        /// same end. I = 0 gives no curve.
        /// </summary>
        [Fact]
        public void FieldTravelerStepsAlongTheFieldSmoothOrAsAPolyline()
        {
            var s = new Script("m = Geometry_Field_Vector", "m.V = {1,0,0}", "t = Geometry_F_Traverse", "t.F = m.F", "t.P = {0,0,0}", "solve");
            var smooth = (NurbsCurve)s.Values<Curve>("t", 0).Single();
            Assert.Equal(3, smooth.Degree);
            Assert.Equal(101, smooth.Points.Count);
            Near(new Point3d(40, 0, 0), smooth.PointAtEnd);
            s.Then("menu t Polyline Curve");
            var polyline = (PolylineCurve)s.Values<Curve>("t", 0).Single();
            Near(new Point3d(40, 0, 0), polyline.PointAtEnd);
            s.Then("t.I = 0", "solve");
            Assert.Empty(s.Values<Curve>("t", 0));
        }

        /// <summary>
        /// The two fields collected in f are internalised and copied to c. Each field gives one
        /// group of three samples, so indexes 0–2 belong to the trap and 3–5 to the Gaussian field.
        /// The trap still pulls 0.599 at distance 3 from its circle. The Gaussian keeps its box, so
        /// only the sample at x = 0.2 gets 0.929, and indexes 3 and 5, outside the box, are zero.
        /// </summary>
        [Fact]
        public void AnInternalisedFieldIsCopiedWithItsElementsAndLimits()
        {
            var s = new Script("t = Geometry_Field_Trap", "t.E = circle {0,0,0} 10", "g = Geometry_Field_GaussianFX", "g.P = {0,0,0}",
                "g.B = box {-0.5,-0.5,-0.5} {0.5,0.5,0.5}", "f = Param_Field", "f.0 = t.F", "f.0 = g.F", "solve",
                "menu f Internalise data", "copy f c", "d = DisplayVector_in_field", "d.F = c.0", "d.P = {13,0,0}; {0.2,0,0}; {1,0,0}", "solve");
            var t = s.Values<Vector3d>("d", 0);
            Near(new Vector3d(-0.599, 0, 0), t[0]);
            Near(new Vector3d(0, 0, 0), t[3]);
            Near(new Vector3d(-0.929, 0, 0), t[4]);
            Assert.Equal(Vector3d.Zero, t[5]);
        }

        /// <summary>
        /// All three curve fields keep their bounding box B through internalising, so a sample at
        /// {10.5,0,0}, outside the box of half-size 1, is zero for each.
        /// </summary>
        [Fact]
        public void InternalisedCurveFieldsAreCopiedWithTheirBounds()
        {
            var s = new Script("c = Param_Curve", "c.0 = circle {0,0,0} 10", "a = Geometry_Field_Curvature", "a.C = c.0", "b = Geometry_Field_Along", "b.0 = c.0",
                "e = Geometry_Field_Curve", "e.C = c.0", "x = Param_Box", "x.0 = box {-1,-1,-1} {1,1,1}", "a.B = x.0", "b.B = x.0", "e.B = x.0",
                "f = Param_Field", "f.0 = a.F", "f.0 = b.F", "f.0 = e.F", "solve", "menu f Internalise data", "copy f g",
                "d = DisplayVector_in_field", "d.F = g.0", "d.P = {10.5,0,0}", "solve");
            Assert.Equal(new[] { Vector3d.Zero, Vector3d.Zero, Vector3d.Zero }, s.Values<Vector3d>("d", 0));
        }

        /// <summary>
        /// With P at the origin, each attractor vector is its direction divided by its distance:
        /// {0,2,0} becomes (0,0.5,0). Output 2 is 0.75, the mean of the lengths 1 and 0.5, and the
        /// Normalized preview draws the first arrow at that length. Turning the menu off clears the
        /// message and draws the arrow at full length 1.
        /// </summary>
        [Fact]
        public void EffectiveVectorsAreInverseDistanceAndTheMenuScalesTheirArrows()
        {
            var s = new Script("e = Geometry_EffectiveVectors_OBSOLETE", "e.P = {0,0,0}", "e.A = {1,0,0}; {0,2,0}", "solve", "preview e");
            Assert.Equal(new[] { new Vector3d(1, 0, 0), new Vector3d(0, 0.5, 0) }, s.Values<Vector3d>("e", 0));
            Assert.Equal(new[] { 1.0 }, s.Values<double>("e", 1));
            Assert.Equal(new[] { 0.75 }, s.Values<double>("e", 2));
            Assert.Equal("Normalized", s["e"].Message);
            Assert.Contains("arrow LightGray {0,0,0} {0.75,0,0}", s.Printed.ToString());
            s.Then("menu e Normalized Vectors", "preview e");
            Assert.Equal("", s["e"].Message);
            Assert.Contains("arrow LightGray {0,0,0} {1,0,0}", s.Printed.ToString());
        }

        /// <summary>
        /// The default rectangle evaluates to {5,3,0}. For a 4 by 2 rectangle at {1,1,0}, U = 0 and
        /// V = 1 pick the corner at minimum X and maximum Y, {1,3,0}.
        /// </summary>
        [Fact]
        public void EvaluateRectGivesThePointAtTheNormalisedParameters()
        {
            var s = new Script("r = GeometryEvaluateRect", "solve");
            Assert.Equal(new[] { new Point3d(5, 3, 0) }, s.Values<Point3d>("r", 0));
            s.Then("r.R = rect {1,1,0} 4 2", "r.U = 0", "r.V = 1", "solve");
            Assert.Equal(new[] { new Point3d(1, 3, 0) }, s.Values<Point3d>("r", 0));
        }
    }
}
