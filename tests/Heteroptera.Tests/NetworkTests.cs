/*
 * Drives the network-topology components through a Script host and checks their outputs as "{path}
 * item; item" strings from Out or as typed values. Each test declares components, sets inputs and
 * runs "solve"; Then appends more lines to the same host, so later lines change inputs and solve
 * again on the same components. Several tests build many copies of one component or repeat a call
 * in a loop, because region and chain order can vary between runs. A few tests construct netCore,
 * TCon and Interindex directly. The last test also reads the active Rhino document.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Xunit;

namespace Heteroptera.Tests
{
    public class NetworkTests
    {
        /// <summary>
        /// Branch i lists the neighbours of node i, so this is the square 0-1-2-3 plus the diagonal
        /// 0-2, which gives five connections and two triangles; SquarePoints places the four nodes
        /// on the unit square in the XY plane.
        /// </summary>
        private const string Square = "1; 2; 3 | 0; 2 | 0; 1; 3 | 0; 2";
        private const string SquarePoints = "{0,0,0}; {1,0,0}; {1,1,0}; {0,1,0}";

        [Fact]
        public void NetworkFromLinesSplitsCrossingLines()
        {
            // Two segments crossing at {1,0,0}: the crossing becomes a fifth node 4, and every
            // endpoint links only to it.
            var s = new Script("n = NetworkTopoNet", "n.L = line {0,0,0} {2,0,0}; line {1,-1,0} {1,1,0}", "solve");
            // Output 0 lists the neighbours of each node, output 1 the two end nodes of each of
            // the four split connections, and P keeps the input endpoints first with the crossing
            // point appended.
            Assert.Equal(new[] { "{0;0} 4", "{0;1} 4", "{0;2} 4", "{0;3} 4", "{0;4} 0; 1; 2; 3" }, s.Out("n", "0"));
            Assert.Equal(new[] { "{0;0} 0; 4", "{0;1} 1; 4", "{0;2} 2; 4", "{0;3} 3; 4" }, s.Out("n", "1"));
            Assert.Equal("{0} {0,0,0}; {2,0,0}; {1,-1,0}; {1,1,0}; {1,0,0}", s.Out("n", "P").Single());
        }

        [Fact]
        public void NetworkFromGeometryTabulatesABoxBrep()
        {
            var s = new Script("g = Network_FromGeometry", "g.G = box {0,0,0} {1,1,1}", "solve");
            // A box has 8 vertices, 12 edges and 6 faces.
            Assert.Equal(8, s.Out("g", "PP").Length);
            // The path "{0;i}" itself holds one ';', so 3 semicolons mean 3 items: each box vertex
            // has 3 neighbours, each edge borders 2 faces (CF) and each face touches 4 others
            // (FF).
            Assert.All(s.Out("g", "PP"), b => Assert.Equal(3, b.Split(';').Length - 1));
            Assert.Equal(12, s.Out("g", "CP").Length);
            Assert.All(s.Out("g", "CF"), b => Assert.Equal(2, b.Split(';').Length - 1));
            Assert.All(s.Out("g", "FF"), b => Assert.Equal(4, b.Split(';').Length - 1));
            // Geometry that is neither a mesh nor a brep must give exactly this error message.
            s.Then("g.G = {1,2,3}", "solve");
            Assert.Equal(new[] { "Input Mesh or Brep, you just used Point" }, s.Messages("g", Grasshopper.Kernel.GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void NetworkFromGeometryTabulatesAMesh()
        {
            // A 2x2 point grid becomes a one-face mesh whose vertices are numbered 0,1 along the
            // first row and 2,3 along the second.
            var s = new Script("m = GeometryShellFromGrid", "m.P = {0,0,0}; {1,0,0} | {0,1,0}; {1,1,0}", "g = Network_FromGeometry", "g.G = m.0", "solve");
            Assert.Equal(new[] { "{0;0} 1; 2", "{0;1} 0; 3", "{0;2} 3; 0", "{0;3} 1; 2" }, s.Out("g", "PP"));
            Assert.Equal(new[] { "{0;0} 0; 1", "{0;1} 1; 3", "{0;2} 3; 2", "{0;3} 2; 0" }, s.Out("g", "CP"));
            // The face corners run 0, 1, 3, 2, going around the quad rather than in row order.
            Assert.Equal(new[] { "{0;0} 0; 1; 3; 2" }, s.Out("g", "FP"));
            // A lone face has no neighbours, so its branch is empty and Out leaves only the path
            // and a trailing space.
            Assert.Equal(new[] { "{0;0} " }, s.Out("g", "FF"));
        }

        [Fact]
        public void RebuildNetworkMergesCurveEndsAndDrawsItsPicture()
        {
            var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "heteroptera-rnet.png");
            // Three segments whose ends coincide must be merged into three shared nodes; "draw"
            // writes the component's picture to a file in the temp folder and prints its layout.
            var s = new Script("r = NetworkAnalyzeTopology", "r.C = line {0,0,0} {1,0,0}; line {1,0,0} {0,1,0}; line {0,1,0} {0,0,0}", "solve", $"draw r {file}");
            Assert.Equal(new[] { "{0} 1; 2", "{1} 0; 2", "{2} 0; 1" }, s.Out("r", "0"));
            // Output 2 lists the same neighbours as output 0 but in another order per node.
            Assert.Equal(new[] { "{0} 2; 1", "{1} 2; 0", "{2} 1; 0" }, s.Out("r", "2"));
            Assert.IsType<TopoAnaAtt>(s["r"].Attributes);
            // This checks the layout the custom attributes report: position, size and pivot.
            Assert.Contains("draw r: 60,100 205x100 pivot 100,100", s.Printed.ToString());
        }

        [Fact]
        public void PerceptiveRegionsDropTheLargestAndRenumberTheRest()
        {
            // With no N set, the square gives three regions: the two triangles and the outline.
            var s = new Script("g = NetworkRegion", "g.0 = " + Square, "g.P = " + SquarePoints, "solve");
            Assert.Equal(3, s.Out("g", "2").Length);
            // N = 0 drops the largest region; the remaining regions then go to the explode
            // component.
            s.Then("g.N = 0", "x = Network_RegionExplode", "x.R = g.R", "solve");
            Assert.Equal("Planar -CX", s["g"].Message);
            Assert.Equal(2, s.Out("g", "P").Single().Split(';').Length);
            // region order is random: the diagonal (connection 1) lies between both, every other edge on one, ids 0 and 1 only
            var cr = s.Out("x", "CR").Select(b => b.Substring(b.IndexOf(' ') + 1).Split(';').Select(int.Parse).ToList()).ToList();
            // Connections are numbered in the order of the Square string: 0-1, 0-2, 0-3, 1-2, 2-3.
            // So connection 1 is the diagonal and is the only one shared by both triangles.
            Assert.Equal(new[] { 1, 2, 1, 1, 1 }, cr.Select(r => r.Count));
            Assert.All(cr.SelectMany(r => r), id => Assert.InRange(id, 0, 1));
            // T gives the same per-connection region counts as a single branch.
            Assert.Equal(new[] { "{0} 1; 2; 1; 1; 1" }, s.Out("x", "T"));
        }

        [Fact]
        public void PerceptiveRegionsFitTheirPlaneWithoutABaseAndFilterOnlyWhatTheyFound()
        {
            // the square stands in the XZ plane: the fitted plane finds its two triangles and its outline every time
            var s = new Script();
            // Ten separate components make an order-dependent failure likely to show in at least
            // one of them.
            for (var i = 0; i < 10; i++) s.Then($"v{i} = NetworkRegion", $"v{i}.0 = " + Square, $"v{i}.P = {{0,0,0}}; {{1,0,0}}; {{1,0,1}}; {{0,0,1}}");
            s.Then("solve");
            // Sorted by size, each must give two triangles of 3 nodes and one outline of 4.
            for (var i = 0; i < 10; i++) Assert.Equal(new[] { 3, 3, 4 }, s.Out("v" + i, "2").Select(b => b.Split(';').Length).OrderBy(n => n));
            // N = -1 must keep all three regions, including the largest.
            s.Then("g = NetworkRegion", "g.0 = " + Square, "g.P = " + SquarePoints, "g.N = -1", "solve");
            Assert.Equal(3, s.Out("g", "2").Length);
            // A single connection between two nodes encloses nothing, so there must be no region
            // and no error.
            s.Then("g.0 = 1 | 0", "g.P = {0,0,0}; {1,0,0}", "g.N = 0", "solve");
            Assert.Empty(s.Out("g", "2"));
            Assert.Empty(s.Messages("g", Grasshopper.Kernel.GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void NetCoreKeepsItsConnectionsNodesAndRegions()
        {
            var p = new List<Point3d> { new Point3d(0, 0, 1), new Point3d(1, 0, 0), new Point3d(2, 0, 1) };
            // Two connections given as TCon objects must both be stored in Ct.
            Assert.Equal(2, new netCore(new List<netCore.TCon> { new netCore.TCon(-1, 0, 1), new netCore.TCon(-1, 1, 2) }, p).Ct.Count);
            // heights out of order: the low middle node (level 0) links both high ends
            var pit = new netCore(new List<List<int>> { new List<int> { 1 }, new List<int> { 0, 2 }, new List<int> { 1 } }, p).GetPIT();
            Assert.Equal("1;0, 1;1", string.Join(", ", pit.get_Branch(new Grasshopper.Kernel.Data.GH_Path(0, 0)).Cast<object>()));
            // A 3x3 grid of nodes given as neighbour arrays, with node i at row i/3, column i%3;
            // it has four square cells.
            var grid = new netCore(new[] { new[] { 1, 3 }, new[] { 0, 2, 4 }, new[] { 1, 5 }, new[] { 0, 4, 6 }, new[] { 1, 3, 5, 7 }, new[] { 2, 4, 8 }, new[] { 3, 7 }, new[] { 4, 6, 8 }, new[] { 5, 7 } });
            var cells = grid.RegionTopolic(4);
            // Each region must equal itself and belong to its own continent.
            Assert.All(cells, r => Assert.True(r.Equals(r) && r.Continent.Contains(r)));
            // Concatenating the cells with themselves and calling Distinct must leave 4, so equal
            // regions must also hash alike.
            Assert.Equal(4, cells.Concat(cells).Distinct().Count());
            // a square with both diagonals: a region that meets halves of another joins its continent without emptying it
            var square = new List<Point3d> { new Point3d(0, 0, 0), new Point3d(1, 0, 0), new Point3d(1, 1, 0), new Point3d(0, 1, 0) };
            // A square with both diagonals links every node to every other; the loop runs 20 times
            // because the sorted result can vary between runs.
            for (var i = 0; i < 20; i++)
                Assert.DoesNotContain(new netCore(new[] { new[] { 1, 2, 3 }, new[] { 0, 2, 3 }, new[] { 0, 1, 3 }, new[] { 0, 1, 2 } })
                    .RegionsSorted(12, Plane.WorldXY, square, netCore.AngelSortType.Flat), r => r.Continent.Empty);
        }

        [Fact]
        public void OlderConnectionsAndIndicesCompareAlikeBothWays()
        {
            var c = new TCon(1, 2);
            // A connection and its reverse must differ under ==, and != must agree with that.
            Assert.False(c == c.Reverse());
            Assert.True(c != c.Reverse());
            // The less-than operator is strict, so equal pairs are not less; with equal first
            // values the second decides.
            Assert.False(new Interindex(1, 2) < new Interindex(1, 2));
            Assert.True(new Interindex(1, 2) < new Interindex(1, 3));
        }

        [Fact]
        public void TopologicRegionsFindEveryCellOfAGrid()
        {
            // The same 3x3 grid as the direct netCore test, but each node lists its neighbours in
            // a different order.
            const string grid = "1; 3 | 2; 0; 4 | 1; 5 | 4; 6; 0 | 5; 3; 7; 1 | 4; 8; 2 | 7; 3 | 8; 6; 4 | 7; 5";
            var s = new Script();
            // Forty copies make an order-dependent miss likely to show; every copy must find all
            // four cells.
            for (var i = 0; i < 40; i++) s.Then($"t{i} = NetworkToporegion", $"t{i}.0 = {grid}", $"t{i}.N = 4");
            s.Then("solve");
            for (var i = 0; i < 40; i++) Assert.Equal(4, s.Out("t" + i, "0").Length);
        }

        [Fact]
        public void RegionTopologyGivesTheRegionsOfAnEdgeAndItsNeighbours()
        {
            var s = new Script("t = NetworkToporegion", "t.0 = " + Square, "x = Network_RegionExplode", "x.R = t.R", "solve");
            // Unlike NetworkRegion, this component gives only the two triangles from the Square
            // and not the outline.
            Assert.Equal(2, s.Out("t", "0").Length);
            // The per-connection region counts match the perceptive result: only the diagonal lies
            // in two regions.
            Assert.Equal(new[] { "{0} 1; 2; 1; 1; 1" }, s.Out("x", "T"));
            Assert.Equal(2, s.Out("x", "RR").Length);
        }

        [Fact]
        public void EmbodyDrawsLinesOrClosedPolylines()
        {
            var s = new Script("e = Network_PolylineEmbody", "e.i = 0; 1 | 1; 2", "e.P = {0,0,0}; {1,0,0}; {1,1,0}", "solve");
            // Index pairs become straight curves of length 1 between the listed points.
            Assert.Equal(new[] { "{0} Curve {0,0,0} .. {1,0,0} L=1; Curve {1,0,0} .. {1,1,0} L=1" }, s.Out("e", "C"));
            s.Then("e.i = 0; 1; 2", "solve");
            // Three indices become one closed polyline: 1 + 1 + √2 ≈ 3.4142, starting and ending
            // at {0,0,0}.
            Assert.Equal(new[] { "{0} Curve {0,0,0} .. {0,0,0} L=3.4142" }, s.Out("e", "C"));
        }

        [Fact]
        public void EmbodyPicksLineOrPolylineByEachGroupsOwnChains()
        {
            // Chains from node 0 up to depth 2 go straight into the embody component, one branch
            // of chains per depth.
            var s = new Script("x = Network_SpaceSyntax", "x.0 = " + Square, "x.I = 0", "x.D = 2",
                "e = Network_PolylineEmbody", "e.i = x.NS", "e.P = " + SquarePoints, "solve");
            // The depth-2 branch holds four three-node chains, each closing into a triangle of the
            // square of length 2 + √2.
            Assert.Equal("{2} " + string.Join("; ", Enumerable.Repeat("Curve {0,0,0} .. {0,0,0} L=3.4142", 4)), s.Out("e", "C")[1]);
            // three groups of chains and two point branches: the last group takes the last points
            s.Then("x.D = 3", "e.P = " + SquarePoints + " | {0,0,5}; {1,0,5}; {1,1,5}; {0,1,5}", "solve");
            Assert.Equal(3, s.Out("e", "C").Length);
            Assert.StartsWith("{3} Curve {0,0,5}", s.Out("e", "C")[2]);
        }

        [Fact]
        public void SpaceSyntaxListsTheChainsOfEachDepth()
        {
            // Here the Square has no diagonal: the four nodes form a plain cycle 0-1-2-3-0,
            // searched from node 0 to depth 2.
            var s = new Script("x = Network_SpaceSyntax", "x.0 = 1; 3 | 0; 2 | 1; 3 | 0; 2", "x.I = 0", "x.D = 2", "solve");
            // the chains of one depth come in random order
            string[] Chains(string output) => s.Out("x", output).Select(b => b.Substring(1, 1) + ":" + b.Substring(b.IndexOf(' ') + 1)).OrderBy(c => c).ToArray();
            // Chains keeps the depth digit of paths such as "{1}" and sorts, so order no longer
            // matters. Connections are numbered 0-1, 0-3, 1-2, 2-3, so the depth-2 connection
            // chain "0; 2" is 0-1 then 1-2, matching node chain 0; 1; 2.
            Assert.Equal(new[] { "1:0; 1", "1:0; 3", "2:0; 1; 2", "2:0; 3; 2" }, Chains("NS"));
            Assert.Equal(new[] { "1:0", "1:1", "2:0; 2", "2:1; 3" }, Chains("CS"));
        }

        [Fact]
        public void PathFinderWalksAlongTheCurve()
        {
            var s = new Script("p = NetworkPathFinder", "p.P = {0,0,0}; {1,0,0}; {2,0,0}; {1,1,0}", "p.1 = 1; 3 | 0; 2 | 1 | 0",
                "p.C = line {0,0,0} {2,0,0}", "solve");
            // Node 3 is linked but lies off the curve, so the walk keeps to 0, 1 and 2.
            Assert.Equal(new[] { "{0} 0; 1; 2" }, s.Out("p", "I"));
            // the end is out of reach: the walk stops where no link is left and keeps what it walked
            s.Then("p.P = {0,0,0}; {1,0,0}; {5,0,0}", "p.1 = 1 | 0", "p.C = line {0,0,0} {5,0,0}", "solve");
            Assert.Equal(new[] { "{0} 0" }, s.Out("p", "I"));
        }

        [Fact]
        public void GeometricRegionFindsTheInnerFaces()
        {
            // A unit square split by a middle line must give two closed inner faces, each of
            // perimeter 1 + 0.5 + 1 + 0.5 = 3.
            var s = new Script("g = GeometryRegion", "g.C = line {0,0,0} {1,0,0}; line {1,0,0} {1,1,0}; line {1,1,0} {0,1,0}; line {0,1,0} {0,0,0}; line {0,0.5,0} {1,0.5,0}", "solve");
            var regions = s.Values<Rhino.Geometry.Curve>("g", 0);
            Assert.Equal(2, regions.Length);
            Assert.All(regions, c => Assert.True(c.IsClosed));
            Assert.All(regions, c => Assert.Equal(3, c.GetLength(), 6));
        }
    
        [Fact]
        public void PointEnumeratorNumbersThePointsAndBakesTheirDots()
        {
            // The preview prints one dot per point, and the Bake menu item adds them to the active
            // document.
            var s = new Script("e = NetworkPointNumber", "e.P = {0,0,0}; {1,0,0}; {2,0,0}", "solve", "preview e", "menu e Bake");
            Assert.Equal(new[] { "{0} 0; 1; 2" }, s.Out("e", "N"));
            Assert.Contains("dot \"1\" Black text White {1,0,0}", s.Printed.ToString());
            // Baking must add exactly three TextDot objects to the active document.
            Assert.Equal(3, Rhino.RhinoDoc.ActiveDoc.Objects.Count(o => o.Geometry is Rhino.Geometry.TextDot));
            // A copy keeps working on its own input: one point gives the single number 0.
            s.Then("copy e e2", "e2.P = {0,0,0}", "solve");
            Assert.Equal(new[] { "{0} 0" }, s.Out("e2", "N"));
        }
    }
}
