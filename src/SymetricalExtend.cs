/*
 * Widens a domain by the same amount at both ends, or narrows it when the amount is negative, and
 * keeps the domain's direction.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Heteroptera
{
    public class SymetricalExtend : GH_Component
    {
        public SymetricalExtend() : base(
            "Domain Expand (Symmetric)",
            "DExpSym",
            "BiExtend or shrink a domain with symmetrical value",
            Properties.Resources.HeteroTitle,
            Properties.Resources.MathSub
            )
        { }
        public override GH_Exposure Exposure => HExposure.FND_Domain;
        protected override Bitmap Icon => Properties.Resources.Symetrical_extend_Interval;
        public override Guid ComponentGuid => new Guid("{132d83e4-a47b-4dc2-95dc-8e332f7df65f}");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntervalParameter("Domain", "D", "Domain to extend", GH_ParamAccess.item);
            pManager.AddNumberParameter("Number", "N", "Length of extension (use negative value to shrink domains", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_IntervalParam("Interval", "D", "Extended domain", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var d = new Interval();
            var n = 0.0;

            da.GetData(0, ref d);
            da.GetData(1, ref n);

            Interval extended;
            // Each end moves away from the other by n. Increasing [2,8] with n=1 gives [1,9], and
            // decreasing [8,2] gives [9,1]. With n=-4, [2,8] becomes [6,4], so shrinking past the
            // midpoint flips the direction.
            if (d.IsIncreasing)
                extended = new Interval(d.T0 - n, d.T1 + n);
            else
                extended = new Interval(d.T0 + n, d.T1 - n);


            da.SetData(0, extended);



        }
    }
}
