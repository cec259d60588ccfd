using System;
using System.Linq;
using Grasshopper.Kernel;
using Xunit;

namespace Heteroptera.Tests
{
    public class MathTests
    {
        [Fact]
        public void MinMaxTakesTheExtremesOfTheList()
        {
            var s = new Script("m = Extremums", "m.N = 3; 1; 2", "solve");
            Assert.Equal(new[] { "{0} 1" }, s.Out("m", "Min"));
            Assert.Equal(new[] { "{0} 3" }, s.Out("m", "Max"));
        }

        [Fact]
        public void ListNormalizerMapsTheTreeOrEachBranchToZeroOne()
        {
            var s = new Script("n = MathNormalizer", "n.N = 1; 2; 3 | 4; 5", "solve");
            Assert.Equal(new[] { "{0} 0; 0.25; 0.5", "{1} 0.75; 1" }, s.Out("n", "N"));
            s.Then("menu n Tree Normalizer");
            Assert.Equal(new[] { "{0} 0; 0.5; 1", "{1} 0; 1" }, s.Out("n", "N"));
            Assert.Equal("List", s["n"].Message);
        }

        [Theory]
        [InlineData(0, "Wrap", "0.3; 0.5")]
        [InlineData(1, "Ping-pong", "0.7; 0.5")]
        [InlineData(7, "Sinusoidal", "0.904508497187474; 0")]
        [InlineData(3, "Bound", "1; 0.5")]
        public void NumberLimiterLimitsByItsMode(int mode, string message, string expected)
        {
            var s = new Script("l = NumberLimiter", "l.N = 1.3; 0.5", "l.D = 0 To 1", $"l.M = {mode}", "solve");
            Assert.Equal(message, s["l"].Message);
            Assert.Equal(new[] { "{0} " + expected }, s.Out("l", "N"));
        }

        [Fact]
        public void NumberLimiterSurviveDropsWhatIsOutside()
        {
            var s = new Script("l = NumberLimiter", "l.N = 1.3; 0.5; -2", "l.M = -1", "solve");
            Assert.Equal("Survive", s["l"].Message);
            Assert.Equal(new[] { "{0} 0.5" }, s.Out("l", "N"));
        }

        [Fact]
        public void IntervalsSubtractCutsTheVoidsOut()
        {
            var s = new Script("d = SubtractIntervals", "d.D = 0 To 10", "d.V = 5 To 6; 2 To 3", "solve");
            Assert.Equal(new[] { "{0} 0 To 2; 3 To 5; 6 To 10" }, s.Out("d", "D"));
            s.Then("v = SubtractIntervals", "v.D = 0 To 1 | 0 To 5", "v.V = -1 To 2", "d.V = v.D", "u = UnionIntervals", "u.D = v.D", "solve");
            Assert.Equal(new[] { "{0} 0 To 10", "{1} 0 To 2; 5 To 10" }, s.Out("d", "D"));
            Assert.Equal(new[] { "{0} ", "{1} 2 To 5" }, s.Out("u", "D"));
        }

        [Fact]
        public void IntervalsUnionMergesOverlaps()
        {
            var s = new Script("d = UnionIntervals", "d.D = 5 To 6; 1 To 3; 2 To 0", "solve");
            Assert.Equal(new[] { "{0} 0 To 3; 5 To 6" }, s.Out("d", "D"));
        }

        [Fact]
        public void SymmetricDomainIsCentredOnTheBase()
        {
            var s = new Script("d = SymetricalDomain", "d.O = 1", "solve");
            Assert.Equal(new[] { "{0} -4 To 6" }, s.Out("d", "D"));
        }

        [Fact]
        public void SymmetricExpandGrowsBothEndsAndShrinksADecreasingDomain()
        {
            var s = new Script("d = SymetricalExtend", "d.D = 0 To 1; 1 To 0", "d.N = 0.5", "solve");
            Assert.Equal(new[] { "{0} -0.5 To 1.5; 1.5 To -0.5" }, s.Out("d", "D"));
        }

        [Fact]
        public void IntervalsIntersectKeepsTheCommonPartOrUnset()
        {
            var s = new Script("d = IntersectDomain", "d.D = 0 To 10; 2 To 12; 1 To 5 | 0 To 1; 2 To 3", "solve");
            var o = s.Out("d", "D");
            Assert.Equal("{0} 2 To 5", o[0]);
            Assert.StartsWith("{1} -1.2", o[1]);
        }

        [Fact]
        public void DomainExpandMovesEachEndByItsOwnAmount()
        {
            var s = new Script("d = IntervalExtend", "d.D = 0 To 1; 1 To 0", "d.A = 1", "d.B = 2", "solve");
            Assert.Equal(new[] { "{0} -1 To 3; 2 To -2" }, s.Out("d", "D"));
        }

        [Fact]
        public void InCommonNumbersNeedsTwoValues()
        {
            var s = new Script("c = Commonnumber", "c.N = 12; 18; 30 | 7", "solve");
            Assert.Equal(new[] { "{0} 6" }, s.Out("c", "GCD"));
            Assert.Equal(new[] { "{0} 180" }, s.Out("c", "LCM"));
            s.Then("c.N = 50000; 60000 | -4; 6", "solve");
            Assert.Equal(new[] { "{0} 300000", "{1} 12" }, s.Out("c", "LCM"));
        }

        [Fact]
        public void NumberGridPlacesNumbersInRowsOfS()
        {
            var s = new Script("g = MathGrider", "g.N = 4", "g.S = 3", "g.2 = 2", "solve");
            Assert.Equal(new[] { "{0} 0; 1; 2; 0" }, s.Out("g", "C"));
            Assert.Equal(new[] { "{0} 0; 0; 0; 1" }, s.Out("g", "R"));
            Assert.Equal(new[] { "{0} {0,0,0}; {2,0,0}; {4,0,0}; {0,1,0}" }, s.Out("g", "V"));
        }

        [Fact]
        public void WeightedAverageTakesTheMeanOfEachComponent()
        {
            var s = new Script("w = Maths_Generic_WeightedAverage", "w.I = {0,0,0}; {2,0,0}; {0,4,0}", "w.W = 1; 1; 2", "solve");
            Assert.Equal(new[] { "{0} {0.5,2,0}" }, s.Out("w", "AM"));
            Assert.Equal("Point", s["w"].Message);
        }

        [Fact]
        public void WeightedAverageAndInterpolatePlusTake2DDomains()
        {
            const string domains = "0 To 4 x 0 To 8; 4 To 8 x 4 To 8";
            var s = new Script("w = Maths_Generic_WeightedAverage", "w.I = " + domains, "w.W = 1; 3",
                "i = Math_InterpolatePlus", "i.D = " + domains, "i.t = 0.5", "menu i Linear Change", "solve");
            Assert.Equal(new[] { "{0} u:3 To 7 v:3 To 8" }, s.Out("w", "AM"));
            Assert.Equal(new[] { "{0} u:2 To 6 v:2 To 8" }, s.Out("i", "AM"));
        }

        [Theory]
        [InlineData("1; 2; 3", "1; 1", "You must supply equal amounts of weights and values")]
        [InlineData("1; 2", "1; -1", "The added weights of all values equals zero, this is not valid")]
        [InlineData("1; {1,2,3}", "1; 1", "Averaging requires lists of identical data types")]
        public void WeightedAverageWarnsOnWhatItCanNotAverage(string values, string weights, string warning)
        {
            var s = new Script("w = Maths_Generic_WeightedAverage", "w.I = " + values, "w.W = " + weights, "solve");
            Assert.Empty(s.Out("w", "AM"));
            Assert.Equal(new[] { warning }, s.Messages("w", GH_RuntimeMessageLevel.Warning));
        }

        [Theory]
        [InlineData("Cubic Smooth", "13.75")]
        [InlineData("Linear Change", "15")]
        [InlineData("Nearest Neighbour", "20")]
        [InlineData("Catmull Rom", "14.375")]
        public void InterpolatePlusInterpolatesAtTheFractionalIndex(string mode, string expected)
        {
            var s = new Script("i = Math_InterpolatePlus", "i.D = 0; 10; 20; 40", "i.t = 0.5", "menu i " + mode, "solve");
            Assert.Equal(new[] { "{0} " + expected }, s.Out("i", "AM"));
            Assert.Equal(mode + "\nInteger", s["i"].Message);
        }

        [Fact]
        public void InterpolatePlusTurnsVectorsThroughTheirAngles()
        {
            var s = new Script("i = Math_InterpolatePlus", "i.t = 0.5", "menu i Linear Change");
            s["i"].Params.Input[0].SetPersistentValues(new[] { new object[] { new Rhino.Geometry.Vector3d(2, 0, 0), new Rhino.Geometry.Vector3d(0, 2, 0) } });
            s.Then("solve");
            var v = (Rhino.Geometry.Vector3d)((Grasshopper.Kernel.Types.IGH_Goo)s["i"].Params.Output[0].VolatileData.get_Branch(0)[0]).ScriptVariable();
            Assert.Equal(2.0, v.Length, 6);
            Assert.Equal(1.4142, v.X, 4);
            Assert.Equal("Linear Change\nVector", s["i"].Message);
        }

        [Fact]
        public void NumbersBiaserFollowsTheConicCurveOrItsSymmetricalFold()
        {
            var s = new Script("b = CubicMapper", "b.x = 0; 0.5; 1", "b.t = 0.2", "solve");
            Assert.Equal(new[] { "{0} 0; 0.223016035051566; 1" }, s.Out("b", "V"));
            s.Then("menu b Symmetrical");
            Assert.Equal(new[] { "{0} 0; 0.5; 1" }, s.Out("b", "V"));
            Assert.Equal("Symmetric", s["b"].Message);
            s.Then("b.x = 3; 3", "solve");
            Assert.Equal(new[] { "{0} 3; 3" }, s.Out("b", "V"));
            s.Then("menu b Symmetrical", "b.x = -1; 0; 2", "b.I = 0 To 1", "solve");
            Assert.Equal(new[] { "{0} 0; 0; 1" }, s.Out("b", "V"));
        }

        [Fact]
        public void GraphMapperReadsTheCurveInItsBoundary()
        {
            var s = new Script("m = ExternalGraphMapper", "m.C = polyline {0,0,0} {1,1,0} {2,1,0}", "m.x = 0; 0.25; 0.5; 1", "solve", "preview m");
            Assert.Equal(new[] { "{0} 0; 0.5; 1; 1" }, s.Out("m", "N"));
            Assert.Contains("polygon Brown {0,0,0} {2,0,0} {2,1,0} {0,1,0} {0,0,0}", s.Printed.ToString());
            s.Then("menu m AutoDomain", "m.x = 2; 4; 6");
            s.Then("solve");
            Assert.Equal(new[] { "{0} 2; 6; 6" }, s.Out("m", "N"));
            Assert.Equal("Autofit", s["m"].Message);
        }

        [Fact]
        public void GraphMapperKeepsTheGraphEndsInItsBoundary()
        {
            var s = new Script("m = ExternalGraphMapper", "m.C = polyline {0,0,0} {2,4,0} {4,0,0}", "m.R = rect {-1,0,0} 6 4", "solve");
            Assert.Equal(new Rhino.Geometry.Point2d(1, 1), ((ExternalGraphMapper)s["m"]).Curvestack[0].Last());
        }

        [Fact]
        public void MapperAttributesDrawTheirGraphAboveTheComponent()
        {
            // the graph's own line crosses the middle column of the box: the cubic arc near its bottom, the diagonal at its middle
            foreach (var (component, input, line, row) in new[] { ("CubicMapper", "m.x = 0; 1", System.Drawing.Color.Maroon, 171), ("ExternalGraphMapper", "m.C = line {0,0,0} {1,1,0}", System.Drawing.Color.NavajoWhite, 140) })
            {
                var file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), component + ".png");
                var s = new Script("m = " + component, input, "solve", $"draw m {file}");
                var bounds = s["m"].Attributes.Bounds;
                using (var image = new System.Drawing.Bitmap(file))
                {
                    // the image starts 20 px left of and 200 px above the component; the graph box is 10..110 px above it
                    var rows = Enumerable.Range(93, 94).Where(y => Near(image.GetPixel((int)(20 + bounds.Width / 2), y), line)).ToList();
                    Assert.NotEmpty(rows);
                    Assert.InRange(rows.Average(), row - 2, row + 2);
                }
            }
        }
    
        private static bool Near(System.Drawing.Color a, System.Drawing.Color b) =>
            Math.Abs(a.R - b.R) < 40 && Math.Abs(a.G - b.G) < 40 && Math.Abs(a.B - b.B) < 40;
    }
}
