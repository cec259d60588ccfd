/*
 * Grasshopper component that splits a flat topology into levels and outputs its Inter-Topology as
 * PIT and CIT trees. On the first iteration it converts the whole input tree into a list of
 * netCore networks with TreeSlicerToNet, and each later iteration reuses that list by its
 * iteration number. Iteration 0 must therefore run before the others in the same solution. Each
 * network is partitioned by the N list through InitMatrix before its trees are read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System.Linq;

using static Heteroptera.netCore;
using Heteroptera.Properties;
using Grasshopper.Kernel.Data;

namespace Heteroptera
{
    public class Network_InterUnflat : GH_Component
    {
        /// <summary>
        /// Networks built on iteration 0 and shared by every later iteration of the same solution.
        /// </summary>
        List<netCore> cores;
        public Network_InterUnflat()
          : base("Unflatten Topology", "Unflatten", "Create Inter-Topology from flat topology by partitioning the nodes", Resources.HeteroTitle, Resources.NetSub)
        {}

        public override GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter(Resources.t_pp + " (Optional)", Resources.PPT, "Optional topology lists of each node", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("Partition", "N", "List of numbers indicating the size of each level", GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.RegisterParam(new HyperItemParam(), Resources.PPIT, Resources.PIT, Resources.CPIT,GH_ParamAccess.tree);
            pManager.RegisterParam(new HyperItemParam(), Resources.CPIT, Resources.CIT, Resources.CPIT, GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            if (DA.Iteration == 0)
            {
                GH_Structure<GH_Integer> ptopo;
                DA.GetDataTree<GH_Integer>(0, out ptopo);
                // The tree is read once for all iterations; iteration k then uses cores[k].
                cores = netCore.TreeSlicerToNet(ptopo);
            }
            netCore core = cores[DA.Iteration];
            // Set before InitMatrix and the tree reads so that this network is built in its
            // path-aware form.
            core.NeedingPath = true;
            // A network with an empty Ct produces no output for this iteration.
            if (core.Ct.Count == 0) return;

            List<int> partition = new List<int>();            
            DA.GetDataList(1, partition);

            var pit = new GH_Structure<HyperindexGoo>();
            var cit = new GH_Structure<HyperindexGoo>();

            // The partition lists the size of each level, as described for the N input.
            core.InitMatrix(partition);
            AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, core.Count.ToString());
            // Merging into new, empty structures leaves pit and cit equal to the trees netCore
            // returns.
            pit.MergeStructure(core.GetPIT());
            cit.MergeStructure(core.GetCIT());
            DA.SetDataTree(0, pit);
            DA.SetDataTree(1, cit);

        }
        
        protected override System.Drawing.Bitmap Icon { get { return Heteroptera.Properties.Resources.unflatt; } }

        public override Guid ComponentGuid
        {
            get { return new Guid("9f1b9b49-8332-400e-bad8-23354d907e2c"); }
        }
    }
}
