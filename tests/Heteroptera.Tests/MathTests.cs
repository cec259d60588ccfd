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
        }

        [Fact]
        public void NumberGridPlacesNumbersInRowsOfS()
        {
            var s = new Script("g = MathGrider", "g.N = 4", "g.S = 3", "g.2 = 2", "solve");
            Assert.Equal(new[] { "{0} 0; 1; 2; 0" }, s.Out("g", "C"));
            Assert.Equal(new[] { "{0} 0; 0; 0; 1" }, s.Out("g", "R"));
            Assert.Equal(new[] { "{0} {0,0,0}; {2,0,0}; {4,0,0}; {0,1,0}" }, s.Out("g", "V"));
        }
    }
}
