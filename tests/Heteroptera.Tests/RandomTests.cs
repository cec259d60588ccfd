/*
 * Checks the random and noise components through a Script host: counts, value ranges,
 * repeatability with a seed and change without one. Menu commands switch a component's mode and
 * solve it again, so several tests read new values without a further "solve". Timer-driven
 * components are checked through the host document's ScheduleDelay. SimplexNoise is also tested
 * directly for range, smoothness and seeding.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;

namespace Heteroptera.Tests
{
    public class RandomTests
    {
        [Fact]
        public void RandomGivesNValuesInTheRangeOfItsMode()
        {
            // With no mode chosen from the menu, the N values must lie in 0 to 1.
            var s = new Script("r = Randomx", "r.N = 50", "solve");
            Assert.All(s.Values<double>("r", 0), v => Assert.InRange(v, 0, 1));
            Assert.Equal(50, s.Values<double>("r", 0).Length);
            // Choosing this menu item solves again, so the values read next already use the -1 to
            // 1 range.
            s.Then("menu r Standard [-1 to 1]");
            // At least one of 50 values must be negative, which fails only with negligible odds if
            // the new range is used.
            Assert.Contains(s.Values<double>("r", 0), v => v < 0);
            Assert.All(s.Values<double>("r", 0), v => Assert.InRange(v, -1, 1));
            // N = 0 gives an empty output.
            s.Then("r.N = 0", "solve");
            Assert.Empty(s.Values<double>("r", 0));
        }

        [Fact]
        public void RandomComponentsAtOtherPlacesGiveOtherValues()
        {
            var s = new Script("a = Randomx", "b = Randomx", "solve");
            // Two unseeded components in one solve must not give the same list.
            Assert.NotEqual(s.Values<double>("a", 0), s.Values<double>("b", 0));
        }

        [Fact]
        public void RandomizeNumbersStaysWithinTheRatioAndRepeatsWithASeed()
        {
            // Ratio 0.2 lets each number move up to 20 % either way: 10 stays within 8 to 12 and
            // 20 within 16 to 24.
            var s = new Script("r = RandomRandomize", "r.N = 10; 20", "r.R = 0.2", "r.S = 1", "solve");
            var first = s.Values<double>("r", 0);
            Assert.InRange(first[0], 8, 12);
            Assert.InRange(first[1], 16, 24);
            // With seed 1 a new solve must repeat the list exactly.
            s.Then("solve");
            Assert.Equal(first, s.Values<double>("r", 0));
        }

        [Fact]
        public void RandomVectorLengthsLieInTheDomainAndADoubleClickRefreshes()
        {
            // No "solve" here: the Planar menu item triggers the solution, and Planar keeps every
            // Z at 0.
            var s = new Script("v = RandomVector", "v.N = 20", "v.L = 1 To 5", "menu v Planar");
            var first = s.Values<Vector3d>("v", 0);
            Assert.Equal(20, first.Length);
            Assert.All(first, v => Assert.InRange(v.Length, 1, 5));
            Assert.All(first, v => Assert.Equal(0, v.Z));
            var pivot = s["v"].Attributes.Pivot;
            // A double-click at the pivot must draw a fresh set of vectors.
            s.Then($"mouse v dbl {pivot.X} {pivot.Y}");
            Assert.NotEqual(first, s.Values<Vector3d>("v", 0));
        }

        [Fact]
        public void RandomPlaneIsAnOrthonormalFrameAtThePoint()
        {
            // The plane must sit at the given point with perpendicular X and Y axes and a unit Z
            // axis.
            var p = new Script("p = Random_Plane", "p.P = {1,2,3}", "solve").Values<Plane>("p", 0).Single();
            Assert.Equal(new Point3d(1, 2, 3), p.Origin);
            Assert.Equal(0, p.XAxis * p.YAxis, 9);
            Assert.Equal(1, p.ZAxis.Length, 9);
        }

        [Fact]
        public void SimplexNoiseIsSmoothSeededAndAboutPlusMinusOne()
        {
            var a = new SimplexNoise(1);
            var b = new SimplexNoise(2);
            // Four hundred samples along a straight line through 3D noise space.
            var values = Enumerable.Range(0, 400).Select(i => a.Evaluate(i * 0.37, i * 0.11, i * 0.05)).ToList();
            Assert.All(values, v => Assert.InRange(v, -1.1, 1.1));
            // The spread of more than 0.8 rules out a flat or nearly constant output.
            Assert.True(values.Max() - values.Min() > 0.8);
            // A step of 0.001 may change the 2D value by less than 0.02, which holds only for
            // smooth noise.
            Assert.True(Math.Abs(a.Evaluate(1.3, 2.1) - a.Evaluate(1.301, 2.1)) < 0.02);
            Assert.NotEqual(a.Evaluate(1.3, 2.1, 0.4, 0.9), b.Evaluate(1.3, 2.1, 0.4, 0.9));
            // Seeds 1 and 2 must differ in 4D, and a new instance with seed 1 must repeat the
            // value.
            Assert.Equal(a.Evaluate(1.3, 2.1, 0.4, 0.9), new SimplexNoise(1).Evaluate(1.3, 2.1, 0.4, 0.9));
        }

        [Fact]
        public void SimplexNoiseComponentRepeatsAndSkipsATinyScale()
        {
            // Inputs 0 and 1 are set by index; with them the output is a single value in -1 to 1.
            var s = new Script("n = Random_SimplexNoise", "n.0 = 0.5", "n.1 = 0.25", "solve");
            var first = s.Values<double>("n", 0).Single();
            Assert.InRange(first, -1, 1);
            s.Then("solve");
            Assert.Equal(first, s.Values<double>("n", 0).Single());
            // A scale of 0 gives no value at all.
            s.Then("n.S = 0", "solve");
            Assert.Empty(s.Values<double>("n", 0));
        }

        [Fact]
        public void SeedGeneratorGivesNewSeedsEachSolve()
        {
            // Three seeds, each non-negative.
            var s = new Script("g = SeedGeen", "g.N = 3", "solve");
            var first = s.Values<int>("g", 0);
            Assert.Equal(3, first.Length);
            Assert.All(first, v => Assert.True(v >= 0));
            s.Then("solve");
            // A plain re-solve must give different seeds.
            Assert.NotEqual(first, s.Values<int>("g", 0));
        }

        [Fact]
        public void WanderingVectorDriftsEachTimerTick()
        {
            var s = new Script("w = WanderingVector", "w.N = 3", "solve");
            // After a solve the component has scheduled the next one 32 ms later, so it keeps
            // drifting on its own.
            Assert.Equal(32, s.Host.Document.ScheduleDelay);
            var first = s.Values<Vector3d>("w", 0);
            // "solve 3" runs further solutions; three vectors must stay and their values must
            // change.
            s.Then("solve 3");
            var later = s.Values<Vector3d>("w", 0);
            Assert.Equal(3, later.Length);
            Assert.NotEqual(first, later);
            // Turning the engine off removes the scheduled solution (delay -1); the 2D mode shows
            // in the message.
            s.Then("menu w Self-Engine off", "menu w 2D Vetors", "solve 3");
            Assert.Equal(-1, s.Host.Document.ScheduleDelay);
            Assert.Equal("2D", s["w"].Message);
            // The mode must survive a copy of the component.
            s.Then("copy w c");
            Assert.Equal("2D", s["c"].Message);
        }

        [Fact]
        public void PossibilityByValueKeepsTheHighValues()
        {
            // R = 0 and threshold 3 over values 0, 5 and 10 must keep only "c"; output 1 flags
            // which items stayed.
            var s = new Script("p = RandomPossibleVal", "p.D = a; b; c", "p.V = 0; 5; 10", "p.R = 0", "p.3 = 3", "solve");
            Assert.Equal(new[] { "c" }, s.Values<string>("p", 0));
            Assert.Equal(new[] { false, false, true }, s.Values<bool>("p", 1));
            // A fourth data item with no value beside it must not change the result.
            s.Then("p.D = a; b; c; d", "solve");
            Assert.Equal(new[] { "c" }, s.Values<string>("p", 0));
        }

        [Fact]
        public void NoiseOscillatorStartsNearMinusTwoAndStaysWithinTwo()
        {
            // With the engine off each "solve" advances one step; the first values start between
            // -2 and -1.5.
            var s = new Script("n = NoiseOscilator", "n.N = 3", "menu n Self-Engine off", "solve");
            Assert.All(s.Values<double>("n", 0), v => Assert.InRange(v, -2, -1.5));
            // Fifty more steps must keep every value within ±2.
            for (var i = 0; i < 50; i++) s.Then("solve");
            Assert.All(s.Values<double>("n", 0), v => Assert.InRange(v, -2, 2));
        }

        [Fact]
        public void PointEmitterBiasesTheDistanceByItsTendency()
        {
            // Mean emits 200 seeded points for one tendency and averages their distances from the
            // origin, checking each lies in 2 to 10.
            double Mean(string t)
            {
                var s = new Script("e = PointEmitter", "e.N = 200", "e.S = 1", "e.T = " + t, "solve");
                var d = s.Values<Point3d>("e", 0).Select(p => p.DistanceTo(Point3d.Origin)).ToList();
                Assert.All(d, x => Assert.InRange(x, 2 - 1e-9, 10 + 1e-9));
                return d.Average();
            }
            // A higher tendency must push the average distance outward.
            Assert.True(Mean("0.25") < Mean("0.5"));
            Assert.True(Mean("0.5") < Mean("0.75"));
        }

        [Fact]
        public void RandomPositionFillsTheRectangleAndTheHeight()
        {
            // Z = 2 gives heights from -1 to 1, centred on zero, while X and Y stay within 5 by
            // 10.
            var s = new Script("p = RandomPosition", "p.N = 20", "p.Z = 2", "solve");
            Assert.All(s.Values<Point3d>("p", 0), p =>
            {
                Assert.InRange(p.X, 0, 5);
                Assert.InRange(p.Y, 0, 10);
                Assert.InRange(p.Z, -1, 1);
            });
            // Output 2 holds one number per point.
            Assert.Equal(20, s.Values<double>("p", 2).Length);
        }

        [Fact]
        public void PossibilityByAttractorKeepsThePointsNearIt()
        {
            // With R = 0 and threshold 0.5, only the point at the attractor stays; the one 10
            // units away is flagged false.
            var s = new Script("p = RandomPossibleAtt", "p.0 = {0,0,0}; {10,0,0}", "p.J = {0,0,0}", "p.R = 0", "p.3 = 0.5", "solve");
            Assert.Equal(new[] { Point3d.Origin }, s.Values<Point3d>("p", 0));
            Assert.Equal(new[] { true, false }, s.Values<bool>("p", 1));
        }

        [Fact]
        public void GaussianRandomHasTheMeanAndSigmaAndRefusesAZeroSigma()
        {
            // 2001 samples with mean 5, sigma input 2 and seed input 3 = 1.
            var s = new Script("g = Random_Gaussian", "g.N = 2001", "g.M = 5", "g.2 = 2", "g.3 = 1", "solve");
            var v = s.Values<double>("g", 0);
            Assert.InRange(v.Average(), 4.8, 5.2);
            // The root-mean-square distance from 5 estimates the sigma and must lie within 10 % of
            // 2.
            Assert.InRange(Math.Sqrt(v.Select(x => (x - 5) * (x - 5)).Average()), 1.8, 2.2);
            s.Then("solve");
            // The seed makes a re-solve repeat the samples exactly.
            Assert.Equal(v, s.Values<double>("g", 0));
            // A sigma of 0 must raise an error.
            s.Then("g.2 = 0", "solve");
            Assert.NotEmpty(s.Messages("g", GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void SimplexVectorsAndTheirColours()
        {
            var s = new Script("v = Random_SimplexVector", "v.P = {0.3,0.2,0}; {1.7,0.4,0}", "solve");
            Assert.Equal(2, s.Values<Vector3d>("v", 0).Length);
            var v = s.Values<Vector3d>("v", 0)[1];
            var c = s.Values<System.Drawing.Color>("v", 1)[1];
            // The red channel follows the X component: (x + 1) · 127, clamped to 0–255, so x = 0
            // gives 127 and x = -1 gives 0.
            Assert.Equal(Math.Min(Math.Max((int)((v.X + 1) * 127), 0), 255), c.R);
            // A scale of 0 again gives nothing.
            s.Then("v.S = 0", "solve");
            Assert.Empty(s.Values<Vector3d>("v", 0));
        }

        [Fact]
        public void CurveEmitterScattersAroundTheCurve()
        {
            // The Perpendicular menu item solves the component; 30 points are scattered 1 to 2
            // units away from the segment.
            var s = new Script("c = RandomCurveEmiiter", "c.C = line {0,0,0} {10,0,0}", "c.R = 1 To 2", "c.N = 30", "c.S = 1", "menu c Perpendicular");
            var line = new Line(Point3d.Origin, new Point3d(10, 0, 0));
            Assert.Equal(30, s.Values<Point3d>("c", 0).Length);
            Assert.All(s.Values<Point3d>("c", 0), p =>
            {
                // Distance to the infinite line plus X inside 0–10 means every point lies beside
                // the segment, not past its ends.
                Assert.InRange(line.DistanceTo(p, false), 1 - 1e-6, 2 + 1e-6);
                Assert.InRange(p.X, 0, 10);
            });
            // The mode appears in the message.
            Assert.Equal("Perp-Spatial", s["c"].Message);
        }

        [Fact]
        public void RandomDirectionsAreUnitVectors()
        {
            var s = new Script("d = RandomDirection", "d.N = 10", "solve");
            Assert.Equal(10, s.Values<Vector3d>("d", 0).Length);
            // Every direction must have length 1 to nine decimals.
            Assert.All(s.Values<Vector3d>("d", 0), v => Assert.Equal(1, v.Length, 9));
        }
    }
}
