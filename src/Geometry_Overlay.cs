/*
 * Overlays an ordered list of closed curves so that each curve is cut by every curve after it,
 * which leaves later curves on top. Each input is boolean-differenced in turn against all
 * following inputs, and the surviving pieces of every input are output together in input order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Rhino;
using Rhino.Geometry;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Parameters;

using Heteroptera.Properties;


namespace Heteroptera
{
    public class Geometry_Overlay : GH_Component
    {
        private double tol;
        public Geometry_Overlay() : base("Overlay", "Overlay", "Overlay shapes in order", Resources.HeteroTitle, Resources.GeoSub){}

        public override GH_Exposure Exposure => HExposure.EXP_ForStuff;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Overlaying  shapes", GH_ParamAccess.list);
            pManager.AddPlaneParameter("Plane", "P", "Optional base-plane", GH_ParamAccess.item);
            pManager[1].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Result", "R", "Result outlines of boolean difference (A - B)", GH_ParamAccess.list);
        }

        protected override void BeforeSolveInstance()
        {
            base.BeforeSolveInstance();
            // The model tolerance is read from the active document once per solve pass.
            tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> A = new List<Curve>();
            DA.GetDataList(0, A);

            List<Curve> result = new List<Curve>();

            // For inputs A, B, C the output holds the pieces of A − B − C, then those of B − C,
            // then C itself; the last curve is never cut.
            for (int i = 0; i < A.Count; i ++)
            {
                List<Curve> pieces = new List<Curve>() {A[i]};
                for (int j = i + 1; j < A.Count; j ++)
                {
                    List<Curve> subpieces = new List<Curve>();
                    Curve B = A[j];
                    // One difference can split a piece into several or remove it; once pieces is
                    // empty, that curve adds nothing more.
                    foreach (Curve c in pieces) subpieces.AddRange(Curve.CreateBooleanDifference(c, B));
                    pieces = subpieces;
                }
                result.AddRange(pieces);
            }
            DA.SetDataList(0, result);
        }

        protected override Bitmap Icon => Resources.g_overlay;
        public override Guid ComponentGuid => new Guid("4fad8d51-7136-4d0f-8ad2-3dce22e16f42");
    }
}
