/*
 * Grasshopper component that keeps an editable list of connections between nodes grouped in
 * levels, where each level holds a counted number of nodes. It turns that list into report
 * strings, PIT/CIT trees, connection lines and an optional flat diagram fitted to a rectangle. The
 * list lives in Hcons. It is reloaded from the PIT input on a reset or in live mode, toggled by a
 * pending NewCon, trimmed to the current node counts, sorted, and saved and restored through Write
 * and Read. Each solve derives NodeCounts first, because trimming, flat indexing and layout all
 * depend on it. Display options are component values set from the context menu.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Heteroptera.Properties;
using Rhino.Geometry;
using Line = Rhino.Geometry.Line;
using Point3d = Rhino.Geometry.Point3d;

namespace Heteroptera
{
    public class InterTopology_OBSOLETE : GH_Component
    {
        public static double Pi = Math.PI;
        private readonly List<string> modes = new List<string>() { "BT", "Center", "Top" };
        public List<netCore.TCon> cons = new List<netCore.TCon>();
        /// <summary>
        /// cons is rebuilt from Hcons on every solve, holding flat-index pairs made by Coner.
        /// </summary>
        public List<netCore.TCon> Cons = new List<netCore.TCon>();
        /// <summary>
        /// The working connection list: sorted, trimmed and persisted by this component.
        /// </summary>
        public List<netCore.HyperCon> Hcons = new List<netCore.HyperCon>();
        /// <summary>
        /// Number of nodes in each level, indexed by level. It is replaced at the start of every
        /// solve.
        /// </summary>
        public List<int> NodeCounts = new List<int>();
        /// <summary>
        /// Adjacency tree built by Pt: one branch per flat node index, listing that node's
        /// neighbours.
        /// </summary>
        public DataTree<int> PTopo = new DataTree<int>();
        public float Sss = 14f;

        private List<netCore.InterNode> Train=new List<netCore.InterNode>();
        private DataTree<Point3d> _points;
        private List<GH_Path> _paths;
        /// <summary>
        /// Read and cleared inside SolveInstance; when true, the next solve reloads Hcons from the
        /// PIT input.
        /// </summary>
        public bool _Reset;
        /// <summary>
        /// When set, the next solve toggles NewCon in Hcons and then clears this flag.
        /// </summary>
        public bool HasNewCon;
        public bool Linear;
        public netCore.HyperCon NewCon;
        public double Size;
        public List<int[]> Straights;

        public InterTopology_OBSOLETE()
            : base("Inter Topology", "InterTopology", "Topology of connected nodes of different branches",
                  Resources.HeteroTitle, Resources.NetSub)
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        /// <summary>
        /// Reading this property while it is true also records a "Reset" undo event, so
        /// SolveInstance reads it only once per solve before clearing it.
        /// </summary>
        private bool Reset
        {
            get
            {
                if (_Reset) RecordUndoEvent("Reset");
                return _Reset;
            }
            set { _Reset = value; }
        }

        protected override Bitmap Icon => Resources.MultiTOPO;

        public override Guid ComponentGuid => new Guid("{35e18f5c-e3ed-4fda-95c5-4ec473b288f2}");

        /// <summary>
        /// The Live and Linear items go to Menu_Clicked; every other item goes to Menu_ModeClicked.
        /// Each item's check state reflects the stored value, and the layout mode defaults to
        /// "Center".
        /// </summary>
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);
            var liveItem=  Menu_AppendItem(menu, "Live", Menu_Clicked, true, GetValue("live", false));
            liveItem.ToolTipText="Auto-responsible to PIT change";
            Menu_AppendSeparator(menu);
            Menu_AppendItem(menu, "Top", Menu_ModeClicked, true, GetValue("mod", "Center") == "Top");
            Menu_AppendItem(menu, "Center", Menu_ModeClicked, true, GetValue("mod", "Center") == "Center");
            Menu_AppendItem(menu, "Bottom", Menu_ModeClicked, true, GetValue("mod", "Center") == "BT");
            Menu_AppendItem(menu, "Stretch", Menu_ModeClicked, true, GetValue("mod", "Center") == "Stretch");
            Menu_AppendSeparator(menu);
            Menu_AppendItem(menu, "Linear", Menu_Clicked, true, GetValue("linear", false)).
                ToolTipText = "Switches between linear or curvy style";
            Menu_AppendItem(menu, "Arcobreanch", Menu_ModeClicked, true, GetValue("Arcobreanch", true)).
                ToolTipText=Resources.InterTopology_AppendAdditionalMenuItems_Draws_arc_for_connection_within_a_branch__intra_connections_;
            Menu_AppendItem(menu, "Upside-Down", Menu_ModeClicked, true, GetValue("UD", false)).
                ToolTipText = "Makes points ordered up to down";
        }

        private void Menu_ModeClicked(object sender, EventArgs e)
        {
            RecordUndoEvent("Mode");
            switch (sender.ToString())
            {
                case "Top":
                    SetValue("mod", "Top");
                    break;
                case "Center":
                    SetValue("mod", "Center");
                    break;
                // The Bottom item is stored as "BT", the key that SolveInstance's layout switch
                // matches.
                case "Bottom":
                    SetValue("mod", "BT");
                    break;
                case "Stretch":
                    SetValue("mod", "Stretch");
                    break;
                // Arcobreanch and Upside-Down are on/off toggles rather than exclusive layout
                // modes.
                case "Arcobreanch":
                    SetValue("Arcobreanch", !GetValue("Arcobreanch", true));
                    break;
                case "Upside-Down":
                    SetValue("UD", !GetValue("UD", false));
                    break;
                default:
                    break;
            }
            // Resolves the component so the new setting takes effect at once.
            ExpireSolution(true);
        }

        private void Menu_Clicked(object sender, EventArgs e)
        {
            // Only "Linear" is matched by text; any other item routed here, in practice Live,
            // toggles the "live" value.
            switch (sender.ToString())
            {
                case "Linear":
                    RecordUndoEvent("linear Mode");
                    SetValue("linear", !GetValue("linear", false));
                    break;

                default:
                    RecordUndoEvent("Live Mode");
                    SetValue("live", !GetValue("live", false));
                    break;
            }
            ExpireSolution(true);
        }

        public override void CreateAttributes()
        {
            m_attributes = new AttInterTopology(this);
        }

        /// <summary>
        /// Lists every node level by level, in order. With NodeCounts {2,1} it returns (0,0),
        /// (0,1), (1,0); a level with count 0 adds nothing.
        /// </summary>
        public List<netCore.InterNode> Retrive()
        {
            int n=0, level=0;
            var set = new List<netCore.InterNode>();
            var counts = NodeCounts.ToArray();
            while (level < counts.Length)
            {
                if (counts[level] > n)
                {
                    set.Add(new netCore.InterNode(level, n++));
                }
                else
                {
                    n = 0;
                    level++;
                }
            }
            return set;
        }

        /// <summary>
        /// Maps a flat index to a level and an index within it by subtracting whole level counts.
        /// With counts {2,3} and n=3, level 0 is skipped (n becomes 1), giving (1,1). Levels with
        /// count 0 are always skipped, and n must be below the total count.
        /// </summary>
        public netCore.InterNode Retrive(int n)
        {
            var counts = NodeCounts.ToArray();
            var level = 0;
            while (counts[level] < n + 1) n -= counts[level++];
            return new netCore.InterNode(level, n);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Number", "N", "Node-Branch capacities as a list of integer numbers",
                                         GH_ParamAccess.list);
            pManager.AddPointParameter("Points", "P", "Topology nodes as a Data-Tree of points", GH_ParamAccess.tree);
            pManager.AddParameter(new HyperItemParam(), "PIT", "Ƥ", "Point Inter-Topology", GH_ParamAccess.tree);
            pManager.AddRectangleParameter("Rect", "R", "Rectangle frame to fit diagram within the viewport frame",
                                           GH_ParamAccess.item);
            // All inputs are optional, so the component still solves with any of them missing.
            for (int i = 0; i < pManager.ParamCount; i++) pManager[i].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_StringParam("Rep", "REP", "Data Report", GH_ParamAccess.list);
            pManager.RegisterParam(new HyperItemParam(), "PIT", "Ƥ", "Point Inter-Topology", GH_ParamAccess.tree);
            pManager.RegisterParam(new HyperItemParam(), "CIT", "Ƈ", "Connection Inter-Topology", GH_ParamAccess.tree);
            pManager.Register_LineParam("Lines", "L", "Connection lines", GH_ParamAccess.item);
            pManager.Register_PointParam("Points", "P", "Remap points branched within the frame", GH_ParamAccess.tree);
            pManager.AddCurveParameter("Curves", "C", "Remap connections within the rectangle frame ",
                                       GH_ParamAccess.list);
        }

        /// <summary>
        /// Each connection is added in both directions: node A goes into node B's branch, and B
        /// into A's. With (0,2), (1,2) and nodeCount 3 the result is {0}:[2], {1}:[2], {2}:[0,1].
        /// EnsurePath gives unconnected nodes an empty branch.
        /// </summary>
        public static DataTree<int> Pt(List<netCore.TCon> connections, int nodeCount)
        {
            var tree = new DataTree<int>();
            foreach (var con in connections)
            {
                tree.Add(con.A, new GH_Path(con.B));
                tree.Add(con.B, new GH_Path(con.A));
            }
            foreach (var branch in tree.Branches) branch.Sort();
            for (var i = 0; i < nodeCount; i++) tree.EnsurePath(i);
            return tree;
        }


        protected override void BeforeSolveInstance()
        {
            // Caches the Linear menu choice once before solving.
            Linear = GetValue("linear", false);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            if (Reset || GetValue("live", false))
            {
                // The PIT input replaces the stored connections only on a reset or in live mode.
                // Otherwise the stored list is kept.
                GH_Structure<HyperindexGoo> tree;
                DA.GetDataTree(2, out tree);
                Hcons=netCore.HyperCon.RetriveHyperCons(tree);
                Reset = false;
            }
            var numbers = new List<int>();
            var pts = new GH_Structure<GH_Point>();
            DA.GetDataTree(1, out pts);
            var pointCounts = pts.Branches.Select(i => i.Count).ToList();
            // Node counts come from the N input when it sums above 0. Otherwise they come from the
            // point-branch sizes, for example branches of 3 and 4 points give {3,4]. If neither
            // applies, the list is empty.
            NodeCounts = DA.GetDataList(0, numbers) && numbers.Sum() > 0
                                ? numbers.ToList()
                                : pointCounts.Sum() > 0
                                      ? pointCounts
                                      : new List<int>();
            var levelCount = NodeCounts.Count;
            // With no points, one path per level is made: {0}, {1} and so on.
            _paths = pts.IsEmpty
                         ? Enumerable.Range(0, levelCount).Select(i => new GH_Path(i)).ToList()
                         : pts.Paths.ToList();
            if (HasNewCon)
            {
                HasNewCon = false;
                RecordUndoEvent("Connection");
                // A pending connection toggles: a matching entry is removed, and a missing one is
                // added.
                var at = Hcons.FindIndex(i => i.A == NewCon.A && i.B == NewCon.B);
                if (at < 0) Hcons.Add(NewCon);
                else Hcons.RemoveAt(at);
            }
            _points = new DataTree<Point3d>();
            foreach (var path in _paths)
            {
                // EnsurePath gives a missing path an empty list, so AddRange never receives null.
                _points.AddRange(pts.EnsurePath(path).Select(i => i.Value), path);
            }
            // Drops connections that point past the current counts, for example after N shrinks.
            // This must happen before Coner and the layout index into levels.
            Hcons.RemoveAll(Excess);
            // If N asks for more levels than there are point branches, new paths continue from the
            // last one: with last path {0;2} and 5 levels over 3 paths, {0;3} and {0;4} are added.
            if (_paths.Count < levelCount)
            {
                var path = _paths.Last();
                var i = path.Indices.Last();
                path = path.CullElement();
                while (_paths.Count < levelCount) _paths.Add(path.AppendElement(++i));
            }
            // Sorting by A level, A index, B level and B index keeps the report, the trees and the
            // saved order stable.
            Hcons = Hcons
                    .OrderBy(i => i.A.Level).ThenBy(i => i.A.Index).ThenBy(i => i.B.Level)
                    .ThenBy(i => i.B.Index).ToList();
            cons = Hcons.Select(Coner).ToList();
            PTopo = Pt(cons, NodeCounts.Sum());
            if (_points.DataCount > 1 && Hcons.Count > 0)
                DA.SetDataList("Lines", Hcons.Where(i => Inside(i.A) && Inside(i.B)).Select(Liner));
            DA.SetDataList("Rep",
                           Hcons.Select(i => string.Format("A:{0};{1}  ", i.A.Level, i.A.Index) +
                                             $"B:{i.B.Level};{i.B.Index}"));
            var core = new netCore(Hcons, NodeCounts.ToArray());
            DA.SetDataTree(1, core.PIT);
            DA.SetDataTree(2, core.CIT);
            var rec = new Rectangle3d();
            // The layout runs only when a rectangle is supplied and there is at least one level.
            if (!DA.GetData(3, ref rec) || levelCount == 0) return;
            rec.RecenterPlane(Point3d.Origin);
            // Columns span the width. For example, width 10 with 5 levels gives a gap of 2.5,
            // while 1 or 2 levels use the full width, so 2 levels land on both edges.
            double gapX = levelCount < 3 ? rec.Width : (rec.Width / (levelCount - 1)), hSteps;
            var points = new DataTree<Point3d>();
            // Spacing comes from the tallest level. For example, height 8 with a maximum of 5
            // nodes gives 2, so the tallest column fills the height. A maximum of 1 gives 0.
            hSteps = NodeCounts.Max() > 1 ? rec.Height / (NodeCounts.Max() - 1) : 0; //max node count
            var mode = GetValue("mod", "Center");
            var upsideDown = GetValue("UD", false);

            for (var i = 0; i < levelCount; i++)
            {
                var column = new List<Point3d>();
                var count = NodeCounts[i];
                var x = i * gapX + rec.X.T0;
                double y = 0, span;
                switch (mode)
                {
                    // Stretch gives each column its own spacing so that it fills the whole height.
                    // A single node sits at the rectangle's vertical centre.
                    case "Stretch":
                        if (count == 1)
                        {
                            column.Add(new Point3d(x, rec.Center.Y, 0));
                            break;
                        }
                        hSteps = rec.Height / (count - 1);
                        y = rec.Y.T0;
                        for (int a = 0; a < count; a++) column.Add(new Point3d(x, y + a * hSteps, 0));
                        break;
                    // With Y from -4 to 4, spacing 2 and 3 nodes: Top starts at 0 (0, 2, 4),
                    // Center at -2 (-2, 0, 2) and BT at -4 (-4, -2, 0). All three share the loop
                    // at "do". An unknown mode leaves the column empty.
                    case "Top":
                        span = (count - 1) * hSteps;
                        y = rec.Y.T1 - span;
                        goto case "do";
                    case "Center":
                        span = (count - 1) * hSteps;
                        y = rec.Y.T0 + (rec.Height - span) / 2;
                        goto case "do";
                    case "BT":
                        y = rec.Y.T0;
                        goto case "do";
                    case "do":
                        for (int a = 0; a < count; a++) column.Add(new Point3d(x, y + hSteps * a, 0));
                        break;
                    default:
                        break;
                }
                // Reversing the column puts index 0 at the top.
                if (upsideDown) column.Reverse();
                points.AddRange(column.ToList(), new GH_Path(i));
            }
            DA.SetDataTree(4, points);
            var arcWithin = GetValue("Arcobreanch", true);
            var curves = new List<Curve>();
            foreach (var con in Hcons)
            {
                // Endpoints are taken from the remapped layout by level position, not from the
                // input points.
                var line = new Line(points.Branches[con.A.Level][con.A.Index], points.Branches[con.B.Level][con.B.Index]);
                // Same-level connections become arcs, or straight lines when Arcobreanch is off.
                // Connections between levels become straight lines when Linear is on, and S-shaped
                // curves otherwise.
                if (con.Samelevel)
                    curves.Add(arcWithin ? Arcer(line).ToNurbsCurve() : line.ToNurbsCurve());
                else
                    curves.Add(Linear ? line.ToNurbsCurve() : Bezier(line));
            }
            DA.SetDataList(5, curves);
        }

        /// <summary>
        /// Flipping makes the lower point the start. Leaving it with a +X tangent then bends a
        /// vertical chord into a half circle that bulges toward +X.
        /// </summary>
        private Arc Arcer(Line line)
        {
            if (line.Direction.Y < 0) line.Flip();
            return new Arc(line.From, Vector3d.XAxis, line.To);
        }

        /// <summary>
        /// Spaces n points g apart vertically at p.X; m scales the shift that centres them on p.
        /// For example, p.Y=0, n=3, g=2 and m=1 give -2, 0, 2.
        /// </summary>
        private List<Point3d> gapper(Point3d p, int n, double g, int m)
        {
            var span = g * (n - 1);
            var startY = p.Y - span / 2 * m;
            var points = new List<Point3d>();
            for (var i = 0; i < n; i++) points.Add(new Point3d(p.X, startY + g * i, 0));
            return points;
        }

        /// <summary>
        /// Sorting by X makes the left endpoint the start. The four points form a cubic with
        /// horizontal end tangents: (0,0) to (4,2) uses (0,0), (2,0), (2,2), (4,2).
        /// </summary>
        private static Curve Bezier(Line l)
        {
            var ends = new List<Point3d> { l.From, l.To };
            ends.Sort();
            var dif = Vector3d.XAxis * (ends[1].X - ends[0].X) / 2;

            var start = ends[0];
            var end = ends[1];
            ends = new List<Point3d> { start, start + dif, end - dif, end };
            return NurbsCurve.Create(false, 3, ends);
        }

        /// <summary>
        /// Uses the input points, not the remapped layout.
        /// </summary>
        private Line Liner(netCore.HyperCon c)
        {
            return new Line(_points.Branches[c.A.Level][c.A.Index],_points.Branches[c.B.Level][c.B.Index]);
        }

        #region IO

        /// <summary>
        /// Each connection is stored as four consecutive "HCON" entries: A level, A index, B level,
        /// B index. C.Count records how many connections there are.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            int index = 0;
            writer.SetInt32("C.Count", Hcons.Count);
            foreach (var con in Hcons)
            {
                writer.SetInt32("HCON", index++, con.A.Level);
                writer.SetInt32("HCON", index++, con.A.Index);
                writer.SetInt32("HCON", index++, con.B.Level);
                writer.SetInt32("HCON", index++, con.B.Index);
            }
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            // Reads four entries per connection starting at i*4, in the same order Write used.
            // Hcons is cleared first, so the saved list replaces any current one.
            var count = reader.GetInt32("C.Count");
            Hcons.Clear();
            for (var i = 0; i < count; i++)
            {
                var index = i * 4;
                Hcons.Add(new netCore.HyperCon(
                              reader.GetInt32("HCON", index++),
                              reader.GetInt32("HCON", index++),
                              reader.GetInt32("HCON", index++),
                              reader.GetInt32("HCON", index)));
            }

            return base.Read(reader);
        }

        #endregion

        #region Extra

        /// <summary>
        /// Short-circuiting avoids indexing past NodeCounts. With {2,3}, both (1,3) and (2,0) count
        /// as excess.
        /// </summary>
        private bool Excess(netCore.InterNode a)
        {
            return a.Level >= NodeCounts.Count || a.Index >= NodeCounts[a.Level];
        }

        private bool Excess(netCore.HyperCon con)
        {
            return Excess(con.A) || Excess(con.B);
        }

        /// <summary>
        /// Same check as Excess, but against the input point branches by position.
        /// </summary>
        private bool Inside(netCore.InterNode a)
        {
            return a.Level < _points.Branches.Count && a.Index < _points.Branches[a.Level].Count;
        }

        /// <summary>
        /// The -1 is passed as the TCon's first argument. The endpoints become their OveralIndex
        /// values over NodeCounts, which Pt uses as branch numbers.
        /// </summary>
        private netCore.TCon Coner(netCore.HyperCon con)
        {
            return new netCore.TCon(-1, con.A.OveralIndex(NodeCounts), con.B.OveralIndex(NodeCounts));
        }

        #endregion
    }
}
