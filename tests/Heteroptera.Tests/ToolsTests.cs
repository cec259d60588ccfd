/*
 * Drives the baking, selection, grouping, ovulation, encryption, UDP and picker components and
 * checks what lands in the active Rhino document: object types, layers, groups, ids and undo
 * records. Helpers press, release and double-click a component by sending mouse lines at its
 * button centre or pivot, so button actions run without a real canvas. TwoPoints builds a shared
 * setup where baked points feed a transform, a group and a selection component. Exact counts and
 * type lists assume the document holds only what the current test baked.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace Heteroptera.Tests
{
    public class ToolsTests
    {
        /// <summary>
        /// All document reads go to RhinoDoc.ActiveDoc, the same document the components bake into.
        /// </summary>
        private static RhinoDoc Doc => RhinoDoc.ActiveDoc;
        private static string Layer(RhinoObject o) => Doc.Layers[o.Attributes.LayerIndex].Name;
        /// <summary>
        /// Type names in document order, so tests can compare exact lists.
        /// </summary>
        private static string[] Types() => Doc.Objects.Select(o => o.TypeName).ToArray();

        /// <summary>The middle of the component's button, as the host's mouse takes it.</summary>
        private static string Button(Script s, string name)
        {
            // PerformLayout runs first so that ButtonBounds reflect the current layout before its
            // centre is taken.
            var a = (AttButt)s[name].Attributes;
            a.PerformLayout();
            return $"{a.ButtonBounds.X + a.ButtonBounds.Width / 2} {a.ButtonBounds.Y + a.ButtonBounds.Height / 2}";
        }
        /// <summary>
        /// Press and Release send separate down and up events, so a test can check state between
        /// them.
        /// </summary>
        private static Script Press(Script s, string name) => s.Then($"mouse {name} down {Button(s, name)}");
        private static Script Release(Script s, string name) => s.Then($"mouse {name} up {Button(s, name)}");
        private static Script Click(Script s, string name) => Release(Press(s, name), name);
        /// <summary>
        /// A double-click goes to the pivot rather than the button.
        /// </summary>
        private static Script DoubleClick(Script s, string name) =>
            s.Then($"mouse {name} dbl {s[name].Attributes.Pivot.X} {s[name].Attributes.Pivot.Y}");

        /// <summary>Two points baked by a Quick Baker, wired to Transform, Pick Selection and Group.</summary>
        private static Script TwoPoints(params string[] more) =>
            new Script(new[] { "qb = Tools_Quickbake", "qb.G = {0,0,0}; {1,0,0}", "qb.B = true", "x = ToolsTransformation", "x.G = qb.G",
                "x.X = {0,0,5}", "sel = ToolsSelect", "g = BindInGroup", "g.G = qb.G", "g.N = pair", "g.A = true" }.Concat(more).ToArray());

        [Fact]
        public void QuickBakerBakesTheGeometryOnTheLayerAndOutputsTheIds()
        {
            var s = new Script("qb = Tools_Quickbake", "qb.G = {1,2,3}; line {0,0,0} {0,2,0}", "qb.L = Tools", "qb.B = true", "solve");
            // One object per input item, with the same type and order as the input.
            Assert.Equal(new[] { "Point3d", "LineCurve" }, Types());
            Assert.All(Doc.Objects, o => Assert.Equal("Tools", Layer(o)));
            // Output 0 must list the baked ids in document order.
            Assert.Equal(Doc.Objects.Select(o => o.Id), s.Values<Guid>("qb", 0));
        }

        [Theory]
        [InlineData("No Group", "")]
        [InlineData("Group Branch", "0|1|0|1")]
        [InlineData("Group Each History", "0,1|0,1")]
        [InlineData("Group All Histories", "0,1,0,1")]
        [InlineData("Group Each Step", "0,0|1,1")]
        public void QuickBakerGroupsTwoBakesOfTwoBranchesByItsMode(string mode, string groups)
        {
            // Two solves over two one-point branches at X = 0 and X = 1 bake four points.
            new Script("qb = Tools_Quickbake", "menu qb " + mode, "qb.G = {0,0,0} | {1,0,0}", "qb.B = true", "solve", "solve");
            // Each group becomes the minimum X of its members joined by ',' and groups are joined
            // by '|'. So "0|1|0|1" is four one-point groups, "0,1,0,1" one group of all four, and
            // "0,0|1,1" one group per branch across both solves.
            Assert.Equal(groups, string.Join("|", Enumerable.Range(0, Doc.Groups.Count)
                .Select(g => string.Join(",", Doc.Groups.GroupMembers(g).Select(o => o.BoundingBox().Min.X)))));
        }

        [Fact]
        public void QuickBakerBakesAPolylineAsACurve()
        {
            // A polyline input must bake as a PolylineCurve, not as a polyline or separate lines.
            new Script("qb = Tools_Quickbake", "qb.G = polyline {0,0,0} {2,0,0} {2,3,0}", "qb.B = true", "solve");
            Assert.Equal(new[] { "PolylineCurve" }, Types());
            Assert.Equal(new Point3d(2, 3, 0), Doc.Objects.Single().BoundingBox().Max);
        }

        [Fact]
        public void QuickBakerInTemporaryModeDeletesTheLastBakeAtTheNextSolution()
        {
            // In Temporary mode the second solve deletes the first bake, so one object remains and
            // it is the one output.
            var s = new Script("qb = Tools_Quickbake", "menu qb Temporary Bake", "qb.G = {0,0,0}", "qb.B = true", "solve", "solve");
            Assert.Equal(new[] { Doc.Objects.Single().Id }, s.Values<Guid>("qb", 0));
            // With B off, the next solve still deletes the last temporary bake and bakes nothing
            // new.
            s.Then("qb.B = false", "solve");
            Assert.Equal(0, Doc.Objects.Count);
        }

        [Fact]
        public void QuickBakerTakesObjectAttributesWithAPercentLayer()
        {
            // The attribute text after '%' sets the layer the object is baked on.
            new Script("a = Att_Par", "a.0 = %Parts", "qb = Tools_Quickbake", "qb.G = {0,0,0}", "qb.L = a.0", "qb.B = true", "solve");
            Assert.Equal("Parts", Layer(Doc.Objects.Single()));
        }

        [Fact]
        public void QuickHatchPreviewsTheHatchAndBakesItWithTheButton()
        {
            var s = new Script("h = QHatch", "h.C = circle {0,0,0} 5", "h.A = zone", "solve", "preview h");
            // Before any bake, the preview draws the filled circle as a shaded brep with this
            // colour and transparency.
            Assert.Contains("brep shaded SteelBlue transparency 0.6 box -5,-5,0 - 5,5,0", s.Printed.ToString());
            Assert.Equal(0, Doc.Objects.Count);
            // A press alone bakes the hatch, named after input A, and outputs its id.
            Press(s, "h");
            var hatch = Doc.Objects.Single();
            Assert.Equal(new[] { "Hatch", "zone" }, new[] { hatch.TypeName, hatch.Attributes.Name });
            Assert.Equal(new[] { hatch.Id }, s.Values<Guid>("h", 0));
        }

        [Fact]
        public void QuickHatchWithAPercentAndNoLayerNameBakesOnTheDefaultLayer()
        {
            // '%' with nothing after it leaves the hatch on layer index 0.
            new Script("h = QHatch", "h.C = circle {0,0,0} 5", "h.A = %", "h.B = true", "solve");
            Assert.Equal(0, Doc.Objects.Single().Attributes.LayerIndex);
        }

        [Fact]
        public void QuickHatchDropsOpenCurvesWithAWarningAndDrawsThePatternLines()
        {
            // The open polyline is dropped with a warning, and only the rectangle 3 by 1.2 at
            // {0.5,0.5,0} is hatched with pattern 3.
            var s = new Script("h = QHatch", "h.C = polyline {0,0,0} {4,0,0} {4,4,0}; rect {0.5,0.5,0} 3 1.2", "h.P = 3", "solve", "preview h");
            Assert.Equal(new[] { "Some Curves are not closed." }, s.Messages("h", GH_RuntimeMessageLevel.Warning));
            var lines = s.Printed.ToString().Split('\n').Where(l => l.Contains("line SteelBlue")).Select(l => l.Trim()).ToArray();
            // The preview lines must match exactly: one horizontal line at y = 1, then vertical
            // lines at x = 3, 2 and 1 across the rectangle.
            Assert.Equal(new[] { "line SteelBlue {0.5,1,0} {3.5,1,0}", "line SteelBlue {3,0.5,0} {3,1.7,0}",
                "line SteelBlue {2,0.5,0} {2,1.7,0}", "line SteelBlue {1,0.5,0} {1,1.7,0}" }, lines);
        }

        [Fact]
        public void QuickHatchPreviewsInTheColourOfItsAttribute()
        {
            // A colour wired into A, here from the simplex vector component, replaces the default
            // preview colour.
            var s = new Script("n = Random_SimplexVector", "n.P = {0.3,0.2,0}", "h = QHatch", "h.C = circle {0,0,0} 1", "h.A = n.C", "solve", "preview h");
            var c = s.Values<System.Drawing.Color>("n", 1).Single();
            Assert.Contains($"brep shaded {c.R},{c.G},{c.B} transparency 0.6", s.Printed.ToString());
        }

        [Fact]
        public void TextBakerBakesJustifiedTextWithItsAttributes()
        {
            var s = new Script("t = TextBaker", "t.L = plane {1,2,0}", "t.T = ABC", "t.S = 2", "t.A = label", "solve", "preview t");
            // With no justification input the message reads BottomLeft.
            Assert.Equal("BottomLeft", s["t"].Message);
            // The preview prints the text with height 2 at the plane origin, along with its
            // bounding box.
            Assert.Contains("text3d \"ABC\" Black h 2 at {1,2,0} box 1,2,0 - 4.6,4,0 in front", s.Printed.ToString());
            s.Then("t.B = true", "solve");
            var text = (TextEntity)Doc.Objects.Single().Geometry;
            // The baked text keeps the text, justification, origin, height, attribute name and an
            // unmasked state.
            Assert.Equal(new object[] { "ABC", TextJustification.BottomLeft, new Point3d(1, 2, 0), 2.0, "label", false },
                new object[] { text.PlainText, text.Justification, text.Plane.Origin, text.TextHeight, Doc.Objects.Single().Attributes.Name, text.MaskEnabled });
        }

        [Fact]
        public void TextBakerBakesTextDotsInDotMode()
        {
            // In dot mode the same inputs bake a TextDot at the plane origin.
            new Script("t = TextBaker", "menu t Input for Dot Text Component", "t.L = plane {1,2,0}", "t.T = ABC", "t.B = true", "solve");
            var dot = (TextDot)Doc.Objects.Single().Geometry;
            Assert.Equal(new object[] { "ABC", new Point3d(1, 2, 0) }, new object[] { dot.Text, dot.Point });
        }

        [Fact]
        public void TextBakerMasksTheTextWhenTheMaskIsEnabled()
        {
            // This menu item turns on the text mask of the baked entity.
            new Script("t = TextBaker", "menu t Enable Mask Will Tell Node to Use Active Region Rather than Geometry Input.",
                "t.L = plane {0,0,0}", "t.T = ABC", "t.B = true", "solve");
            Assert.True(((TextEntity)Doc.Objects.Single().Geometry).MaskEnabled);
        }

        [Fact]
        public void TextBakerTakesTheJustificationModuloNine()
        {
            // J = 10 wraps to 10 mod 9 = 1, and the message reads TopCenter.
            var s = new Script("t = TextBaker", "t.L = plane {0,0,0}", "t.T = ABC", "t.J = 10", "solve");
            Assert.Equal("TopCenter", s["t"].Message);
        }

        [Fact]
        public void TransformMovesTheObjectsAtTheSolutionAfterTheClickInOneUndoRecord()
        {
            var s = TwoPoints("solve");
            // The press alone must not move anything yet.
            Press(s, "x");
            Assert.Equal(0, Doc.Objects.First().BoundingBox().Min.Z);
            Release(s, "x");
            // The release moves both points up by 5, and the whole move is one undo record with
            // this name.
            Assert.Equal(new[] { new Point3d(0, 0, 5), new Point3d(1, 0, 5) }, Doc.Objects.Select(o => o.BoundingBox().Min));
            Assert.Equal(new[] { "Heteroptera Xform" }, Doc.UndoRecords);
        }

        [Fact]
        public void PickSelectionReadsTheObjectsThatTransformsDoubleClickSelects()
        {
            var s = TwoPoints("solve");
            // Before the transform selects anything, a click on Pick Selection outputs no ids.
            Click(s, "sel");
            Assert.Empty(s.Values<Guid>("sel", 0));
            // Double-clicking the transform selects its objects, and the next click reads exactly
            // the baked ids.
            DoubleClick(s, "x");
            Click(s, "sel");
            Assert.Equal(s.Values<Guid>("qb", 0), s.Values<Guid>("sel", 0));
        }

        [Fact]
        public void PickSelectionInHoldModeReadsTheSelectionAtEverySolution()
        {
            var s = TwoPoints("solve");
            var first = s.Values<Guid>("qb", 0);
            // A double-click puts Pick Selection into hold mode, shown as "Hold".
            DoubleClick(s, "sel");
            Assert.Equal("Hold", s["sel"].Message);
            // The extra solve bakes two more points (four in all), yet hold mode must still output
            // only the first two ids.
            DoubleClick(s, "g").Then("solve");
            Assert.Equal(4, Doc.Objects.Count);
            Assert.Equal(first, s.Values<Guid>("sel", 0));
        }

        [Fact]
        public void OlderPickSelectionAlsoOutputsTheSelectedGeometry()
        {
            var s = TwoPoints("old = ToolsSelect_OBSOLETE", "solve");
            DoubleClick(s, "x");
            // The obsolete component reacts to a press alone and also outputs the selected
            // geometry on its Ref-Geo and X-Geo outputs.
            Press(s, "old");
            Assert.Equal(s.Values<Guid>("qb", 0), s.Values<Guid>("old", 0));
            Assert.Equal(new[] { "{0} {0,0,0}; {1,0,0}" }, s.Out("old", "Ref-Geo"));
            Assert.Equal(new[] { "{0} {0,0,0}; {1,0,0}" }, s.Out("old", "X-Geo"));
        }

        [Fact]
        public void GroupPutsTheObjectsInTheNamedGroup()
        {
            TwoPoints("solve");
            // One group named "pair" must hold every baked object in order.
            Assert.Equal(new[] { "pair" }, Doc.Groups.GroupNames(true));
            Assert.Equal(Doc.Objects.Select(o => o.Id), Doc.Groups.GroupMembers(0).Select(o => o.Id));
        }

        [Fact]
        public void GroupAddsToAnExistingGroupOfThatName()
        {
            // A second component with the same name must add to the existing group, not create
            // another.
            TwoPoints("g2 = BindInGroup", "g2.G = qb.G", "g2.N = pair", "g2.A = true", "solve");
            Assert.Equal(1, Doc.Groups.Count);
        }

        [Fact]
        public void GroupWithoutActivationOrClickGroupsNothing()
        {
            // With A off and no click, nothing is grouped.
            TwoPoints("g.A = false", "solve");
            Assert.Equal(0, Doc.Groups.Count);
        }

        [Fact]
        public void OvulateBakesTheGeometryIntoTheNextCellOfTheGrid()
        {
            // One press bakes the box into the cell to the right of the 10 by 10 boundary: offset
            // {10,0,0}, count 1 and the rectangle moved by the same offset.
            var s = new Script("ov = Tools_Ovulate", "ov.G = box {0,0,0} {1,1,1}", "ov.R = rect {0,0,0} 10 10");
            Press(s, "ov");
            Assert.Equal(new[] { "{0} {10,0,0}" }, s.Out("ov", "V"));
            Assert.Equal(new[] { 1 }, s.Values<int>("ov", 1));
            Assert.Equal(new[] { "{0} Rectangle {10,0,0} {20,10,0}" }, s.Out("ov", "R"));
            // Besides the box, the boundary curve and a label text are baked.
            Assert.Equal(new[] { "Brep", "NurbsCurve", "TextEntity" }, Types());
            var box = Doc.Objects.First();
            Assert.Equal(new object[] { "Ovulation", new Point3d(10, 0, 0), new Point3d(11, 1, 1) }, new object[] { Layer(box), box.BoundingBox().Min, box.BoundingBox().Max });
            var text = (TextEntity)Doc.Objects.Last().Geometry;
            Assert.Equal("Generation item #001", text.PlainText);
            // The label sits at 10/65 of the cell size from the corner: x = 10 + 4 · 10/65 ≈
            // 10.615 and y ≈ 0.154.
            Assert.Equal(new Point3d(10 + 4 * (10 / 65.0), 10 / 65.0, 0), text.Plane.Origin);
            // The group name joins the generation number and the branch, here "1-0".
            Assert.Equal(new[] { "Ovulate 1-0" }, Doc.Groups.GroupNames(true));
        }

        [Fact]
        public void OvulateStartsCountingAgainAfterADoubleClick()
        {
            var s = new Script("ov = Tools_Ovulate", "ov.G = {0,0,0}", "ov.R = rect {0,0,0} 10 10");
            // Two clicks advance the count to 2; a double-click resets it, so the next press
            // reports 1 again.
            Click(Click(s, "ov"), "ov");
            DoubleClick(s, "ov");
            Press(s, "ov");
            Assert.Equal(new[] { 1 }, s.Values<int>("ov", 1));
        }

        [Fact]
        public void OvulateInHoldModeBakesAtEverySolutionOnTheLayersOfL()
        {
            // In hold mode every solution bakes; with C = 2 two solves give generation 2.
            var s = new Script("o = Ovulataion", "o.G = {5,5,0}", "o.L = Marks", "o.R = rect {0,0,0} 10 10", "o.C = 2", "solve", "solve");
            Assert.Equal(new[] { 2 }, s.Values<int>("o", 1));
            var points = Doc.Objects.Where(o => o.TypeName == "Point3d").ToArray();
            // Each generation shifts the point by one cell width: {5,5,0} lands at x = 15, then
            // 25.
            Assert.Equal(new[] { new Point3d(15, 5, 0), new Point3d(25, 5, 0) }, points.Select(o => o.BoundingBox().Min));
            Assert.All(points, o => Assert.Equal("Marks", Layer(o)));
            Assert.Equal("Gereration 002", ((TextEntity)Doc.Objects.Last().Geometry).PlainText);
        }

        [Theory]
        [InlineData("Tools_Ovulate", GH_RuntimeMessageLevel.Error)]
        [InlineData("Ovulataion", GH_RuntimeMessageLevel.Warning)]
        public void OvulateWithoutABoundaryBakesNothing(string component, GH_RuntimeMessageLevel level)
        {
            // Without a boundary rectangle nothing is baked; the two components report the same
            // text at different levels.
            var s = new Script("o = " + component, "o.G = {0,0,0}", "o.C = 2", "solve");
            Assert.Equal(new[] { "Use a Rectangle as boundary" }, s.Messages("o", level));
            Assert.Equal(0, Doc.Objects.Count);
        }

        [Theory]
        [InlineData("Tools_Ovulate")]
        [InlineData("Ovulataion")]
        public void OvulateTakesEachBranchsLayerNamesFromTheirFirst(string component)
        {
            // Each point lands on the layer at its own position in the matching branch of L.
            new Script("o = " + component, "o.G = {0,0,0}; {1,0,0} | {2,0,0}; {3,0,0}", "o.L = A; B | C; D", "o.R = rect {0,0,0} 10 10", "o.C = 2", "solve");
            Assert.Equal(new[] { "A", "B", "C", "D" }, Doc.Objects.Where(o => o.TypeName == "Point3d").Select(Layer));
        }

        [Fact]
        public void OvulateBakesNothingOfAGeometryTypeItDoesNotKnowAndGoesOn()
        {
            // A plane is not baked and no error is raised; only the boundary and the label appear.
            var s = new Script("o = Tools_Ovulate", "o.G = plane {0,0,0}", "o.R = rect {0,0,0} 10 10", "o.C = 2", "solve");
            Assert.Empty(s.Messages("o", GH_RuntimeMessageLevel.Error));
            Assert.Equal(new[] { "NurbsCurve", "TextEntity" }, Types());
        }

        [Fact]
        public void OvulateGroupsByLayerAnItemWithoutALayerNameToo()
        {
            // In By Layer mode an empty layer name still gets a group, named with nothing after
            // the dash.
            var s = new Script("o = Ovulataion", "menu o By Layer", "o.G = {0,0,0}; {1,0,0}", "o.L = \"\"; A", "o.R = rect {0,0,0} 10 10", "o.C = 2", "solve");
            Assert.Empty(s.Messages("o", GH_RuntimeMessageLevel.Error));
            Assert.Equal(new[] { "Ovulate 1-", "Ovulate 1-A" }, Doc.Groups.GroupNames(true));
        }

        [Fact]
        public void GenePoolControllerSetsTheWiredGenePoolAndRandomizesItOnDoubleClick()
        {
            // Gene pool: count 5, interval 2 to 8 and 3 decimals. A solve sets every gene to 5,
            // the middle of the interval.
            var s = new Script("gp = GalapagosGenePoolList", "gn = ToolsGeenepool", "gn.<< = gp.0", "gn.C = 5", "gn.I = 2 To 8", "gn.D = 3", "solve");
            Assert.Equal(new[] { "{0} 5; 5; 5; 5; 5" }, s.Out("gp", "Genome"));
            // A double-click randomizes the genes; the next solve writes them to the wired gene
            // pool.
            DoubleClick(s, "gn").Then("solve");
            // Substring(4) drops the "{0} " path; genes are parsed with the invariant culture
            // because Out prints them that way.
            var genes = s.Out("gp", "Genome").Single().Substring(4).Split(';').Select(g => double.Parse(g, CultureInfo.InvariantCulture)).ToArray();
            Assert.Equal(5, genes.Length);
            // The genes must stay within ±0.6 of 5, be rounded to 3 decimals, and not all stay at
            // 5.
            Assert.All(genes, g => Assert.InRange(g, 5 - 0.6, 5 + 0.6));
            Assert.All(genes, g => Assert.Equal(Math.Round(g, 3), g));
            Assert.Contains(genes, g => g != 5);
        }

        [Fact]
        public void EncryptionEncryptsWithThePasswordAndDecryptionGivesTheTextBack()
        {
            // One component encrypts with the password and a second, set to Decryption, must
            // recover the original text from the first one's output.
            var s = new Script("en = ToolsEncryptor", "en.S = \"Hello World\"", "en.P = 1234", "de = ToolsEncryptor",
                "menu de Decryption", "de.S = en.S", "de.P = 1234", "solve");
            // The fixed cipher text pins the exact output for this password.
            Assert.Equal(new[] { "cw0yz3ajlfaUnEMivMz80A==" }, s.Values<string>("en", 0));
            Assert.Equal(new[] { "Hello World" }, s.Values<string>("de", 0));
        }

        [Fact]
        public void LocalEncryptionIsBoundToTheMachineAndGivesTheTextBack()
        {
            var s = new Script("en = ToolsEncryptor", "menu en Local", "en.S = \"Hello World\"", "de = ToolsEncryptor",
                "menu de Decryption", "menu de Local", "de.S = en.S", "solve");
            // Local mode must give a different cipher text from the password mode and still
            // decrypt on the same machine.
            Assert.NotEqual("cw0yz3ajlfaUnEMivMz80A==", s.Values<string>("en", 0).Single());
            Assert.Equal(new[] { "Hello World" }, s.Values<string>("de", 0));
        }

        [Fact]
        public void NtsEncryptionIsBoundToTheMachineAndGivesTheTextBack()
        {
            var s = new Script("en = ToolsEncryptor", "menu en NTS mode", "en.S = \"Secret text\"", "de = ToolsEncryptor", "menu de Decryption",
                "menu de NTS mode", "de.S = en.S", "solve");
            // The expected text is built from the first network interface's physical address.
            var mac = NetworkInterface.GetAllNetworkInterfaces()[0].GetPhysicalAddress().ToString();
            // NTS mode must equal two passes of Encrypt: first with that address, then with the
            // same fixed password as above.
            Assert.Equal(new[] { ToolsEncryptor.Encrypt(ToolsEncryptor.Encrypt("Secret text", mac), "1234") }, s.Values<string>("en", 0));
            Assert.Equal(new[] { "Secret text" }, s.Values<string>("de", 0));
        }

        [Fact]
        public void UnicodeGivesTheCharacterOfEachCodePointAndNothingForANegativeOne()
        {
            // 128512 lies above the 16-bit range, so its string is a surrogate pair; -50 adds
            // nothing to the output.
            var s = new Script("u = ToolsUnicode", "u.I = 65; 128512; -50", "solve");
            Assert.Equal(new[] { "A", "\U0001F600" }, s.Values<string>("u", 0));
        }

        [Fact]
        public void UdpListenerReadsTheLatestDatagramOnThePortSetFromItsMenu()
        {
            // The second port menu item replaces the first, so the listener ends up on 50061.
            var s = new Script("u = ToolsUdplistener_OBSOLETE", "menu u 50060", "menu u 50061");
            // Before any datagram arrives, output 0 holds a single null item.
            Assert.Equal(new object[] { null }, s["u"].Params.Output[0].VolatileData.AllData(false).ToArray());
            using (var client = new UdpClient())
            {
                var datagram = Encoding.ASCII.GetBytes("0;0;9.81;0;0;0;100;true;0.25;0.75;false");
                client.Send(datagram, datagram.Length, "127.0.0.1", 50061);
            }
            // The datagram arrives asynchronously, so the loop re-solves up to 100 times, 20 ms
            // apart (about 2 s), until a value shows.
            for (var i = 0; i < 100 && s.Values<object>("u", 0).Length == 0; i++)
            {
                Thread.Sleep(20);
                s.Then("solve 2");
            }
            Assert.Equal(new Vector3d(0, 0, 9.81), s.Values<Vector3d>("u", 0).Single());
            var direction = s.Values<Vector3d>("u", 1).Single();
            Assert.Equal(new[] { 0.0, 1.0, 0.0 }, new[] { direction.X, direction.Y, direction.Z }.Select(c => Math.Round(c, 9)));
            // The fourth output follows 100^0.3 / 20 from the seventh field, which is 100.
            Assert.Equal(Math.Pow(100, 0.3) / 20, s.Values<double>("u", 3).Single(), 12);
            Assert.Equal(new[] { new Point3d(0.25, 0.25, 0) }, s.Values<Point3d>("u", 4));
            // Once data flows, the component schedules its next solution 100 ms later.
            Assert.Equal(100, s.Host.Document.ScheduleDelay);
        }

        [Fact]
        public void UdpListenerGoesOnAfterADatagramItCannotReadAndReadsPointDecimalsInAnyCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a decimal comma, so "9.81" must still be read with a point; the finally
            // block restores the thread culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var s = new Script("u = ToolsUdplistener_OBSOLETE", "solve");
                void Send(string text, Func<bool> waiting)
                {
                    using (var client = new UdpClient())
                        client.Send(Encoding.ASCII.GetBytes(text), text.Length, "127.0.0.1", 50025);
                    for (var i = 0; i < 100 && waiting(); i++)
                    {
                        Thread.Sleep(20);
                        s.Then("solve 2");
                    }
                }
                // A two-field datagram cannot be read; the loop waits for its warning to appear.
                Send("0;0", () => s.Messages("u", GH_RuntimeMessageLevel.Warning).Length == 0);
                // A full datagram after the bad one must still be read, so the bad one must not
                // have stopped the listener.
                Send("0;0;9.81;0;0;0;100;false", () => s.Values<object>("u", 0).Length == 0);
                Assert.Equal(new Vector3d(0, 0, 9.81), s.Values<Vector3d>("u", 0).Single());
            }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        [Fact]
        public void UdpListenerKeepsItsPortWhenTheTypedPortIsNoNumber()
        {
            var s = new Script("u = ToolsUdplistener_OBSOLETE");
            var menu = new ToolStripDropDownMenu();
            ((GH_DocumentObject)s.Host["u"]).AppendMenuItems(menu);
            // The port text box sits in a submenu of the component's menu items.
            var box = menu.Items.OfType<ToolStripMenuItem>().SelectMany(i => i.DropDownItems.OfType<ToolStripTextBox>()).Single();
            box.Text = "port";
            // OnKeyDown is protected, so reflection sends the Enter key that commits the typed
            // port.
            typeof(ToolStripControlHost).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { new KeyEventArgs(Keys.Enter) });
            // Text that is not a number leaves the port at 50025.
            Assert.Equal(50025, ((ToolsUdplistener_OBSOLETE)s.Host["u"]).port);
        }

        [Fact]
        public void ItemPickerKeepsAPickedItemPastTheFirst256InACopy()
        {
            var s = new Script("d = ToolsHeteroDispatch", "d.D = " + string.Join("; ", Enumerable.Range(0, 300)), "d.P = 0", "solve",
                "p = SelectionKmp", "p.D = d.0", "solve");
            var pivot = s.Host["p"].Attributes.Pivot;
            // The y offset works out as (28 − 8410)/2 + 20 + 299 · 28 = 4201 px below the pivot,
            // which targets item 299 of 300 with 28 px per row.
            s.Then($"mouse p down {pivot.X + 14} {pivot.Y + (28 - (300 * 28 + 10)) / 2 + 20 + 299 * 28}");
            Assert.Equal(new[] { "{0} 299" }, s.Out("p", "0"));
            // A copy must keep item 299 selected when the same data is wired in again.
            s.Then("copy p q", "q.D = d.0", "solve");
            Assert.Equal(new[] { "{0} 299" }, s.Out("q", "0"));
        }
    }
}
