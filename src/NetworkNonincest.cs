/*
 * Builds a network that only joins points from different branches of a point tree. Each point
 * becomes a node numbered in flattened branch order. Each cross-branch pair whose distance lies in
 * the interval becomes a candidate line. Candidates are then kept shortest first until a node
 * reaches the junction limit. The kept lines are output directly, and their topology goes to
 * netCore to build the point and connection topology trees.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Heteroptera.Properties;
using Rhino.Geometry;

namespace Heteroptera
{
    public class NetworkNonincest : GH_Component
    {
        public NetworkNonincest()
            : base("Inter Network", "N-Net",
                "Create a Inter-Network between adjacent points from multiple sets",
                Resources.HeteroTitle, Resources.NetSub)
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        protected override Bitmap Icon
        {
            get { return Resources.c_Noninsent_Network; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{e116599e-fe54-48ec-a6a3-5f5989a68ae1}"); }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Point-Tree to create a Inter-Network from", GH_ParamAccess.tree);
            pManager.AddIntervalParameter("Distance", "d", "Searching Distance to join", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Number", "n", "The maximum number of junction from each node", GH_ParamAccess.item, 1);
        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.RegisterParam(new HyperItemParam(), "PIT", Resources.PIT, "Point Inter-Topology", GH_ParamAccess.tree);
            pManager.RegisterParam(new HyperItemParam(), "CIT", Resources.CIT, "Connection Inter-Topology", GH_ParamAccess.tree);

            pManager.Register_LineParam(Resources.NetSub, "L", "Network lines", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            GH_Structure<GH_Point> points = new GH_Structure<GH_Point>();
            Interval distance = new Interval();
            int maxJunctions = 0;

            da.GetDataTree(0, out points);
            da.GetData(1, ref distance);
            da.GetData(2, ref maxJunctions);

            List<netCore.InterNode> nodes = new List<netCore.InterNode>();
            // branchtable has the same shape as the tree, so branchtable[i][k] is the node for
            // item k of branch i, and the pair loop below uses it to attach nodes to lines.
            List<List<netCore.InterNode>> branchtable = points.Branches
                .Select(i => new List<netCore.InterNode>()).ToList();
            var counts = points.Branches.Select(i => i.Count).ToArray();
            for (int i = 0; i < counts.Length; i++)
            {
                for (int j = 0; j < counts[i]; j++)
                {
                    // GlobalID is the running count, so with branches of 3 and 2 points the second
                    // branch's nodes get IDs 3 and 4.
                    netCore.InterNode node = new netCore.InterNode(i, j) { GlobalID = nodes.Count };
                    nodes.Add(node);
                    branchtable[i].Add(node);
                }
            }

            var branchCount = points.Branches.Count;
            List<Conset> conLines = new List<Conset>();
            // Only pairs with i < j are tried, so points in the same branch are never joined and
            // each cross-branch pair is tested once.
            for (int i = 0; i < branchCount - 1; i++)
            {
                for (int j = i + 1; j < branchCount; j++)
                {
                    for (int k = 0; k < points.Branches[i].Count; k++)
                    {
                        for (int l = 0; l < points.Branches[j].Count; l++)
                        {
                            Line line = new Line(points.Branches[i][k].Value, points.Branches[j][l].Value);
                            // Passing false makes the test non-strict, so a length equal to either
                            // end of the interval is accepted.
                            if (distance.IncludesParameter(line.Length, false)) 
                                conLines.Add(new Conset(line, branchtable[i][k], branchtable[j][l]));
                        }
                    }
                }
            }
            // Sorting by length before pruning lets shorter candidates claim a node's junction
            // capacity first.
            conLines.Sort((a, b) => a.Length.CompareTo(b.Length));
            conLines.RemoveAll(i =>
            {
                var con = i.Topology;
                // Cap counts the accepted lines at a node across all candidates. With n = 1 and
                // both counts starting at zero, a node with candidates of length 2 and 5 keeps the
                // length-2 line and drops the other.
                if (con.A.Cap >= maxJunctions || con.B.Cap >= maxJunctions) return true;
                else
                {
                    con.A.Cap++;
                    con.B.Cap++;
                    return false;
                }
            });

            da.SetDataList(2, conLines.Select(i => i.CLine));

            // Only the kept connections reach netCore, in ascending length order.
            netCore core = new netCore(nodes, conLines.Select(i => i.Topology));
            da.SetDataTree(0, core.GetPIT());
            da.SetDataTree(1, core.GetCIT());
        }

        /// <summary>
        /// Pairs a candidate line with the connection between its two nodes; the third HyperCon
        /// argument is left null.
        /// </summary>
        private struct Conset : IComparable
        {
            public Line CLine;
            public readonly netCore.HyperCon Topology; 

            public Conset(Line line, netCore.InterNode a, netCore.InterNode b)
            {
                CLine = line;
                Topology = new netCore.HyperCon(a, b, null);
            }

            public double Length => CLine.Length;

            public int CompareTo(object obj)
            {
                Conset other;
                if (obj is Conset)
                {
                    other = (Conset)obj;
                    return Topology.CompareTo(other.Topology);
                }
                // Comparisons delegate to the connection topology; against any non-Conset object
                // this instance compares as greater.
                return 1;
            }
        }

    }
}
