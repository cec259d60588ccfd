/*
 * Checks the allocator components end to end. Each test builds a small definition from Script
 * lines that add components, set inputs as semicolon lists (a bar separates branches), solve and
 * pick menu items. It then compares outputs read as "{path} items" strings. The key, index and
 * value allocators run in current and obsolete forms, with and without Preserve Structure, on
 * one-branch and multi-branch data. Further tests cover the weighted and slingshot allocators, the
 * Heterotools domain helpers, the biased distributer, the careless range, the pattern dispatch and
 * its purging, variable inputs added and removed as the canvas does, and the clicked-item picker.
 */
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;

namespace Heteroptera.Tests
{
    public class AllocatorTests
    {
        [Fact]
        public void KeyAllocatorSortsTheKeysIntoBranches()
        {
            // Keys b; a; b; c sort to a, b, c, which become branches 0, 1, 2. Each data item goes
            // to the branch of the key at its own index: 10 with b to {1}, 20 with a to {0}, 30
            // with b to {1} and 40 with c to {2}. S lists the sorted keys, one per branch.
            var s = new Script("k = BrachAllocatorTreesupport", "k.K = b; a; b; c", "solve", "k.D0 = 10; 20; 30; 40", "solve");
            Assert.Equal(new[] { "{0} a", "{1} b", "{2} c" }, s.Out("k", "S"));
            Assert.Equal(new[] { "{0} 20", "{1} 10; 30", "{2} 40" }, s.Out("k", "D0"));
            // Preserve Structure prefixes each output path with the data's own path {0}, so {1}
            // becomes {0;1}.
            s.Then("menu k Preserve Structure");
            Assert.Equal(new[] { "{0;0} 20", "{0;1} 10; 30", "{0;2} 40" }, s.Out("k", "D0"));
            // Three keys against four data items give a warning and an empty D0.
            s.Then("k.K = b; a; b", "solve");
            Assert.NotEmpty(s.Messages("k", GH_RuntimeMessageLevel.Warning));
            Assert.Empty(s.Out("k", "D0"));
        }

        [Fact]
        public void OlderKeyAllocatorSortsTheKeysIntoBranches()
        {
            // The obsolete form gets keys and data before a single solve and must give the same
            // branches as the newer form's D0 above.
            var s = new Script("k = BrachAllocatorTreesupport_OBSOLETE", "k.K = b; a; b; c", "k.D = 10; 20; 30; 40", "solve");
            Assert.Equal(new[] { "{0} 20", "{1} 10; 30", "{2} 40" }, s.Out("k", "D"));
        }

        [Fact]
        public void IndexAllocatorsPutEachItemInItsBranch()
        {
            // Indices 2; 0; 2; 1 send a to {2}, b to {0}, c to {2} and d to {1}. Both forms must
            // agree, and branch order follows the index, not the item order.
            var s = new Script("i = BranchAllocator", "i.Bi = 2; 0; 2; 1", "solve", "i.D0 = a; b; c; d",
                "o = BranchAllocator_OBSOLETE", "o.I = 2; 0; 2; 1", "o.D = a; b; c; d", "solve");
            Assert.Equal(new[] { "{0} b", "{1} d", "{2} a; c" }, s.Out("i", "D0"));
            Assert.Equal(new[] { "{0} b", "{1} d", "{2} a; c" }, s.Out("o", "D"));
            s.Then("menu i Preserve Structure");
            Assert.Equal(new[] { "{0;0} b", "{0;1} d", "{0;2} a; c" }, s.Out("i", "D0"));
        }

        [Fact]
        public void DomainAllocatorsSplitTheValueRange()
        {
            // N = 2 splits the range 0..4 into 0 To 2 and 2 To 4, and i gives each value's domain.
            // The boundary value 2 lands in the first domain (index 0), so a, b, c share {0} and
            // d, e share {1}.
            var s = new Script("d = ValueAllocator", "d.N = 2", "d.V = 0; 1; 2; 3; 4", "solve", "d.D0 = a; b; c; d; e",
                "o = ValueAllocator_OBSOLETE", "o.D = a; b; c; d; e", "o.V = 0; 1; 2; 3; 4", "o.N = 2", "solve");
            Assert.Equal(new[] { "{0} 0 To 2; 2 To 4" }, s.Out("d", "I"));
            Assert.Equal(new[] { "{0} 0; 0; 0; 1; 1" }, s.Out("d", "i"));
            Assert.Equal(new[] { "{0} a; b; c", "{1} d; e" }, s.Out("d", "D0"));
            Assert.Equal(new[] { "{0} a; b; c", "{1} d; e" }, s.Out("o", "D"));
            // Four values against five data items give an error.
            s.Then("d.V = 0; 1; 2; 3", "solve");
            Assert.NotEmpty(s.Messages("d", GH_RuntimeMessageLevel.Error));
        }

        [Fact]
        public void DomainAllocatorOverallSubBranchesIndexEachBranchOnce()
        {
            // Both menu items show together in the component message. The domain indices are
            // unchanged, and only the data paths gain the {0} prefix, one sub-branch per domain.
            var s = new Script("d = ValueAllocator", "d.N = 2", "d.V = 0; 1; 2; 3; 4", "solve", "d.D0 = a; b; c; d; e",
                "menu d Preserve Structure", "menu d Branch Evaluation");
            Assert.Equal("SubBranching\nOverall", s["d"].Message);
            Assert.Equal(new[] { "{0} 0; 0; 0; 1; 1" }, s.Out("d", "i"));
            Assert.Equal(new[] { "{0;0} a; b; c", "{0;1} d; e" }, s.Out("d", "D0"));
        }

        [Fact]
        public void AllocatorsSolveMultiBranchDataOnce()
        {
            // Keys, indices and values are matched to the data in overall order across branches.
            // Sorted keys a, k, m, z index 0 to 3. So branch {0} items 1, 2, 3 with keys m, k, z
            // go to {0;2}, {0;1}, {0;3}, and branch {1} items 4, 5, 6 with keys k, m, a go to
            // {1;1}, {1;2}, {1;0}.
            var s = new Script("k = BrachAllocatorTreesupport", "k.K = m; k; z; k; m; a", "solve", "k.D0 = 1; 2; 3 | 4; 5; 6", "menu k Preserve Structure",
                "i = BranchAllocator", "i.Bi = 3; 1 | 1; 0; 3", "solve", "i.D0 = a; b | c; d; e", "o = BranchAllocator_OBSOLETE", "o.I = 3; 1 | 1; 0; 3", "o.D = a; b | c; d; e",
                "d = ValueAllocator", "d.N = 2", "d.V = 0; 1 | 2; 3; 4", "solve", "d.D0 = a; b; c; d; e", "solve");
            Assert.Equal(new[] { "{0;1} 2", "{0;2} 1", "{0;3} 3", "{1;0} 6", "{1;1} 4", "{1;2} 5" }, s.Out("k", "D0"));
            // Index paths are the index values themselves: no item has index 2, so no {2} branch
            // appears, and d with index 0 comes first.
            Assert.Equal(new[] { "{0} d", "{1} b; c", "{3} a; e" }, s.Out("i", "D0"));
            Assert.Equal(new[] { "{0} d", "{1} b; c", "{3} a; e" }, s.Out("o", "D"));
            // Values split over two branches give the same domains and groups as the single list
            // 0..4 earlier.
            Assert.Equal(new[] { "{0} a; b; c", "{1} d; e" }, s.Out("d", "D0"));
        }

        [Fact]
        public void WeightedAllocatorFollowsTheWeights()
        {
            // The 300 items are dealt at random, so only a range per branch is checked, with the
            // middle branch expected to take by far the most.
            var s = new Script("w = RandomChancyAllocator", "w.D = " + string.Join("; ", Enumerable.Range(0, 300)), "solve");
            var sizes = s["w"].Params.Output[0].VolatileData;
            Assert.Equal(3, sizes.PathCount);
            Assert.InRange(sizes.get_Branch(0).Count, 10, 50);
            Assert.InRange(sizes.get_Branch(1).Count, 170, 230);
            Assert.InRange(sizes.get_Branch(2).Count, 50, 100);
        }

        [Fact]
        public void HeterotoolsDomainsShareTheUnitIntervalByWeight()
        {
            // Weights 1, 7, 2 sum to 10, so the unit interval is cut at 0.1 and 0.8. Rounding to
            // nine decimals hides floating-point error before the exact comparison.
            var doms = Heterotools.Sumerdoms(new System.Collections.Generic.List<double> { 1, 7, 2 });
            Assert.Equal(new[] { new Interval(0, 0.1), new Interval(0.1, 0.8), new Interval(0.8, 1) },
                doms.Select(d => new Interval(System.Math.Round(d.T0, 9), System.Math.Round(d.T1, 9))));
            // 0.5 lies in the second domain, index 1. 1.5 lies outside all of them and gives -1.
            Assert.Equal(1, Heterotools.Domfinder(doms, 0.5));
            Assert.Equal(-1, Heterotools.Domfinder(doms, 1.5));
        }

        [Theory]
        [InlineData("Homogeneous Distribution", "3,3,2,2,2")]
        [InlineData("Equal Distribution", "2,2,2,2,2")]
        public void SlingshotDealsTheItemsIntoNBranches(string mode, string sizes)
        {
            // Twelve items go into five branches. Homogeneous Distribution spreads the remainder
            // of two over the first branches (3, 3, 2, 2, 2). Equal Distribution gives every
            // branch two and leaves the two left over out.
            var s = new Script("l = SlingshotAllocator", "l.D = " + string.Join("; ", Enumerable.Range(0, 12)), "l.S = 1", "menu l " + mode);
            var data = s["l"].Params.Output[0].VolatileData;
            Assert.Equal(sizes, string.Join(",", Enumerable.Range(0, data.PathCount).Select(b => data.get_Branch(b).Count)));
        }

        [Fact]
        public void BiasedDistributerSendsPointsToTheirNearSourceOrTheAmbient()
        {
            // With B = 4, points 0 and 1 lie near source {0,0,0} and points 8 and 9 near {9,0,0}.
            // Output 2 holds each point's source index, and B groups the points under {0;0} and
            // {0;1}. The preview prints points in DimGray.
            var s = new Script("b = BiasedDistribution", "b.0 = {0,0,0}; {1,0,0}; {8,0,0}; {9,0,0}", "b.1 = {0,0,0}; {9,0,0}", "b.B = 4", "solve", "preview b");
            Assert.Equal(new[] { 0, 0, 1, 1 }, s.Values<int>("b", 2));
            Assert.Equal(new[] { "{0;0} {0,0,0}; {1,0,0}", "{0;1} {8,0,0}; {9,0,0}" }, s.Out("b", "B"));
            Assert.Contains("points DimGray", s.Printed.ToString());
            // Raising A to 100 sends at least one point to index -1, the ambient group.
            s.Then("b.A = 100", "solve");
            Assert.Contains(-1, s.Values<int>("b", 2));
            // With a single source at 5 and A = 0, every point goes to source 0.
            s.Then("b.1 = {5,0,0}", "b.A = 0", "solve");
            Assert.Equal(new[] { 0, 0, 0, 0 }, s.Values<int>("b", 2));
        }

        [Fact]
        public void CarelessRangeStepsThroughTheDomain()
        {
            // With E = 0, N = 4 gives five values from 0 to 1 in equal steps of 0.25.
            var s = new Script("c = CarelessRange", "c.N = 4", "c.E = 0", "solve");
            Assert.Equal(new[] { 0, 0.25, 0.5, 0.75, 1 }, s.Values<double>("c", 0));
            // With E = 1.5 the steps are no longer equal, but the values still start at 0, end at
            // 1 to nine digits and never decrease.
            s.Then("c.E = 1.5", "solve");
            var r = s.Values<double>("c", 0);
            Assert.Equal(0, r.First());
            Assert.Equal(1, r.Last(), 9);
            Assert.True(r.Zip(r.Skip(1), (a, b) => b >= a).All(x => x));
        }

        [Fact]
        public void DispatchDealsByThePatternAndPurgesOnlyUnusedOutputs()
        {
            // Pattern 0; 2 names outputs up to 2, so three outputs exist.
            var s = new Script("d = ToolsHeteroDispatch", "d.D = 1; 2; 3; 4; 5; 6", "d.P = 0; 2", "solve");
            Assert.Equal(new[] { "0", "1", "2" }, s["d"].Params.Output.Select(p => p.NickName));
            // Pattern 0; 0; 1 repeats over the six items: 1 and 2 go to output 0, 3 to output 1,
            // then 4 and 5 to 0 and 6 to 1.
            s.Then("d.P = 0; 0; 1", "solve");
            Assert.Equal(new[] { "{0} 1; 2; 4; 5" }, s.Out("d", "0"));
            Assert.Equal(new[] { "{0} 3; 6" }, s.Out("d", "1"));
            // Purge drops output 2, which the new pattern never uses, and keeps 1, now wired to x.
            // The Min of 3; 6 is 3.
            s.Then("x = Extremums", "x.N = d.1", "menu d Purge outputs");
            Assert.Equal(new[] { "0", "1" }, s["d"].Params.Output.Select(p => p.NickName));
            Assert.Equal(new[] { "{0} 3" }, s.Out("x", "Min"));
            // the canvas inserts the parameter that CreateParameter returns
            s["d"].Params.RegisterOutputParam(((IGH_VariableParameterComponent)s["d"]).CreateParameter(GH_ParameterSide.Output, 2), 2);
            // Registering the created parameter at index 2 brings the output count back to three.
            Assert.Equal(3, s["d"].Params.Output.Count);
        }

        [Fact]
        public void AllocatorsAddAndRemoveTheOutputOfAnInputTheCanvasAddsAndRemoves()
        {
            // Each allocator gets one extra input appended as the canvas would add it, and its
            // newest output is wired to x. The input is then destroyed: the output count must
            // return to what it was, and x must lose its source.
            var s = new Script("k = BrachAllocatorTreesupport", "k.K = a; b", "solve", "d = ValueAllocator", "d.V = 0; 1", "i = BranchAllocator", "i.Bi = 0; 1", "solve");
            foreach (var name in new[] { "k", "d", "i" })
            {
                var k = (IGH_VariableParameterComponent)s[name];
                int index = s[name].Params.Input.Count, outputs = s[name].Params.Output.Count;
                s[name].Params.RegisterInputParam(k.CreateParameter(GH_ParameterSide.Input, index), index);
                Assert.Equal(index + 1, s[name].Params.Input.Count);
                s.Then("x = Extremums", $"x.N = {name}.{s[name].Params.Output.Last().NickName}");
                k.DestroyParameter(GH_ParameterSide.Input, index);
                Assert.Equal(outputs, s[name].Params.Output.Count);
                Assert.Empty(s["x"].Params.Input[0].Sources);
            }
        }

        [Fact]
        public void ItemPickerPassesTheClickedItemsAndKeepsThemInACopy()
        {
            var s = new Script("d = ToolsHeteroDispatch", "d.D = a; b; c; d; e; f", "solve", "p = SelectionKmp", "p.D = d.0", "solve");
            // The picker passes nothing until an item is clicked.
            Assert.Empty(s.Out("p", "0"));
            var pivot = s.Host["p"].Attributes.Pivot;
            // The click at this offset from the pivot lands on d, which then is the only item
            // passed.
            s.Then($"mouse p down {pivot.X + 14} {pivot.Y + 29}");
            Assert.Equal(new[] { "{0} d" }, s.Out("p", "0"));
            // The copy q, given the same data, passes d without a click, so the pick travels with
            // the copy.
            s.Then("copy p q", "q.D = d.0", "solve");
            Assert.Equal(new[] { "{0} d" }, s.Out("q", "0"));
        }
    }
}
