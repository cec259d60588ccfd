/*
 * Checks the animation components, which keep state from one solve to the next. The tests solve
 * the same definition again and again and read an output after every solve. Covered are the oil
 * can's drop modes, reset and drop switch, the tap buffer, the time shifter, the toggle, the
 * trailer, and the number and vector buffers with their resets. Glitch reduction is covered too,
 * along with the two capture components, which write images into a fresh temporary folder and, for
 * the baked one, objects into the Rhino document.
 */
using System;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Xunit;

namespace Heteroptera.Tests
{
    public class AnimTests
    {
        /// <summary>
        /// Solves before each reading, so the first entry already follows one solve. Each reading
        /// joins the output's items with semicolons.
        /// </summary>
        private static string[] Steps(Script s, string name, int output, int solves)
        {
            var result = new string[solves];
            for (var i = 0; i < solves; i++)
            {
                s.Then("solve");
                result[i] = string.Join(";", s.Values<object>(name, output));
            }
            return result;
        }

        [Theory]
        [InlineData(0, "a,b,c,a,b")]
        [InlineData(1, "a,b,c,b,a")]
        [InlineData(2, "a,b,c,,")]
        [InlineData(3, "a,b,c,c,c")]
        public void OilCanDropsOneItemEachSolve(int mode, string drops)
        {
            // Mode 0 loops, 1 turns back at the end, 2 drops nothing once the list is spent, and 3
            // keeps dropping the last item.
            var s = new Script("o = AnimOilCan", "o.L = a; b; c", $"o.M = {mode}");
            Assert.Equal(drops.Split(','), Steps(s, "o", 0, 5));
        }

        [Fact]
        public void OilCanStartsAgainAtTheFirstItemAfterAReset()
        {
            // Two solves drop a and b, and the solve with R true resets. So the next two drops
            // start again at a.
            var s = new Script("o = AnimOilCan", "o.L = a; b; c", "solve", "solve", "o.R = true", "solve", "o.R = false");
            Assert.Equal(new[] { "a", "b" }, Steps(s, "o", 0, 2));
        }

        [Fact]
        public void OilCanDropsNothingUntilTheFirstDrop()
        {
            // With D false the component neither errors nor drops anything, and drops begin at a
            // once D turns true.
            var s = new Script("o = AnimOilCan", "o.L = a; b; c", "o.D = false", "solve");
            Assert.Empty(s.Messages("o", Grasshopper.Kernel.GH_RuntimeMessageLevel.Error));
            Assert.Empty(s.Values<object>("o", 0));
            s.Then("o.D = true");
            Assert.Equal(new[] { "a", "b" }, Steps(s, "o", 0, 2));
        }

        [Fact]
        public void TapBufferCountsAndRunsOnItsOwnTimer()
        {
            var s = new Script("t = AnimTapBuffer");
            // Each solve raises the count by one, starting at 0.
            Assert.Equal(new[] { "0", "1", "2" }, Steps(s, "t", 0, 3));
            // V = 10 becomes the document's schedule delay, the timer with which the component
            // asks for its next solve.
            s.Then("t.V = 10", "t.R = true", "solve", "t.R = false", "solve");
            Assert.Equal(10, s.Host.Document.ScheduleDelay);
            s.Then("t.C = 5", "solve 4");
            Assert.Equal("4", string.Join("", s.Values<double>("t", 0)));
        }

        [Fact]
        public void TimeShifterDelaysTheDataByCSolves()
        {
            var s = new Script("t = AnimTimeShifter", "t.C = 2");
            // Select is lazy: the solves run only when Assert.Equal enumerates outputs, once and
            // in order, so each reading sees the data set just before it.
            var outputs = new[] { "10", "20", "30", "40" }.Select(d =>
            {
                s.Then("t.D = " + d, "solve");
                return string.Join(";", s.Values<object>("t", 0));
            });
            // C = 2 delays by two solves: the first two readings are empty, and 10 comes out with
            // the third.
            Assert.Equal(new[] { "", "", "10", "20" }, outputs);
        }

        [Fact]
        public void EventSwitchFlipsOnEachRisingEdge()
        {
            var s = new Script("e = Anim_Toggle");
            // A rising edge from false to true flips the state. The second input turns it on, the
            // repeated true and the following false change nothing, and the next true turns it
            // off.
            var states = new[] { "false", "true", "true", "false", "true" }.Select(b =>
            {
                s.Then("e.B = " + b, "solve");
                return s.Values<bool>("e", 0).Single();
            });
            Assert.Equal(new[] { false, true, true, true, false }, states);
        }

        [Fact]
        public void AgentTrailerJoinsThePreviousPointsToTheNewOnes()
        {
            // The first solve has no previous points, so there are no lines yet.
            var s = new Script("t = AnimTrailer", "t.P = {0,0,0}; {1,0,0}", "solve");
            Assert.Empty(s.Values<Line>("t", 0));
            // Lines pair old and new points by index, and the third new point has no predecessor
            // and gets no line.
            s.Then("t.P = {0,1,0}; {1,1,0}; {5,5,5}", "solve");
            Assert.Equal(new[] { new Line(new Point3d(0, 0, 0), new Point3d(0, 1, 0)), new Line(new Point3d(1, 0, 0), new Point3d(1, 1, 0)) },
                s.Values<Line>("t", 0));
        }

        [Fact]
        public void NumberMassBufferAddsUpEachSolveUntilADoubleClickResets()
        {
            // Each solve adds N again: 1; 2, then 2; 4, then 3; 6.
            var s = new Script("b = AnimNumberMassBuffer", "b.N = 1; 2");
            Assert.Equal(new[] { "1;2", "2;4", "3;6" }, Steps(s, "b", 0, 3));
            var pivot = s["b"].Attributes.Pivot;
            // Right after the double-click on the pivot, the output is back to N once.
            s.Then($"mouse b dbl {pivot.X} {pivot.Y}");
            Assert.Equal(new[] { 1.0, 2.0 }, s.Values<double>("b", 0));
        }

        [Fact]
        public void VectorMassBufferAddsUpAndResets()
        {
            var s = new Script("b = AnimVectorMassBuffer", "b.V = {1,0,0}");
            Assert.Equal(new[] { "1,0,0", "2,0,0" }, Steps(s, "b", 0, 2));
            // Rs empties the buffer.
            s.Then("b.Rs = true", "solve");
            Assert.Empty(s.Values<Vector3d>("b", 0));
        }

        [Fact]
        public void GlitchReductionReplacesAGlitchWithTheLastGoodValue()
        {
            // With R = 3 the jump from 0 to 10 counts as a glitch, and both outputs keep 0.
            var s = new Script("g = GlitchReduction", "g.R = 3", "g.N = 0", "solve", "g.N = 10", "solve");
            Assert.Equal(new[] { 0.0 }, s.Values<double>("g", 0));
            Assert.Equal(new[] { 0.0 }, s.Values<double>("g", 1));
            // A small step to 0.5 passes and shows on output 1.
            s.Then("g.N = 0.5", "solve");
            Assert.Equal(new[] { 0.5 }, s.Values<double>("g", 1));
        }

        [Fact]
        public void GlitchReductionKeepsEachStreamsOwnHistoryWhenFewerStreamsCome()
        {
            // Two streams arrive first, then one. 2.2 and 2.4 are judged against the first
            // stream's history of 2, not the second's 50, so both pass on output 1.
            var s = new Script("g = GlitchReduction", "g.N = 2; 50", "solve", "g.N = 2.2", "solve");
            Assert.Equal(new[] { 2.0 }, s.Values<double>("g", 0));
            Assert.Equal(new[] { 2.2 }, s.Values<double>("g", 1));
            s.Then("g.N = 2.4", "solve");
            Assert.Equal(2.02, s.Values<double>("g", 0).Single(), 10);
            Assert.Equal(new[] { 2.4 }, s.Values<double>("g", 1));
        }

        [Fact]
        public void CaptureWritesNumberedImagesOfTheViewIntoTheFolder()
        {
            // A new folder name per run keeps runs apart. The remark shows that the first solve
            // creates the folder.
            var folder = Path.Combine(Path.GetTempPath(), "heteroptera-capture-" + Guid.NewGuid().ToString("N"));
            var s = new Script("c = AnimCapture", "c.A = true", "c.P = " + folder, "c.F = shot", "c.E = 0", "c.X = 80", "solve");
            Assert.Equal(new[] { "Creates " + folder }, s.Messages("c", Grasshopper.Kernel.GH_RuntimeMessageLevel.Remark));
            s.Then("solve");
            // The output joins the file name and the image's type name with a newline. Numbering
            // starts at 001, and the image is 80 by 60.
            Assert.Equal("shot001.png\nSystem.Drawing.Bitmap", s.Values<string>("c", 0).Single());
            using (var image = new System.Drawing.Bitmap(Path.Combine(folder, "shot001.png")))
                Assert.Equal(new System.Drawing.Size(80, 60), image.Size);
            // CounterOff writes the next image without a number.
            s.Then("menu c CounterOff");
            Assert.True(File.Exists(Path.Combine(folder, "shot.png")));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void CaptureBakedBakesTheGeometryAndRemovesItNextTime()
        {
            var folder = Path.Combine(Path.GetTempPath(), "heteroptera-bake-" + Guid.NewGuid().ToString("N"));
            // Baking writes Anishade000.png, numbered from 000, and adds a Point3d and a LineCurve
            // in red to the document.
            var s = new Script("c = AnimAnicapture", "c.0 = {1,2,3}; line {0,0,0} {5,5,0}", "c.1 = Red", "c.2 = true", "c.3 = " + folder, "c.6 = 40", "solve");
            Assert.Equal("Anishade000.png", s.Values<string>("c", 0).Single());
            Assert.True(File.Exists(Path.Combine(folder, "Anishade000.png")));
            Assert.Equal(new[] { "Point3d", "LineCurve" }, RhinoDoc.ActiveDoc.Objects.Select(o => o.TypeName));
            Assert.All(RhinoDoc.ActiveDoc.Objects, o => Assert.Equal(System.Drawing.Color.Red.ToArgb(), o.Attributes.ObjectColor.ToArgb()));
            // The next solve removes the earlier bake before baking again, so the count stays at
            // two.
            s.Then("solve");
            Assert.Equal(2, RhinoDoc.ActiveDoc.Objects.Count);
            // Turning input 2 off removes the baked objects and bakes none.
            s.Then("c.2 = false", "solve");
            Assert.Equal(0, RhinoDoc.ActiveDoc.Objects.Count);
            Directory.Delete(folder, true);
        }
    }
}
