/*
 * Rebuilds a network's topology from the first supplied input among a per-node topology tree, a
 * connection topology tree and a curve list, and writes the node and connection topology trees.
 * When curves are the source, each curve's start and end are matched to indices in the
 * deduplicated point list within the document's absolute tolerance, and each matched pair becomes
 * a connection. Points, lines and the line-line tree are written only when curves or points were
 * given, because they need geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;


namespace Heteroptera
{
    public class NetworkAnalyzeTopology : GH_Component
    {
        public NetworkAnalyzeTopology()
            : base("Rebuild Network", "R-Net", "Recreate Line from topology or convert different type of network topology",
                Properties.Resources.HeteroTitle, Properties.Resources.NetSub)
        {
        }
        /// <summary>
        /// Replaces the default canvas attributes with TopoAnaAtt for this component.
        /// </summary>
        public override void CreateAttributes() => m_attributes = new TopoAnaAtt(this);
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.n_rebuild;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{09091a88-4b46-4a73-be1a-559977c7a25d}"); }

        }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter(Properties.Resources.t_pp + " (Optional)", Properties.Resources.PPT,
                "Optional topology lists of each node", GH_ParamAccess.tree);
            pManager.AddIntegerParameter(Properties.Resources.CT_s + " (Optional)",Properties.Resources.CPT,
                "Optional topology of network", GH_ParamAccess.tree);
            pManager.AddPointParameter("Points (Optional)", "P", "Optional connection nodes", GH_ParamAccess.list);
            pManager.AddCurveParameter("Curves (Optional)", "C", "Optional network connections", GH_ParamAccess.list);
            // All four inputs are optional, so a solve with none of them still runs and falls
            // through to an empty netCore.
            for (int i = 0; i < 4; i++) pManager[i].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_IntegerParam(Properties.Resources.t_pp, Properties.Resources.PPT, netCore.PtDef,
                GH_ParamAccess.tree);
            pManager.Register_IntegerParam(Properties.Resources.CT_s, Properties.Resources.CPT, netCore.CtDef,
                GH_ParamAccess.tree);
            pManager.Register_IntegerParam(Properties.Resources.t_cc, Properties.Resources.CCT, "Line-Line Topology",
                GH_ParamAccess.tree);
            pManager.Register_PointParam("Points", "P", "Connection BackNodes", GH_ParamAccess.list);
            pManager.Register_LineParam("Lines", "L", "Network Lines", GH_ParamAccess.list);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The model's absolute tolerance decides when a curve endpoint counts as matching an
            // existing point.
            var tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            var pointSet = new List<Point3d>();
            GH_Structure<GH_Integer> pointTree, conTree;
            var curves = new List<Curve>();
            var ptIn = DA.GetDataList(2, pointSet);
            var crvIn = DA.GetDataList(3, curves);
            DA.GetDataTree(0, out pointTree);
            var hasPointTopology = !pointTree.IsEmpty;
            DA.GetDataTree(1, out conTree);
            var hasConTopology = !conTree.IsEmpty;
            // Distinct removes only exactly equal points; near-coincident ones stay separate and
            // are left to the tolerance matching in Finder.
            pointSet = pointSet.Distinct().ToList();
            // The order of choice is point topology tree, then connection topology tree, then
            // curves, so with both trees supplied the connection tree is ignored. Each curve
            // becomes a TCon with -1 as its first argument and the Finder indices of its start and
            // end; pointSet is passed by reference, so the points written later are whatever
            // Finder leaves in it.
            var pack = hasPointTopology ? new netCore(pointTree) : hasConTopology ? new netCore(netCore.Tree2ConPack(conTree)) : crvIn ? new netCore(curves.Select(i => new netCore.TCon(-1, netCore.Finder(ref pointSet, i.PointAtStart, tol), netCore.Finder(ref pointSet, i.PointAtEnd, tol))).ToList()) : new netCore();
             
            DA.SetDataTree(0, pack.Tree_PP());
            DA.SetDataTree(1, pack.Tree_CP());
            // With only topology trees there is no geometry to place, so points, lines and the
            // line-line tree stay empty.
            if (!crvIn && !ptIn) return;
            DA.SetDataList(3, pointSet);
            DA.SetDataList(4, pack.GetLines(pointSet));
            DA.SetDataTree(2, pack.Tree_CC());
        }
    }
}
