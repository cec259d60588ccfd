/*
 * Grasshopper component that keeps a set of connections between nodes arranged in levels, each
 * level holding a set number of nodes. A solve first works out the per-level node counts from the
 * PIT tree, the point tree, the tags or the N list, in that order of preference. It rebuilds the
 * node list when the counts change, applies any pending toggled connection, and can reload all
 * connections from PIT. It then outputs a report, PIT/CIT trees built by netCore, lines between
 * the input points, and a diagram of points and curves fitted into a rectangle. Menu choices are
 * stored with SetValue and read back during the solve; connections survive file saves through
 * Write and Read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper;
using Grasshopper.Kernel;
using static Heteroptera.netCore;
using Heteroptera.Properties;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Grasshopper.Kernel.Data;
using System.Linq;

namespace Heteroptera
{
    public class InterTopologyComponent : GH_Component
    {
        /// <summary>
        /// Copy of the input point tree, rebuilt each solve; Liner indexes it by branch number as
        /// level, so branch order must match level order.
        /// </summary>
        DataTree<Point3d> _points;
        public bool _Reset;
        public List<netCore.TCon> Cons = new List<netCore.TCon>();
        public List<HyperCon> Hcons;
        public bool Linear;
        /// <summary>
        /// Node count of each level; level i holds NodeCounts[i] nodes, and Excess, the node
        /// rebuild and the layout all index into it.
        /// </summary>
        public List<int> NodeCounts = new List<int>();
        public static double Pi = Math.PI;
        /// <summary>
        /// Hash of the NodeCounts list at the last node rebuild; a solve rebuilds Internodes and
        /// remaps Hcons whenever the current hash differs.
        /// </summary>
        int StructureHash = 0;
        /// <summary>
        /// Pending connection; when non-null at solve time it is toggled in Hcons and then cleared
        /// so it applies only once.
        /// </summary>
        public netCore.TCon tcon;
        public List<InterNode> Internodes;
        List<netCore.TCon> readingcons;
        public List<List<string>> tags = new List<List<string>>();
        public InterTopologyComponent() : base("Inter Topology", "InterTopologyComponent", "Topology of connected nodes of different branches", Resources.HeteroTitle, Resources.NetSub)
        {
            Internodes = new List<InterNode>();
            Hcons = new List<HyperCon>();
        }

        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }
        bool Reset
        {
            // Reading a true Reset also records an undo event, so the reload of connections from
            // PIT can be undone.
            get
            {
                if (_Reset) RecordUndoEvent("Reset");
                return _Reset;
            }
            set { _Reset = value; }
        }
        protected override System.Drawing.Bitmap Icon { get { return Resources.MultiTOPO; } }

        public override Guid ComponentGuid
        {
            get { return new Guid("{35e18f5c-e3ed-4fda-95c5-4ec473b288f2}"); }
        }

        public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {

            Menu_AppendSeparator(menu);
            Menu_AppendItem(menu, "Live", Menu_Clicked, true, GetValue("live", false)).ToolTipText = "Auto-responsible to PIT change";
            Menu_AppendSeparator(menu);
            Menu_AppendItem(menu, "Top", Menu_ModeClicked, true, GetValue("MODE", "Center") == "Top");
            Menu_AppendItem(menu, "Center", Menu_ModeClicked, true, GetValue("MODE", "Center") == "Center");
            // The Bottom mode is stored as "BT", which is the value the layout switch tests for.
            Menu_AppendItem(menu, "Bottom", Menu_ModeClicked, true, GetValue("MODE", "Center") == "BT");
            Menu_AppendItem(menu, "Stretch", Menu_ModeClicked, true, GetValue("MODE", "Center") == "Stretch");
            Menu_AppendSeparator(menu);
            Menu_AppendItem(menu, "Linear", Menu_Clicked, true, GetValue("linear", false)).ToolTipText = "Switches between linear or curvy style";
            Menu_AppendItem(menu, "Arcobreanch", Menu_ModeClicked, true, GetValue("Arcobreanch", true)).ToolTipText = Resources.InterTopology_AppendAdditionalMenuItems_Draws_arc_for_connection_within_a_branch__intra_connections_;
            Menu_AppendItem(menu, "Upside-Down", Menu_ModeClicked, true, GetValue("UD", false)).ToolTipText = "Makes points ordered up to down";
        }
        private void Menu_ModeClicked(object sender, EventArgs e)
        {
            RecordUndoEvent("Mode");
            // ToolStripItem.ToString returns the item text, so the cases match the menu labels
            // given above.
            switch (sender.ToString())
            {
                case "Top": SetValue("MODE", "Top"); break;
                case "Center": SetValue("MODE", "Center"); break;
                case "Bottom": SetValue("MODE", "BT"); break;
                case "Stretch": SetValue("MODE", "Stretch"); break;
                case "Arcobreanch": SetValue("Arcobreanch", !GetValue("Arcobreanch", true)); break;
                case "Upside-Down": SetValue("UD", !GetValue("UD", false)); break;
            }
            ExpireSolution(true);
        }
        private void Menu_Clicked(object sender, EventArgs e)
        {
            switch (sender.ToString())
            {
                case "Linear": RecordUndoEvent("linear Mode"); SetValue("linear", !GetValue("linear", false)); break;
                // Every item other than Linear that uses this handler is Live, which makes the
                // solve reload connections from PIT on each run.
                default: RecordUndoEvent("Live Mode"); SetValue("live", !GetValue("live", false)); break;
            }
            ExpireSolution(true);
        }
        public override void CreateAttributes()
        {
            m_attributes = new AttInterTopology(this);
        }
        List<string> modes = new List<string>() { "BT", "Center", "Top" };
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Number", "N", "Node-Branch capacities as a list of integer numbers", GH_ParamAccess.list);
            pManager.AddPointParameter("Points", "P", "Topology nodes as a Data-Tree of points", GH_ParamAccess.tree);
            pManager.AddParameter(new HyperItemParam(), "PIT", Resources.PIT, "Point Inter-Topology", GH_ParamAccess.tree);
            pManager.AddRectangleParameter("Rect", "R", "Rectangle frame to fit diagram within the viewport frame", GH_ParamAccess.item);
            pManager.AddTextParameter("Tags", "S", "Strings as items' tag", GH_ParamAccess.tree);

            for (int i = 0; i < pManager.ParamCount; i++)
                pManager[i].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_StringParam("Rep", "REP", "Data Report", GH_ParamAccess.list);
            pManager.RegisterParam(new HyperItemParam(), "PIT", Resources.PIT, "Point Inter-Topology", GH_ParamAccess.tree);
            pManager.RegisterParam(new HyperItemParam(), "CIT", Resources.CIT, "Connection Inter-Topology", GH_ParamAccess.tree);
            pManager.Register_LineParam("Lines", "L", "Connection lines", GH_ParamAccess.item);
            pManager.Register_PointParam("Points", "P", "Remap points branched within the frame", GH_ParamAccess.tree);
            pManager.AddCurveParameter("Curves", "C", "Remap connections within the rectangle frame ", GH_ParamAccess.list);
        }

        /// <summary>
        /// Groups the paths by their second-to-last index and counts the paths in each group,
        /// giving one node count per level; for example paths {0;0}, {0;1}, {1;0} give [2, 1].
        /// Paths need at least two indices.
        /// </summary>
        List<int> CountPerLevel(IEnumerable<GH_Path> paths)
       => paths.GroupBy(i => i.Indices[i.Indices.Length - 2]).ToDictionary(i => i.Key, i => i.Count()).Values.ToList();
        protected override void BeforeSolveInstance() => Linear = GetValue("linear", false);
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<HyperindexGoo> PIT;
            DA.GetDataTree(2, out PIT);
            GH_Structure<GH_Point> pointTree;
            DA.GetDataTree(1, out pointTree);

            List<int> pointCounts = new List<int>();
            bool hasPoints = pointTree.Any();
            if (hasPoints) pointCounts = pointTree.Branches.Select(i => i.Count).ToList();

            GH_Structure<GH_String> tagTree; DA.GetDataTree(4, out tagTree); if (tagTree.Count() > 0) tags = tagTree.Branches.Select(b => b.Select(i => i.Value).ToList()).ToList(); else tags.Clear();


            if (PIT.Any())
            {
                NodeCounts = CountPerLevel(PIT.Paths);
                // With PIT present, each branch of the point tree must hold as many points as its
                // level has nodes, otherwise Liner and the remap would index past the data.
                if (hasPoints && !NodeCounts.SequenceEqual(pointCounts))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The Number of BackNodes doesn't match the structure !!");
                    return;
                }
                // Tags are checked only by their total count against the total node count, not per
                // branch.
                if (tags.Any() && (NodeCounts.Sum() != tags.Sum(i => i.Count)))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The Number of Tags doesn't match the structure !!");
                    return;
                }
            }
            else
            {
                List<int> numbers = new List<int>();
                // Without PIT, counts come from point branch sizes, else tag branch sizes, else
                // the N list, else an empty list that yields no nodes.
                NodeCounts = hasPoints ? pointCounts : tags.Any() ? tags.Select(i => i.Count).ToList() : DA.GetDataList(0, numbers) ? numbers : new List<int>();
            }


            // List<int> does not override GetHashCode, so this compares list identity rather than
            // contents; any newly assigned NodeCounts list triggers the rebuild.
            if (NodeCounts.GetHashCode() != StructureHash)
            {
                Internodes.Clear();
                for (int level = 0; level < NodeCounts.Count; level++)
                    for (int j = 0; j < NodeCounts[level]; j++)
                        Internodes.Add(new InterNode(level, j) { GlobalID = Internodes.Count });

                // Connections whose endpoints no longer exist are removed first, so Retrieve only
                // looks up nodes that fit within the new counts.
                Hcons.RemoveAll(Excess);
                // Swaps each endpoint for the matching entry of Internodes, which replaces, for
                // example, the bare nodes created in Read with the current node objects.
                Hcons = Hcons.Select(i => new HyperCon(Retrieve(i.A), Retrieve(i.B), i.Tc)).ToList();
                StructureHash = NodeCounts.GetHashCode();
            }

            var levelCount = NodeCounts.Count;

            // The cast to object makes this a reference null check that bypasses any equality
            // operator TCon may define.
            if ((object) tcon != null)
            {
                RecordUndoEvent("Connection");
                var hc = new HyperCon(Internodes[tcon.A], Internodes[tcon.B], tcon);
                // Toggle: an existing equal connection is removed, otherwise it is added and the
                // list re-sorted so the report and outputs keep a stable order.
                if (Hcons.Contains(hc)) Hcons.Remove(hc);
                else
                {
                    Hcons.Add(hc);
                    Hcons.Sort();
                }
                tcon = null;
            }

            _points = new DataTree<Point3d>();
            foreach (var path in pointTree.Paths) _points.AddRange(pointTree.EnsurePath(path).Select(i => i.Value), path);
            // Live mode or a Reset replaces all stored connections with those read from PIT, and
            // only when PIT holds data.
            if ((Reset || GetValue("live", false)) && PIT.Any())
            {
                Hcons.Clear();
                Hcons = HyperCon.RetriveHyperCons(PIT, Internodes);
                Reset = false;
            }

            // Lines need at least two input points; each connection is drawn between the points at
            // its endpoints' branch and index.
            if (_points.DataCount > 1 && Hcons.Count > 0) DA.SetDataList("Lines", Hcons.Select(Liner));
            DA.SetDataList("Rep", Hcons.Select(i =>
            $"A:{i.A.Level};{i.A.Index}  " +
            $"B:{i.B.Level};{i.B.Index}"));                     //Report

            netCore core = new netCore(Internodes, Hcons);
            AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, core.Count.ToString());
            DA.SetDataTree(1, core.GetPIT());
            DA.SetDataTree(2, core.GetCIT());

            Rectangle3d frame = default(Rectangle3d);
            // Without a rectangle or with no levels the diagram outputs are skipped, while the
            // report and PIT/CIT are already set.
            if (!DA.GetData(3, ref frame) || levelCount == 0) return;

            // Moves the rectangle's plane origin to the world origin; the code then uses the
            // frame.X and frame.Y intervals as coordinates.
            frame.RecenterPlane(Point3d.Origin);
            // Levels are spread evenly across the width; 5 levels in a width of 10 give gapX =
            // 2.5, while 1 or 2 levels use the full width as the step.
            double gapX = levelCount < 3 ? frame.Width : frame.Width / (levelCount - 1);

            DataTree<Point3d> remapped = new DataTree<Point3d>();   //Remap

            // The vertical step comes from the largest level, so that level exactly fills the
            // height; a largest count of 5 in a height of 8 gives 2. A maximum of 1 gives 0, which
            // avoids dividing by zero.
            double gapY = NodeCounts.Max() > 1 ? frame.Height / (NodeCounts.Max() - 1) : 0;
            var mode = GetValue("MODE", "Center");
            bool upsideDown = GetValue("UD", false);
            for (int i = 0; i < levelCount; i++)
            {

                var column = new List<Point3d>();
                var count = NodeCounts[i];
                var x = i * gapX + frame.X.T0;
                double startY = 0;
                // Height taken up by this column at the common step; Top and Center use it to
                // place the first point.
                var span = (count - 1) * gapY;

                switch (mode)
                {
                    // Stretch gives each column its own step so that every level fills the full
                    // height; a single node sits at the frame's centre height.
                    case "Stretch":
                        if (count == 1) { column.Add(new Point3d(x, frame.Center.Y, 0)); break; }
                        // gapY is overwritten per column here; after that only Stretch reads it,
                        // since span is not used in this mode.
                        gapY = frame.Height / (count - 1);
                        startY = frame.Y.T0;
                        for (int z = 0; z < count; z++) column.Add(new Point3d(x, startY + z * gapY, 0));
                        break;
                    case "Top":
                        startY = frame.Y.T1 - span;
                        for (int j = 0; j < count; j++) column.Add(new Point3d(x, startY + gapY * j, 0));
                        break;
                    case "Center":
                        // Centres the column: with height 8, count 3 and step 2, span is 4 and
                        // startY = frame.Y.T0 + 2.
                        startY = (frame.Y.T0) + (frame.Height - span) / 2;
                        for (int j = 0; j < count; j++) column.Add(new Point3d(x, startY + gapY * j, 0));
                        break;
                    case "BT":
                        startY = frame.Y.T0;
                        for (int j = 0; j < count; j++) column.Add(new Point3d(x, startY + gapY * j, 0));
                        break;
                    case "do":
                        for (int j = 0; j < count; j++) column.Add(new Point3d(x, startY + gapY * j, 0));
                        break;
                }
                // Upside-down reverses the order within the column only, so index 0 moves to the
                // other end.
                if (upsideDown) column.Reverse();
                remapped.AddRange(column.ToList(), new GH_Path(i));
            }
            DA.SetDataTree(4, remapped);

            bool arcWithin = GetValue("Arcobreanch", true);
            List<Curve> curves = new List<Curve>();
            foreach (var con in Hcons)
            {
                // Endpoints are looked up in the remapped tree, whose branch i is level i, using
                // each node's level and index.
                var line = new Line(remapped.Branches[con.A.Level][con.A.Index], remapped.Branches[con.B.Level][con.B.Index]);
                // Connections within one level get an arc or a straight line depending on the
                // Arcobreanch option; those between levels get a straight line in linear mode or
                // an S-shaped Bezier otherwise.
                if (con.SameLevel) curves.Add(arcWithin ? Arcer(line).ToNurbsCurve() : line.ToNurbsCurve()); else curves.Add(Linear ? line.ToNurbsCurve() : Bezier(line));
            }
            DA.SetDataList(5, curves);
        }
        InterNode Retrieve(InterNode a) => Internodes[Internodes.IndexOf(a)];
        Arc Arcer(Line line)
        {
            // Orients the line upward so the arc always starts from the lower point with a tangent
            // along +X.
            if (line.Direction.Y < 0) line.Flip();
            return new Arc(line.From, Vector3d.XAxis, line.To);
        }
        /// <summary>
        /// Returns n points stacked g apart at p.X; m = 1 centres them on p.Y, m = 0 starts at p.Y.
        /// For n = 3, g = 2, m = 1 the span is 4 and startY = p.Y - 2.
        /// </summary>
        List<Point3d> gapper(Point3d p, int n, double g, int m)
        {
            double span = g * (n - 1);
            var startY = p.Y - (span / 2) * m;
            List<Point3d> points = new List<Point3d>();
            for (int i = 0; i < n; i++) points.Add(new Point3d(p.X, startY + g * i, 0));
            return points;
        }
        static Curve Bezier(Line l)
        {
            // Sorting puts the point with the smaller X first, so the curve always runs left to
            // right.
            var ends = new List<Point3d>() { l.From, l.To }; ends.Sort();
            // Each inner control point lies half the horizontal distance away along X, giving
            // horizontal end tangents. From (0,0) to (4,2) the control points are (0,0), (2,0),
            // (2,2), (4,2).
            Vector3d d = Vector3d.XAxis * (ends[1].X - ends[0].X) / 2;
            Point3d P0 = ends[0], P3 = ends[1];
            ends = new List<Point3d>() { P0, P0 + d, P3 - d, P3 };
            // Four points with degree 3 form a single cubic Bezier segment.
            return NurbsCurve.Create(false, 3, ends);
        }
        Line Liner(HyperCon c) => new Line(_points.Branches[c.A.Level][c.A.Index], _points.Branches[c.B.Level][c.B.Index]);
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            var index = 0;
            writer.SetInt32("C.Count", Hcons.Count);
            // Each connection is written as four integers under the "HCON" key in the order
            // A.Level, A.Index, B.Level, B.Index, so connection i uses indices 4i to 4i+3.
            foreach (HyperCon c in Hcons) { writer.SetInt32("HCON", index++, c.A.Level); writer.SetInt32("HCON", index++, c.A.Index); writer.SetInt32("HCON", index++, c.B.Level); writer.SetInt32("HCON", index++, c.B.Index); }
            return base.Write(writer);

        }
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            var count = reader.GetInt32("C.Count"); Hcons.Clear();
            for (int i = 0; i < count; i++)
            {
                var index = i * 4;
                // Index starts at i*4 and the four reads use it in the same order as Write. The
                // endpoints are bare nodes with no TCon; the next node rebuild swaps them for
                // Internodes entries.
                Hcons.Add(new HyperCon(new InterNode(reader.GetInt32("HCON", index++), reader.GetInt32("HCON", index++)), new InterNode(reader.GetInt32("HCON", index++), reader.GetInt32("HCON", index++)), null));
            }
            return base.Read(reader);
        }

        /// <summary>
        /// The level check runs first, so NodeCounts[a.Level] is only read for a level that exists.
        /// </summary>
        bool Excess(InterNode a) => (a.Level >= NodeCounts.Count || a.Index >= NodeCounts[a.Level]);
        bool Excess(HyperCon con) => Excess(con.A) || Excess(con.B);

    }
}
