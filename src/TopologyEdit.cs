/*
 * Holds an editable undirected network as a node count plus a list of connections. It outputs this
 * as a point topology tree (the neighbours of each node) and a connection topology tree (the two
 * nodes of each connection). Each solve applies pending changes in order: a reset that rebuilds
 * connections from the P.Topo input, then a node count from the Number input, then a single toggle
 * of the connection held in Wait. Write saves the node count and connections with the document and
 * Read restores them, and CreateAttributes installs the custom AttTopoedit attributes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Grasshopper;

namespace Heteroptera
{
    public class TopologyEdit : GH_Component
    {
        /// <summary>
        /// Connections are stored with A not greater than B and sorted by A then B after each
        /// solve, and their position is the connection index in C.Topo.
        /// </summary>
        public List<Con> Cons = new List<Con>();
        public float DiagramSize;
        public bool Reset;
        public double Size;
        public List<int[]> Straights;
        public Con Wait;
        public bool Waiting;
        public static double Pi = Math.PI;
        public TopologyEdit() : base("Network Editor", "NetworkEditor", "Edit the topology of a network or create a network by topology", Properties.Resources.HeteroTitle, Properties.Resources.NetSub)
        {
        }
        protected override Bitmap Icon => Properties.Resources.te;
        public override Guid ComponentGuid => new Guid("{e5c0836b-4b6c-4bba-96d7-b116625ce07e}");
        public int NodeCount = 8;
        public DataTree<int> PTopo = new DataTree<int>();

        public override void CreateAttributes() { m_attributes = new AttTopoedit(this); }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Number", "", "Node Number", GH_ParamAccess.item);
            pManager.AddIntegerParameter("P.Topo", "", "Point Topology", GH_ParamAccess.tree);
            pManager[0].Optional = true;
            pManager[1].Optional = true;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("P.Topo", "", "Point Topology", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("C.Topo", "", Properties.Resources.CT_s, GH_ParamAccess.tree);
        }
        protected override void BeforeSolveInstance()
        {
            Straights = new List<int[]>();
            DiagramSize = 100;
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            if (Reset)
            {
                RecordUndoEvent("Reset.PIT");
                Reset = false;
                GH_Structure<GH_Integer> ptopo;
                da.GetDataTree(1, out ptopo);
                // The node count follows the number of input branches, falling back to 8 when
                // fewer than two branches arrive.
                NodeCount = ptopo.PathCount < 2 ? 8 : ptopo.PathCount;
                Cons = ConsFromTopology(ptopo);
            }
            var number = 0;
            if (da.GetData(0, ref number))
                if (number > 1)
                {
                    NodeCount = number;
                    if (NodeCount < 2) NodeCount = 2;
                    // Since A never exceeds B, testing B drops every connection that touches a
                    // node at or above the new count.
                    Cons = Cons.Where(i => i.B < NodeCount).ToList();
                }
            // The diagram size grows with the square root of the node count; for example, 8 nodes
            // give about 113.
            DiagramSize = 40 * (float)Math.Sqrt(NodeCount);
            if (Waiting)
            {
                Waiting = false;
                // Self-connections are ignored. Otherwise the connection is removed when present
                // and added when absent, so one request toggles it.
                if (Wait.IsNormal)
                {
                    RecordUndoEvent("Connection");
                    // IndexOf relies on struct field equality, which works because Con stores its
                    // ends in sorted order, so (3,1) matches (1,3).
                    var index = Cons.IndexOf(Wait);
                    if (index < 0) Cons.Add(Wait);
                    else Cons.RemoveAt(index);
                }
            }

            Cons = Cons.OrderBy(i => i.A).ThenBy(i => i.B).ToList();
            PTopo = Pt(Cons, NodeCount);
            da.SetDataTree(0, PTopo);
            da.SetDataTree(1, Ct(Cons));
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            var index = 0;
            writer.SetInt32("NN", NodeCount);
            writer.SetInt32("Count", Cons.Count);
            foreach (var i in Cons)
            {
                // Connections are flattened into one indexed series, with A at 2k and B at 2k+1,
                // and Read uses the same layout.
                writer.SetInt32("cons", index++, i.A);
                writer.SetInt32("cons", index++, i.B);
            }
            return base.Write(writer);
        }
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            NodeCount = reader.GetInt32("NN");
            var count = reader.GetInt32("Count");
            Cons.Clear();
            for (var i = 0; i < count; i++)
                Cons.Add(new Con(reader.GetInt32("cons", i * 2), reader.GetInt32("cons", i * 2 + 1)));
            return base.Read(reader);
        }

        /// <summary>
        /// Copies each branch's integer values into a plain DataTree under the same path.
        /// </summary>
        private DataTree<int> Treemaker(GH_Structure<GH_Integer> structure)
        {
            var tree = new DataTree<int>();
            foreach (var path in structure.Paths)
                tree.AddRange(structure.EnsurePath(path).Select(i => i.Value), path);
            return tree;
        }

        private static List<Con> ConsFromTopology(GH_Structure<GH_Integer> ptopo)
        {
            var cons = new List<Con>();
            for (var i = 0; i < ptopo.Branches.Count; i++)
            {
                // The branch position is taken as the node index, and only neighbours above it are
                // kept, so a connection listed from both ends is created once. For example,
                // branches {1,2} and {0} give (0,1) and (0,2).
                var higher = ptopo.Branches[i].Select(j => j.Value).Where(j => j > i).ToList();
                higher.ForEach(j => cons.Add(new Con(i, j)));
            }
            return cons;
        }

        private static DataTree<int> Pt(List<Con> cons, int nodeCount)
        {
            var tree = new DataTree<int>();
            foreach (var con in cons)
            {
                // Each end is added to the branch of the other end, and branches are keyed by node
                // index.
                tree.Add(con.A, new GH_Path(con.B));
                tree.Add(con.B, new GH_Path(con.A));
            }
            foreach (var branch in tree.Branches)
                branch.Sort();
            // EnsurePath adds empty branches for nodes without connections, so every node below
            // the count has a branch.
            for (var i = 0; i < nodeCount; ++i)
                tree.EnsurePath(i);
            return tree;
        }
        private static DataTree<int> Ct(List<Con> cons)
        {
            var tree = new DataTree<int>();
            var index = 0;
            foreach (var con in cons)
            {
                var path = new GH_Path(index++);
                tree.Add(con.A, path);
                tree.Add(con.B, path);
            }
            return tree;
        }
        public struct Con
        {
            public int A;
            public int B;
            public bool IsNormal;
            public Con(int a, int b)
            {
                // Ends are stored smallest first, so the same pair compares equal whatever order
                // it was given in.
                IsNormal = a != b;
                if (a > b)
                {
                    A = b;
                    B = a;
                }
                else
                {
                    A = a;
                    B = b;
                }
            }
        }
    }
}
