/*
 * A Grasshopper component that computes space-syntax chains for a network built from an integer
 * topology tree. It starts at a chosen source node and goes up to a given depth. The same chain
 * result is projected two ways, into node indices and connection indices, and each is output as
 * its own tree. Because both trees come from one result, their branches correspond one to one.
 */
using System;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using System.Drawing;
using GH_IO.Serialization;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Heteroptera.Properties;

namespace Heteroptera
{
    public class Network_SpaceSyntax : GH_Component
    {
        public Network_SpaceSyntax()
          : base("Network SpaceSyntax", "SpaceSyntax",
              "calculate the SpaceSyntax from a network",
              Properties.Resources.HeteroTitle, Properties.Resources.NetSub)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter(Properties.Resources.t_pp, Properties.Resources.PPT, netCore.PtDef, GH_ParamAccess.tree);
            pManager.AddIntegerParameter("Source", "I","The index of source node", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Depth", "D","Depth number in Topologic space of the network", GH_ParamAccess.item,3);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Node SpaceSyntax", "NS","Space Syntax by nodes indices", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("Connection SpaceSyntax", "CS","Space Syntax by connection indices", GH_ParamAccess.tree);

        } 

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Integer> topology;
            DA.GetDataTree(0, out topology);
            var net = new netCore(topology);
            // Starts at 1, but the Depth input defaults to 3, so it is normally overwritten.
            var maxDepth = 1;
            var source = 0;
            // Source has no default; if nothing is read, it stays 0.
            DA.GetData(1, ref source);
            DA.GetData(2, ref maxDepth);
            var chains = net.GetSpaceSyntax(source, maxDepth);
            // Each chain is a sequence of items; Cons is used as it is, while Nodes is copied to a
            // list so Treemaker gets lists for both.
            var cons = chains.Select(i => i.Select(a => a.Cons));
            var nodes = chains.Select(i => i.Select(a => a.Nodes.ToList()));
            var nodeTree = netCore.Treemaker<int>(nodes);
            var conTree = netCore.Treemaker<int>(cons);
            DA.SetDataTree(0, nodeTree);
            DA.SetDataTree(1, conTree);
         
        }

        protected override Bitmap Icon => Properties.Resources.n_spacesyntax;

        public override Guid ComponentGuid => new Guid("d4077291-8c30-4313-8bb3-45a86138c521");
    }
}
