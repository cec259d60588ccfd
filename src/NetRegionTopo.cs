/*
 * A Grasshopper component that finds regions purely from topology, one network per solve
 * iteration. BeforeSolveInstance slices the whole input tree into netCore objects and keeps an
 * enumerator over them. Each SolveInstance call advances that enumerator by one net, so nets are
 * consumed in order and any extra iterations produce nothing. For each net it outputs the region
 * node lists under the net's own path, a RegionGoo and the ids of the naked connections.
 */
using System;
using System.Collections.Generic;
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
    public class NetworkToporegion : GH_Component
    {
        /// <summary>
        /// Shared state: reset in BeforeSolveInstance and advanced once per SolveInstance call.
        /// </summary>
        IEnumerator<netCore> nets;
        public NetworkToporegion()
          : base("Region (Topologic)", "TopoRegion",
              "Create Regions from network topology",
              Properties.Resources.HeteroTitle, Properties.Resources.NetSub)
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override Bitmap Icon => Properties.Resources.network_region;

        public override Guid ComponentGuid => new Guid("{d288a60e-dc0e-4e07-a36b-bf32a97b9336}");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter(Properties.Resources.t_pp, Properties.Resources.PPT, netCore.PtDef, GH_ParamAccess.tree);
            pManager.AddIntegerParameter("Number", "N", "Maximum possible number of edge for polygons ,must be >3", GH_ParamAccess.item, 3);
            pManager[1].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_IntegerParam(Properties.Resources.RT_s, Properties.Resources.RPT,"", GH_ParamAccess.tree);
            pManager.RegisterParam(new RegionParam(), "Region", "R", "Region data pack", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Naked Connections", "NC", "The index list of naked connections", GH_ParamAccess.list);
        }


        protected override void BeforeSolveInstance()
        {
            // Reads input 0's volatile data directly, before iterations start, so the slicing sees
            // the entire tree at once.
            var tree = (GH_Structure<GH_Integer>)Params.Input[0].VolatileData;
            nets = netCore.TreeSlicerToNet(tree).GetEnumerator();
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Turns off Grasshopper's automatic empty-branch filling, since the outputs here are
            // placed by explicit paths and iteration indices.
            DA.DisableGapLogic();

            // After all nets are used up, the remaining iterations return without setting outputs.
            if (!nets.MoveNext())
                return;

            var net = nets.Current;
            var n = 0;
            // Defaults to 3 and is passed to RegionTopolic as the maximum number of polygon edges.
            DA.GetData(1, ref n);

            var path = net._Path;
            var regions = net.RegionTopolic(n);
            // Each region's node list becomes a branch under the current net's path, which keeps
            // the results grouped by their source branch.
            DA.SetDataTree(0, netCore.Treemaker(regions.Select(i => i.Nodes.ToList()), path));

            // The goo is written at the current iteration index before the iteration counter is
            // advanced.
            DA.SetData(1, new RegionGoo(net), DA.Iteration);
            DA.IncrementIteration();
            DA.SetDataList(2, net.NakedTcons.Select(i => i.Id));
            
        }
    }
}
