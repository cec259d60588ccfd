using System.IO;
using Grasshopper.Kernel;
using Xunit;

namespace Heteroptera.Tests
{
    /// <summary>The rules the jobs rest on: data matching, wires, casting, missing input, copy and drawing.</summary>
    public class HostTests
    {
        [Fact]
        public void ThePluginLoadsWithItsInfoAndEveryObject()
        {
            var printed = new StringWriter();
            new Example.ScriptHost(printed).PrintInfo();
            var lines = printed.ToString().Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("Heteroptera 1.0.0.0", lines[0]);
            Assert.StartsWith("Heteroptera is a plug-in for grasshopper", lines[1]);
            Assert.Equal("142 objects loaded", lines[3]);
        }

        [Fact]
        public void ItemInputsMatchTheLongestListAndBranchesByIndex()
        {
            var s = new Script("d = SymetricalDomain", "d.X = 2; 4 | 6", "d.O = 1", "solve");
            Assert.Equal(new[] { "{0} 0 To 2; -1 To 3", "{1} -2 To 4" }, s.Out("d", "D"));
        }

        [Fact]
        public void ListOutputsOfAnItemIterationGoToTheirOwnPaths()
        {
            var s = new Script("g = MathGrider", "g.N = 1; 2", "solve");
            Assert.Equal(new[] { "{0;0} 0", "{0;1} 0; 1" }, s.Out("g", "C"));
        }

        [Fact]
        public void WiredOutputsFeedTheNextComponent()
        {
            var s = new Script("d = SymetricalDomain", "e = SymetricalExtend", "e.D = d.D", "e.N = 1", "solve");
            Assert.Equal(new[] { "{0} -6 To 6" }, s.Out("e", "D"));
        }

        [Fact]
        public void AMissingInputWarnsAndSolvesNothing()
        {
            var s = new Script("m = Extremums", "solve");
            Assert.Empty(s.Out("m", "Min"));
            Assert.Equal(new[] { "Input parameter N failed to collect data" }, s.Messages("m", GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void ValuesThatDoNotCastAreRefused()
        {
            Assert.Throws<Example.ScriptException>(() => new Script("m = Extremums", "m.N = abc"));
            Assert.Throws<Example.ScriptException>(() => new Script("m = Extremums", "m.N = abc def"));
        }

        [Fact]
        public void ACopyKeepsTheMenuSettings()
        {
            var s = new Script("n = MathNormalizer", "menu n Tree Normalizer", "copy n c", "c.N = 1; 3 | 5", "solve");
            Assert.Equal("List", s["c"].Message);
            Assert.Equal(new[] { "{0} 0; 1", "{1} 0" }, s.Out("c", "N"));
        }

        [Fact]
        public void DrawRendersTheAttributesToAPng()
        {
            var file = Path.Combine(Path.GetTempPath(), "heteroptera-draw.png");
            var s = new Script("l = NumberLimiter", "solve", $"draw l {file}");
            Assert.True(new FileInfo(file).Length > 0);
            Assert.Contains("draw l: 32,70 136x60 pivot 100,100", s.Printed.ToString());
        }
    }
}
