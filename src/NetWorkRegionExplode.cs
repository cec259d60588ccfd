/*
 * Unpacks a TopoRegion network into node, connection, region, region-connection,
 * connection-region, connection-connection and region-region topology trees, plus a list with one
 * type per edge. A context-menu toggle stored under the key "sift", true by default, controls how
 * the region-region tree is built; flipping it records an undo step and recomputes. Topology_RC
 * must run before the edge-type and edge-region outputs are written, because it fills both through
 * out parameters.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using System.Windows.Forms;

namespace Heteroptera
{
    public class Network_RegionExplode : GH_Component
    {
        public Network_RegionExplode() : base("Region Topology", "R-Topo", "Extract all region topology features", Properties.Resources.HeteroTitle,
            Properties.Resources.NetSub)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new RegionParam(), "Region", "R", "TopoRegion", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_IntegerParam(Properties.Resources.t_pp,Properties.Resources.PPT, "", GH_ParamAccess.tree);
            pManager.Register_IntegerParam(Properties.Resources.CT_s, Properties.Resources.CPT,"", GH_ParamAccess.tree);
            pManager.Register_IntegerParam("Edge Type", "T", "Edge Type:" +
                                                             "\n  0: Utmost (with no adjacent region)" +
                                                             "\n  1: Exterior (with just one adjacent region in one side)" +
                                                             "\n  2: Interior (between to region) ", GH_ParamAccess.list);
            pManager.Register_IntegerParam(Properties.Resources.RT_s, Properties.Resources.RPT, "", GH_ParamAccess.tree);
            pManager.Register_IntegerParam(Properties.Resources.t_rc, "RC", "", GH_ParamAccess.tree);
            pManager.Register_IntegerParam("Edge-Region Topology", "CR", "", GH_ParamAccess.tree);
            pManager.Register_IntegerParam(Properties.Resources.t_cc, "CC", "", GH_ParamAccess.tree);
            pManager.Register_IntegerParam("Region-Region Topology", "RR", "", GH_ParamAccess.tree);
        }

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalMenuItems(menu);
            GH_DocumentObject.Menu_AppendSeparator(menu);
            // The check mark reads the stored "sift" value, so the menu always reflects the
            // current mode.
            GH_DocumentObject.Menu_AppendItem(menu, "Sift RR", SiftSwitch, true, GetValue("sift", true))
                .ToolTipText = "Inserts '-1' for extrior regions' edges ";
        }

        public void SiftSwitch(Object sender, EventArgs e)
        {
            // The undo step is recorded before the value flips, so undoing brings back the
            // previous mode.
            RecordUndoEvent("Enabled Changed");
            SetValue("sift", !GetValue("sift", true));
            // Expiring forces a new solve, so Topology_RR runs again with the new setting.
            ExpireSolution(true);
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // If the input holds no data, GetData leaves this empty network in place and every
            // output is built from it.
            var pack = new netCore();
            // The input holds RegionGoo values, whose CastTo returns the wrapped netCore directly.
            DA.GetData(0, ref pack);
            var siftOn = GetValue("sift", true);

            // Shows the mode on the component face; it is blank when sifting is off.
            Message = siftOn?"Sift RR":"";

            DA.SetDataTree(0, pack.Tree_PP());
            DA.SetDataTree(1, pack.Tree_CP());

            DA.SetDataTree(3, netCore.Treemaker(pack.RegBank));
            List<int>[] conRegions;
            List<int> edgeTypes;
            // Topology_RC fills conRegions and edgeTypes as well as returning the
            // region-connection lists, so the next two outputs cannot move above this call.
            DA.SetDataTree(4, netCore.Treemaker(pack.Topology_RC(out conRegions, out edgeTypes)));
            DA.SetDataList(2, edgeTypes);
            DA.SetDataTree(5, netCore.Treemaker(conRegions));
            DA.SetDataTree(6, pack.Tree_CC());
            // The region-region tree is built with TreemakerUnSign rooted at an empty path, unlike
            // the other region trees, which use Treemaker.
            DA.SetDataTree(7, netCore.TreemakerUnSign(pack.Topology_RR(siftOn), new GH_Path()));
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.network_regionexplod;
            }

        }

        public override Guid ComponentGuid
        {
            get { return new Guid("ab9bc57e-f301-4f23-a8e0-82f67dbbd1c0"); }
        }
    }
}
