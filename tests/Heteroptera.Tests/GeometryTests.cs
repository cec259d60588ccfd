/*
 * Tests for the geometry components: grid shells, modular points, planes from lines, vector
 * projection, directional curves, the Jellum bulger, attractors, rectangle grids, curve overlay,
 * sweeps and the mesh traveler. Each test drives the components through Script command lines, then
 * checks output values, formatted outputs ("Out"), messages, preview prints or the component's
 * Message text. Attractor expectations are rebuilt with the Jellum helper and then normalised as
 * (value − min) / (max − min). This gives 1 for the nearest point and 0 for the farthest.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;

namespace Heteroptera.Tests
{
    public class GeometryTests
    {
        /// <summary>
        /// Three rows of three points separated by "|" into branches, with the middle row's last
        /// point raised to z = 1 so the surface is not flat.
        /// </summary>
        private const string Grid3 = "{0,0,0}; {1,0,0}; {2,0,0} | {0,1,0}; {1,1,0}; {2,1,1} | {0,2,0}; {1,2,0}; {2,2,0}";

        /// <summary>
        /// Compares each coordinate to six decimal places by default, since the derived positions
        /// are not exact binary values.
        /// </summary>
        private static void Near(Point3d expected, Point3d actual, int digits = 6)
        {
            Assert.Equal(expected.X, actual.X, digits);
            Assert.Equal(expected.Y, actual.Y, digits);
            Assert.Equal(expected.Z, actual.Z, digits);
        }

        /// <summary>
        /// Reads the first brep of the given output and returns its tight bounding box, whose
        /// string form the sweep tests compare.
        /// </summary>
        private static BoundingBox Box(Script s, string name, int output = 0) => s.Values<Brep>(name, output)[0].GetBoundingBox(true);

        /// <summary>The attractors' value of a point: the product of its distances to the power -0.01/n.</summary>
        private static double Jellum(params double[] d) => Math.Pow(d.Aggregate(1.0, (a, b) => a * b), -0.01 / d.Length);

        /// <summary>
        /// Shoelace area of a closed polyline. The polyline repeats its first point at the end, so
        /// the sum runs over Count − 1 edges. An L-shape made from a 2×2 square minus a 1×1 corner
        /// gives |sum|/2 = 3.
        /// </summary>
        private static double Area(Curve c)
        {
            var p = ((PolylineCurve)c).ToPolyline();
            return Math.Abs(Enumerable.Range(0, p.Count - 1).Sum(i => p[i].X * p[i + 1].Y - p[i + 1].X * p[i].Y)) / 2;
        }

        /// <summary>
        /// Nine points in a 3×3 layout give a mesh of nine vertices and 2×2 = 4 quad faces. Vertex
        /// 5 is row 1, column 2: the raised point {2,1,1}.
        /// </summary>
        [Fact]
        public void ShellFromGridMeshesTheRowsOfPoints()
        {
            var s = new Script("g = GeometryShellFromGrid", "g.P = " + Grid3, "solve");
            var mesh = s.Values<Mesh>("g", 0).Single();
            Assert.Equal(9, mesh.Vertices.Count);
            Assert.Equal(4, mesh.Faces.Count);
            Assert.Equal(new Point3d(2, 1, 1), mesh.Vertices[5]);
            Assert.Equal("Mesh", s["g"].Message);
        }

        /// <summary>
        /// Each mode gives a different item count for the 3×3 grid. Lattice gives 3 rows × 2
        /// segments plus 3 columns × 2 segments = 12 lines, and Panels gives four cells. The output
        /// string has its 4-character branch prefix removed before it is split on "; ".
        /// </summary>
        [Theory]
        [InlineData("Surface D2", 1, "Surface 0,0,0 - 2,2,1")]
        [InlineData("Lattice", 12, "Line {2,1,1} {2,2,0}")]
        [InlineData("Frames", 4, "Curve {1,0,0} .. {1,0,0} L=4.8284")]
        [InlineData("Panels", 4, "Surface 1,0,0 - 2,1,1")]
        public void ShellFromGridBuildsWhatItsModeSays(string mode, int count, string item)
        {
            var s = new Script("g = GeometryShellFromGrid", "g.P = " + Grid3, $"menu g {mode}", "solve");
            var items = s.Out("g", "G").Single().Substring(4).Split(new[] { "; " }, StringSplitOptions.None);
            Assert.Equal(count, items.Length);
            Assert.Contains(item, items);
        }

        /// <summary>
        /// The D3 mode must come out as a NURBS surface of degree 2 in both directions.
        /// </summary>
        [Fact]
        public void ShellFromGridSurfaceD3IsOfDegreeTwo()
        {
            var s = new Script("g = GeometryShellFromGrid", "g.P = " + Grid3, "menu g Surface D3", "solve");
            var surface = (NurbsSurface)s.Values<Brep>("g", 0).Single().Surfaces[0];
            Assert.Equal(2, surface.Degree(0));
            Assert.Equal(2, surface.Degree(1));
        }

        /// <summary>
        /// Rows of 3, 3 and 2 points are all cut to 2 points, leaving 3×2 = 6 vertices and 2 faces.
        /// </summary>
        [Fact]
        public void ShellFromGridCutsEveryRowToTheShortest()
        {
            var s = new Script("g = GeometryShellFromGrid", "g.P = {0,0,0}; {1,0,0}; {2,0,0} | {0,1,0}; {1,1,0}; {2,1,0} | {0,2,0}; {1,2,0}", "solve");
            var mesh = s.Values<Mesh>("g", 0).Single();
            Assert.Equal(6, mesh.Vertices.Count);
            Assert.Equal(2, mesh.Faces.Count);
        }

        /// <summary>
        /// Two rectangles fed to the grid component give two parent branches of point rows, and
        /// each becomes its own 9-vertex, 4-face mesh.
        /// </summary>
        [Fact]
        public void ShellFromGridMakesOneShellPerParentPath()
        {
            var s = new Script("r = GeometryGrid", "r.R = rect {0,0,0} 2 2; rect {5,0,0} 2 2", "g = GeometryShellFromGrid", "g.P = r.P", "solve");
            Assert.Equal(new[] { "{0} Mesh V=9 F=4", "{1} Mesh V=9 F=4" }, s.Out("g", "G"));
        }

        /// <summary>
        /// With the scope at its default, X 0.3 snaps to 0.25 and Y 0.62 to 0.5 (0.62/0.25 = 2.48
        /// rounds to 2), while Z 0.9 is left alone.
        /// </summary>
        [Fact]
        public void ModularPointsSnapsXAndYToTheScope()
        {
            var s = new Script("m = GeometryModularpoints", "m.P = {0.3,0.62,0.9}", "solve");
            Assert.Equal(new Point3d(0.25, 0.5, 0.9), s.Values<Point3d>("m", 0)[0]);
            Assert.Equal("XY", s["m"].Message);
        }

        /// <summary>
        /// With Z ticked, 0.625/0.25 = 2.5 rounds to the even 2, giving 0.5, and Z 0.9 (3.6 steps)
        /// rounds to 4, giving 1.
        /// </summary>
        [Fact]
        public void ModularPointsSnapsZWhenTickedAndRoundsHalvesToEven()
        {
            var s = new Script("m = GeometryModularpoints", "m.P = {0.625,0,0.9}", "menu m Z");
            Assert.Equal(new Point3d(0.5, 0, 1), s.Values<Point3d>("m", 0)[0]);
            Assert.Equal("XYZ", s["m"].Message);
        }

        /// <summary>
        /// A scope of 0 leaves every coordinate as it was.
        /// </summary>
        [Fact]
        public void ModularPointsLeavesThePointForAScopeOfZero()
        {
            var s = new Script("m = GeometryModularpoints", "m.P = {0.3,0.62,0.9}", "m.S = 0", "solve");
            Assert.Equal(new Point3d(0.3, 0.62, 0.9), s.Values<Point3d>("m", 0)[0]);
        }

        /// <summary>
        /// The line runs from {1,0,0} in +Y. Axis 0 makes it the plane's X axis, 1 its Y axis and 2
        /// its normal, and every plane has its origin at the line's start.
        /// </summary>
        [Fact]
        public void PlaneByLineSetsTheLineAsTheChosenAxis()
        {
            var s = new Script("p = Geometry_PlaneLine", "p.L = line {1,0,0} {1,2,0}", "p.A = 0; 1; 2", "solve");
            var planes = s.Values<Plane>("p", 0);
            Assert.Equal(new Vector3d(0, 1, 0), planes[0].XAxis);
            Assert.Equal(new Vector3d(0, 0, 1), planes[0].Normal);
            Assert.Equal(new Vector3d(0, 1, 0), planes[1].YAxis);
            Assert.Equal(new Vector3d(0, 1, 0), planes[2].Normal);
            Assert.All(planes, p => Assert.Equal(new Point3d(1, 0, 0), p.Origin));
        }

        /// <summary>
        /// A vertical line must still give valid planes. Axis 3 puts the reversed line direction
        /// (−Z) on the X axis, and axis 4 puts it on the Y axis.
        /// </summary>
        [Fact]
        public void PlaneByLineTakesAVerticalLine()
        {
            var s = new Script("p = Geometry_PlaneLine", "p.L = line {1,0,0} {1,0,2}", "p.A = 0; 1; 3; 4", "solve");
            var planes = s.Values<Plane>("p", 0);
            Assert.All(planes, p => Assert.True(p.IsValid));
            Assert.Equal(new Vector3d(0, 0, 1), planes[0].XAxis);
            Assert.Equal(new Vector3d(0, 0, 1), planes[1].YAxis);
            Assert.Equal(new Vector3d(0, 0, -1), planes[2].XAxis);
            Assert.Equal(new Vector3d(0, 0, -1), planes[3].YAxis);
        }

        /// <summary>
        /// An axis choice of 7 yields no plane rather than an error value.
        /// </summary>
        [Fact]
        public void PlaneByLineGivesNothingForAnAxisOutOfRange()
        {
            var s = new Script("p = Geometry_PlaneLine", "p.L = line {1,0,0} {1,2,0}", "p.A = 7", "solve");
            Assert.Empty(s.Values<Plane>("p", 0));
        }

        /// <summary>
        /// The origin moves 1 along the plane's own X axis and 2 along its Y axis. Z is left unset
        /// and counts as zero, so the normal stays (1,0,0).
        /// </summary>
        [Fact]
        public void TransposePlaneMovesAlongThePlanesAxesAndTakesNothingAsZero()
        {
            var s = new Script("t = Geometry_PlaneTrans", "t.P = plane {1,1,1} {1,0,0}", "t.X = 1", "t.Y = 2", "solve");
            var p = s.Values<Plane>("t", 0).Single();
            Assert.Equal(new Point3d(1, 1, 1) + p.XAxis + 2 * p.YAxis, p.Origin);
            Assert.Equal(new Vector3d(1, 0, 0), p.Normal);
        }

        /// <summary>
        /// {1,1,0} and {-1,1,0} projected onto X give ±(1,0,0). The second output gives the first
        /// projection but zero for the one pointing against the direction.
        /// </summary>
        [Fact]
        public void ProjectVectorProjectsOnTheDirection()
        {
            var s = new Script("v = Geometry_ProjectVector", "v.V = {1,1,0}; {-1,1,0}", "v.D = {2,0,0}", "solve");
            Assert.Equal(new[] { new Vector3d(1, 0, 0), new Vector3d(-1, 0, 0) }, s.Values<Vector3d>("v", 0));
            Assert.Equal(new[] { new Vector3d(1, 0, 0), Vector3d.Zero }, s.Values<Vector3d>("v", 1));
        }

        /// <summary>
        /// At 45° with P = 2 the X component is 0.5, which equals cos²45°.
        /// </summary>
        [Fact]
        public void ProjectVectorScalesByTheCosineToThePowerP()
        {
            var s = new Script("v = Geometry_ProjectVector", "v.V = {1,1,0}", "v.D = {2,0,0}", "v.P = 2", "solve");
            Assert.Equal(0.5, s.Values<Vector3d>("v", 0)[0].X, 12);
        }

        /// <summary>
        /// For a line from the origin to {10,10,0} with D = 1, the inner control points go out
        /// along the X axis to x = 5 at both ends, so the curve leaves and arrives parallel to X.
        /// </summary>
        [Fact]
        public void DirectionalCurveBendsAlongThePlaneAxis()
        {
            var s = new Script("d = Geometry_OrganicLine", "d.L = line {0,0,0} {10,10,0}", "d.D = 1", "solve");
            var c = (NurbsCurve)s.Values<Curve>("d", 0)[0];
            Assert.Equal(new[] { new Point3d(0, 0, 0), new Point3d(5, 0, 0), new Point3d(5, 10, 0), new Point3d(10, 10, 0) },
                c.Points.Select(p => p.Location));
            Assert.Equal("X-Axis", s["d"].Message);
        }

        /// <summary>
        /// With a plane at {0,5,0} the component switches to Polar mode. The expected second
        /// control point involves √125, which is also the distance from the line's end {10,10,0} to
        /// the plane's origin.
        /// </summary>
        [Fact]
        public void DirectionalCurvePolarTangentsPointToThePlaneOrigin()
        {
            var s = new Script("d = Geometry_OrganicLine", "d.L = line {0,0,0} {10,10,0}", "d.P = plane {0,5,0}", "solve");
            var c = (NurbsCurve)s.Values<Curve>("d", 0)[0];
            Near(new Point3d(0, (5 - Math.Sqrt(125)) / 2, 0), c.Points[1].Location);
            Assert.Equal("Polar", s["d"].Message);
        }

        /// <summary>
        /// A line already along X needs no bend and stays a two-point curve. D = 5 lands on the
        /// same X-Axis choice as D = 1.
        /// </summary>
        [Fact]
        public void DirectionalCurveStaysStraightAlongTheAxisAndWrapsTheChoice()
        {
            var s = new Script("d = Geometry_OrganicLine", "d.L = line {0,0,0} {10,0,0}", "d.D = 5", "solve");
            Assert.Equal(2, ((NurbsCurve)s.Values<Curve>("d", 0)[0]).Points.Count);
            Assert.Equal("X-Axis", s["d"].Message);
        }

        /// <summary>
        /// Strengths 0.8 and 0.4 against points at the origin and {3,0,0} give a bulge vector of
        /// (4.8,0,9.6) for {1,0,1}. Output 1 is the point moved by it: {1,0,1} + (4.8,0,9.6) =
        /// {5.8,0,10.6}.
        /// </summary>
        [Fact]
        public void JellumBulgerPushesAwayFromTheJellumPoints()
        {
            var s = new Script("j = GeometryJellum", "j.P = {1,0,1}", "j.J = {0,0,0}; {3,0,0}", "j.S = 0.8; 0.4", "solve");
            Near(new Point3d(4.8, 0, 9.6), s.Values<Vector3d>("j", 0)[0]);
            Near(new Point3d(5.8, 0, 10.6), s.Values<Point3d>("j", 1)[0]);
        }

        /// <summary>
        /// Without strengths the component still runs. In Planar mode the vector loses its Z part,
        /// (1.6,0,0).
        /// </summary>
        [Fact]
        public void JellumBulgerRepeatsTheLastStrengthAndFlattensInPlanarMode()
        {
            var s = new Script("j = GeometryJellum", "j.P = {1,0,1}", "j.J = {0,0,0}; {3,0,0}", "menu j Planar");
            Near(new Point3d(1.6, 0, 0), s.Values<Vector3d>("j", 0)[0]);
            Assert.Equal("Planar", s["j"].Message);
        }

        /// <summary>
        /// Two identical Jellum points both count, giving (16,0,16).
        /// </summary>
        [Fact]
        public void JellumBulgerCountsARepeatedPointTwice()
        {
            var s = new Script("j = GeometryJellum", "j.P = {1,0,1}", "j.J = {0,0,0}; {0,0,0}", "solve");
            Near(new Point3d(16, 0, 16), s.Values<Vector3d>("j", 0)[0]);
        }

        /// <summary>
        /// Points at distances 2, 3, 4 and 5 from the attractor normalise over the whole tree to 1
        /// for the nearest and 0 for the farthest, with the middle two in between. The Tree
        /// Normalizer menu item switches to per-branch scaling ("List"), so each two-point branch
        /// becomes 1; 0.
        /// </summary>
        [Fact]
        public void AttractorNormalizesOverTheTreeOrEachBranch()
        {
            var s = new Script("a = Geometry_Attractor_Normal", "a.P = {1,0,0}; {2,0,0} | {3,0,0}; {4,0,0}", "a.A = {-1,0,0}", "solve");
            double max = Jellum(2), min = Jellum(5);
            var tree = s.Values<double>("a", 0);
            // Both sides are rounded to nine places so that floating-point differences in the
            // power do not fail the comparison.
            Assert.Equal(new[] { 1, (Jellum(3) - min) / (max - min), (Jellum(4) - min) / (max - min), 0 }.Select(v => Math.Round(v, 9)), tree.Select(v => Math.Round(v, 9)));
            s.Then("menu a Tree Normalizer");
            Assert.Equal(new[] { "{0} 1; 0", "{1} 1; 0" }, s.Out("a", "V"));
            Assert.Equal("List", s["a"].Message);
        }

        /// <summary>
        /// A flat 10×10 mesh, the same grid as a surface, and a straight line along X all sit in
        /// the z = 0 plane. So {5,0,3}, {-3,0,4} and {5,0,9} are 3, 5 and 9 away, and the middle
        /// point normalises between them.
        /// </summary>
        [Theory]
        [InlineData("x = GeometryShellFromGrid", "x.P = {0,0,0}; {10,0,0} | {0,10,0}; {10,10,0}", "")]
        [InlineData("x = GeometryShellFromGrid", "x.P = {0,0,0}; {10,0,0} | {0,10,0}; {10,10,0}", "menu x Surface D2")]
        [InlineData("x = Geometry_OrganicLine", "x.L = line {0,0,0} {10,0,0}", "x.D = 1")]
        public void AttractorMeasuresToMeshesBrepsAndCurves(string place, string feed, string mode)
        {
            var s = new Script(place, feed, mode, "a = Geometry_Attractor_Normal", "a.P = {5,0,3}; {-3,0,4}; {5,0,9}", "a.A = x.0", "solve");
            var v = s.Values<double>("a", 0);
            Assert.Equal((Jellum(5) - Jellum(9)) / (Jellum(3) - Jellum(9)), v[1], 6);
            Assert.Equal(new[] { 1.0, 0.0 }, new[] { v[0], v[2] });
        }

        /// <summary>
        /// The expected values use only the point attractor and the line. For {1,0,0} these are 2
        /// to {-1,0,0} and √(1+4) = √5 to the line at (0,−2). The circle adds nothing.
        /// </summary>
        [Fact]
        public void AttractorMeasuresToLinesAndLeavesOutWhatIsNoCurve()
        {
            var s = new Script("a = Geometry_Attractor_Normal", "a.P = {0,0,0}; {1,0,0}; {2,0,0}",
                "a.A = {-1,0,0}; line {0,-2,0} {0,-2,1}; circle {0,0,0} 1", "solve");
            double r0 = Jellum(1, 2), r1 = Jellum(2, Math.Sqrt(5)), r2 = Jellum(3, Math.Sqrt(8));
            Assert.Equal((r1 - r2) / (r0 - r2), s.Values<double>("a", 0)[1], 9);
        }

        /// <summary>
        /// Without points there must be no error and no values.
        /// </summary>
        [Fact]
        public void AttractorWithNoPointsGivesNothing()
        {
            var s = new Script("a = Geometry_Attractor_Normal", "a.A = {-1,0,0}", "solve");
            Assert.Empty(s.Messages("a", GH_RuntimeMessageLevel.Error));
            Assert.Empty(s.Values<double>("a", 0));
        }

        /// <summary>
        /// The nearest point (value 1) previews as 40,0,0 and the farthest (value 0) as
        /// 255,255,220.
        /// </summary>
        [Fact]
        public void AttractorPreviewColoursEachPoint()
        {
            var s = new Script("a = Geometry_Attractor_Normal", "a.P = {0,0,0}; {3,0,0}", "a.A = {-1,0,0}", "solve", "preview a");
            Assert.Contains("point Simple 40,0,0 {0,0,0}", s.Printed.ToString());
            Assert.Contains("point Simple 255,255,220 {3,0,0}", s.Printed.ToString());
        }

        /// <summary>
        /// Here J holds the attractor and P the points. At distance 1 the Jellum value is 1, so the
        /// maximum in the normalisation is 1.
        /// </summary>
        [Fact]
        public void HiddenAttractorTakesTheAttractorsFirst()
        {
            var s = new Script("a = MicroAttractor_OBSOLETE", "a.J = {-1,0,0}", "a.P = {0,0,0}; {1,0,0}; {2,0,0}", "solve");
            Assert.Equal(new[] { 1, (Jellum(2) - Jellum(3)) / (1 - Jellum(3)), 0 }.Select(v => Math.Round(v, 9)),
                s.Values<double>("a", 0).Select(v => Math.Round(v, 9)));
        }

        /// <summary>
        /// With one attractor, the nearer point normalises to 1 and the farther to 0.
        /// </summary>
        [Fact]
        public void BioAttractorMultipliesTheRootsOfTheStrengths()
        {
            var s = new Script("b = Pro_Attractor_OBSOLETE", "b.A = {0,0,0}", "b.P = {1,0,0}; {2,0,0}", "solve");
            Assert.Equal(new[] { 1.0, 0.0 }, s.Values<double>("b", 0));
        }

        /// <summary>
        /// The third point's value is checked against a closed expression built from 1024 and 32 to
        /// nine places.
        /// </summary>
        [Fact]
        public void BioAttractorBoundsTheStrengthToOne()
        {
            var s = new Script("b = Pro_Attractor_OBSOLETE", "b.A = {0,0,0}; {3,0,0}", "b.P = {1,0,0}; {2,0,0}; {1.5,0,0}", "b.S = 0.5; 1.7", "solve");
            Assert.Equal((Math.Pow(1024, 2 / 3.0) - 32) / (1024 - 32), s.Values<double>("b", 0)[2], 9);
        }

        /// <summary>
        /// Uses the same colour ends as the attractor preview: 40,0,0 for the value 1 and
        /// 255,255,220 for 0.
        /// </summary>
        [Fact]
        public void BioAttractorPreviewColoursTheNormalizedValues()
        {
            var s = new Script("b = Pro_Attractor_OBSOLETE", "b.A = {0,0,0}", "b.P = {1,0,0}; {2,0,0}", "solve", "preview b");
            Assert.Contains("point Simple 40,0,0 {1,0,0}", s.Printed.ToString());
            Assert.Contains("point Simple 255,255,220 {2,0,0}", s.Printed.ToString());
        }

        /// <summary>
        /// The default grid gives 7 branches of 11 points (77 in all), each branch path {0;row}.
        /// Output 1's second value is 0.1 and output 2's last value is 1.
        /// </summary>
        [Fact]
        public void RectangleGridGivesARowOfPointsPerBranch()
        {
            var s = new Script("g = GeometryGrid", "solve");
            var rows = s.Out("g", "P");
            Assert.Equal(7, rows.Length);
            Assert.StartsWith("{0;6} {0,6,0}; {1,6,0}", rows[6]);
            Assert.Equal(77, s.Values<Point3d>("g", 0).Length);
            Assert.Equal(0.1, s.Values<double>("g", 1)[1], 12);
            Assert.Equal(1, s.Values<double>("g", 2)[76], 12);
            Assert.Equal("Exact Size", s["g"].Message);
        }

        /// <summary>
        /// For a 4×2 rectangle with size 1.5, the points are spaced 1.5 and centred on the
        /// rectangle's middle {2,1}. X runs from −0.25 to 4.25 and Y takes 0.25 and 1.75. A size of
        /// 10 leaves only the centre point.
        /// </summary>
        [Fact]
        public void RectangleGridExactSizeCentresTheGrid()
        {
            var s = new Script("g = GeometryGrid", "g.R = rect {0,0,0} 4 2", "g.S = 1.5", "solve");
            Assert.Equal(new[] { "{0;0} {-0.25,0.25,0}; {1.25,0.25,0}; {2.75,0.25,0}; {4.25,0.25,0}", "{0;1} {-0.25,1.75,0}; {1.25,1.75,0}; {2.75,1.75,0}; {4.25,1.75,0}" },
                s.Out("g", "P"));
            s.Then("g.S = 10", "solve");
            Assert.Equal(new[] { "{0;0} {2,1,0}" }, s.Out("g", "P"));
        }

        /// <summary>
        /// Fit Size keeps the rectangle's corners and stretches the spacing to 4/3 in X and 2 in Y.
        /// </summary>
        [Fact]
        public void RectangleGridFitSizeStretchesTheCells()
        {
            var s = new Script("g = GeometryGrid", "g.R = rect {0,0,0} 4 2", "g.S = 1.5", "menu g Fit Size");
            Assert.Equal(new[] { "{0;0} {0,0,0}; {1.333,0,0}; {2.667,0,0}; {4,0,0}", "{0;1} {0,2,0}; {1.333,2,0}; {2.667,2,0}; {4,2,0}" }, s.Out("g", "P"));
            Assert.Equal("Fit Size", s["g"].Message);
        }

        /// <summary>
        /// Compact shifts the second row by half a cell (0.75) in X, and its U values are offset by
        /// 0.5 to match.
        /// </summary>
        [Fact]
        public void RectangleGridCompactShiftsEveryOtherRowAndCountsCells()
        {
            var s = new Script("g = GeometryGrid", "g.R = rect {0,0,0} 4 2", "g.S = 1.5", "menu g Compact");
            Assert.Equal(new[] { "{0;0} {0.125,0.35,0}; {1.625,0.35,0}; {3.125,0.35,0}", "{0;1} {0.875,1.65,0}; {2.375,1.65,0}; {3.875,1.65,0}" }, s.Out("g", "P"));
            Assert.Equal(new[] { "{0;0} 0; 1; 2", "{0;1} 0.5; 1.5; 2.5" }, s.Out("g", "U"));
            Assert.Equal("Compact Grid", s["g"].Message);
        }

        /// <summary>
        /// The first 2×2 square loses the 1×1 corner covered by the later square. This leaves an
        /// L-shape with 6 corners plus the closing point (7 points) and area 3. The later square is
        /// kept whole.
        /// </summary>
        [Fact]
        public void OverlayCutsEachShapeByTheLaterOnes()
        {
            var s = new Script("o = Geometry_Overlay", "o.C = rect {0,0,0} 2 2; rect {1,1,0} 2 2", "solve");
            var r = s.Values<Curve>("o", 0);
            Assert.Equal(2, r.Length);
            Assert.Equal(7, ((PolylineCurve)r[0]).PointCount);
            Assert.Equal(3, Area(r[0]), 9);
            Assert.Equal(new BoundingBox(new Point3d(1, 1, 0), new Point3d(3, 3, 0)).ToString(), r[1].GetBoundingBox(true).ToString());
        }

        /// <summary>
        /// Apart squares keep both (perimeter 4 + 4 = 8). A square covered by a later larger one is
        /// dropped (16). A small square inside an earlier large one leaves the outer edge, the hole
        /// and the small square (16 + 4 + 4 = 24). Overlapping side by side gives 1×2 plus 2×2 (6 +
        /// 8 = 14).
        /// </summary>
        [Theory]
        [InlineData("rect {0,0,0} 1 1; rect {5,5,0} 1 1", 2, 8)]
        [InlineData("rect {1,1,0} 1 1; rect {0,0,0} 4 4", 1, 16)]
        [InlineData("rect {0,0,0} 4 4; rect {1,1,0} 1 1", 3, 24)]
        [InlineData("rect {0,0,0} 2 2; rect {1,0,0} 2 2", 2, 14)]
        public void OverlayKeepsApartShapesDropsCoveredOnesAndKeepsHoles(string curves, int count, double length)
        {
            var r = new Script("o = Geometry_Overlay", "o.C = " + curves, "solve").Values<Curve>("o", 0);
            Assert.Equal(count, r.Length);
            Assert.Equal(length, r.Sum(c => c.GetLength()), 9);
        }

        /// <summary>
        /// A rectangle section on a straight rail gives four faces. By default X = 2 spans Z and Y
        /// = 1 spans Y around the rail.
        /// </summary>
        [Fact]
        public void SweepQuickSweepsARectangleOnThePerpendicularFrame()
        {
            var s = new Script("q = Hetrosweep", "q.C = line {0,0,0} {10,0,0}", "q.X = 2", "q.Y = 1", "solve");
            Assert.Equal(4, s.Values<Brep>("q", 0)[0].Surfaces.Count);
            Assert.Equal("0,-0.5,-1 - 10,0.5,1", Box(s, "q").ToString());
            Assert.Equal("Rectangle-Edge", s["q"].Message);
        }

        /// <summary>
        /// Horizontal and Roadlike swap the spans, so the width 2 lies in Y and the height 1 in Z.
        /// </summary>
        [Fact]
        public void SweepQuickHorizontalKeepsTheHeightUp()
        {
            var s = new Script("q = Hetrosweep", "q.C = line {0,0,0} {10,0,0}", "q.X = 2", "q.Y = 1", "menu q Horizontal", "menu q Roadlike");
            Assert.Equal("0,-1,-0.5 - 10,1,0.5", Box(s, "q").ToString());
            Assert.Equal("Rectangle-Roadlike", s["q"].Message);
        }

        /// <summary>
        /// A circle given as section replaces the rectangle (External), and the sweep spans x 0..2
        /// and y −1..1 along the vertical rail.
        /// </summary>
        [Fact]
        public void SweepQuickPlacesTheSectionByItsBoxPoint()
        {
            var s = new Script("q = Hetrosweep", "q.C = line {0,0,0} {0,0,10}", "q.S = circle {5,5,0} 1", "q.Y = 0", "solve");
            Assert.Equal("0,-1,0 - 2,1,10", Box(s, "q").ToString());
            Assert.Equal("External-Edge", s["q"].Message);
        }

        /// <summary>
        /// On the closed square rail, the first face starts at x = 5, mid-way along the first side,
        /// and there are 20 faces. The sweep's box grows by half the section (0.5) on every side of
        /// the rail.
        /// </summary>
        [Fact]
        public void SweepQuickMovesTheSeamOfAClosedPolylineRail()
        {
            var s = new Script("q = Hetrosweep", "q.C = polyline {0,0,0} {10,0,0} {10,10,0} {0,10,0} {0,0,0}", "q.X = 1", "q.Y = 1", "solve");
            var brep = s.Values<Brep>("q", 0)[0];
            Assert.Equal(20, brep.Surfaces.Count);
            Assert.Equal(5, brep.Surfaces[0].PointAt(brep.Surfaces[0].Domain(0).T0, brep.Surfaces[0].Domain(1).T0).X, 9);
            Assert.Equal("-0.5,-0.5,-0.5 - 10.5,10.5,0.5", Box(s, "q").ToString());
        }

        /// <summary>
        /// Anchored at its own centre, a unit circle swept up the Z axis stays centred on the rail,
        /// so the side nearest {5,0,5} is at {1,0,5}.
        /// </summary>
        [Fact]
        public void SweepAnchorMovesTheSectionFromItsAnchorPoint()
        {
            var s = new Script("a = HetrosweepP", "a.C = line {0,0,0} {0,0,10}", "a.S = circle {0,0,0} 1", "a.P = {0,0,0}", "solve");
            var brep = s.Values<Brep>("a", 0)[0];
            Assert.Equal("-1,-1,0 - 1,1,10", brep.GetBoundingBox(true).ToString());
            Near(new Point3d(1, 0, 5), brep.ClosestPoint(new Point3d(5, 0, 5)));
        }

        /// <summary>
        /// Both sweep components get the same upstream rail and section.
        /// </summary>
        [Theory]
        [InlineData("q = Hetrosweep", "q.X = 0.5")]
        [InlineData("q = HetrosweepP", "q.P = {5,5,0}")]
        public void SweepsLeaveTheirInputCurvesWhereTheyAre(string place, string feed)
        {
            var s = new Script("r = Param_Curve", "r.0 = polyline {0,0,0} {10,0,0} {10,10,0} {0,10,0} {0,0,0}", "c = Param_Curve", "c.0 = circle {5,5,0} 1",
                place, "q.C = r.0", "q.S = c.0", feed, "solve");
            // Reads the start point of the curve held by the named upstream parameter, so the
            // check sees the input objects themselves rather than copies.
            Point3d Start(string p) => ((Curve)((IGH_Param)s.Host[p]).VolatileData.AllData(true).Single().ScriptVariable()).PointAtStart;
            Assert.Single(s.Values<Brep>("q", 0));
            // After the sweep the rail still starts at the origin and the circle at {6,5,0}, where
            // each was drawn.
            Near(new Point3d(0, 0, 0), Start("r"));
            Near(new Point3d(6, 5, 0), Start("c"));
        }

        /// <summary>
        /// The rectangle sections change size along the rail. The end cap at x = 10 reaches a point
        /// at z = 0.4, and the start cap reaches z = 1.
        /// </summary>
        [Fact]
        public void VariableSweepScalesTheSectionsAlongTheRail()
        {
            var s = new Script("v = GeometryVariableSweep", "v.C = line {0,0,0} {10,0,0}", "v.X = 2", "v.Y = 1", "solve");
            var brep = s.Values<Brep>("v", 0)[0];
            Assert.Equal(4, brep.Surfaces.Count);
            Near(new Point3d(10, 0, 0.4), brep.ClosestPoint(new Point3d(15, 0, 0.4)));
            Near(new Point3d(0, 0, 1), brep.ClosestPoint(new Point3d(-5, 0, 1)));
            Assert.Equal("Normal", s["v"].Message);
        }

        /// <summary>
        /// With a 2×1 profile turned by 0 and π/2 and Roadlike set, the result spans y −2..0 and z
        /// −1..2.
        /// </summary>
        [Fact]
        public void VariableSweepTurnsAndAnchorsProfiles()
        {
            var s = new Script("v = GeometryVariableSweep", "v.C = line {0,0,0} {10,0,0}", "v.P = rect {0,0,0} 2 1", "v.X = 0", "v.Y = 0",
                "v.S = 1", "v.A = 0; 1.5707963267949", "menu v Roadlike");
            Assert.Equal("0,-2,-1 - 10,0,2", Box(s, "v").ToString());
            Assert.Equal("Roadlike", s["v"].Message);
        }

        /// <summary>
        /// With S = 1 and no other inputs, one section is carried along the rail, giving a 0.5
        /// square tube.
        /// </summary>
        [Fact]
        public void VariableSweepWithOneSectionCarriesItAlongTheRail()
        {
            var s = new Script("v = GeometryVariableSweep", "v.C = line {0,0,0} {10,0,0}", "v.S = 1", "solve");
            Assert.Equal("0,-0.25,-0.25 - 10,0.25,0.25", Box(s, "v").ToString());
        }

        /// <summary>
        /// While R is true the output is empty. The first solve after R is cleared returns the
        /// start points unchanged. Each later solve moves every point one step: x grows by 0.1 from
        /// V and the points drop toward the mesh. The step count output reads 1.
        /// </summary>
        [Fact]
        public void MeshTravelerStepsOncePerSolutionTowardTheMesh()
        {
            var s = new Script("m = GeometryShellFromGrid", "m.P = {0,0,0}; {10,0,0} | {0,10,0}; {10,10,0}",
                "t = MeshTraveler", "t.P = {5,5,1}; {5,5,4}", "t.V = {0.1,0,0}", "t.M = m.G", "t.R = true", "solve");
            Assert.Empty(s.Values<Point3d>("t", 0));
            s.Then("t.R = false", "solve");
            Assert.Equal(new[] { new Point3d(5, 5, 1), new Point3d(5, 5, 4) }, s.Values<Point3d>("t", 0));
            s.Then("solve");
            Near(new Point3d(5.1, 5, 0.3), s.Values<Point3d>("t", 0)[0]);
            Near(new Point3d(5.1, 5, 4 - 0.7 * 2), s.Values<Point3d>("t", 0)[1]);
            Assert.Equal(1, s.Values<int>("t", 1)[0]);
        }

        /// <summary>
        /// A point already on the flat mesh moves only by V, so after one step it is at {5.1,5,0}
        /// with z unchanged.
        /// </summary>
        [Fact]
        public void MeshTravelerMovesAPointOnTheMeshAlongIt()
        {
            var s = new Script("m = GeometryShellFromGrid", "m.P = {0,0,0}; {10,0,0} | {0,10,0}; {10,10,0}",
                "t = MeshTraveler", "t.P = {5,5,0}", "t.V = {0.1,0,0}", "t.M = m.G", "t.R = true", "solve", "t.R = false", "solve", "solve");
            Assert.Equal(new Point3d(5.1, 5, 0), s.Values<Point3d>("t", 0)[0]);
        }

        /// <summary>
        /// After two steps the count is 2. A double-click at the component's pivot resets the point
        /// to {5,5,1} and the count to 0.
        /// </summary>
        [Fact]
        public void MeshTravelerStartsAgainOnADoubleClick()
        {
            var s = new Script("m = GeometryShellFromGrid", "m.P = {0,0,0}; {10,0,0} | {0,10,0}; {10,10,0}",
                "t = MeshTraveler", "t.P = {5,5,1}", "t.V = {0.1,0,0}", "t.M = m.G", "t.R = true", "solve", "t.R = false", "solve", "solve", "solve");
            Assert.Equal(2, s.Values<int>("t", 1)[0]);
            var pivot = s["t"].Attributes.Pivot;
            s.Then($"mouse t dbl {pivot.X} {pivot.Y}");
            Assert.Equal(new Point3d(5, 5, 1), s.Values<Point3d>("t", 0)[0]);
            Assert.Equal(0, s.Values<int>("t", 1)[0]);
        }
    }
}
