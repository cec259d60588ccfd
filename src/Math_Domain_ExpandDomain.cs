/*
 * Moves both ends of an interval outward by given amounts, keeping the interval's direction.
 * Negative amounts pull the ends inward instead.
 */
using System;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Rhino.Collections;
using SquishyXMorphs;
using Grasshopper.Kernel.Types.Transforms;

namespace Heteroptera
{
    public class IntervalExtend : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the IntervalExtend class.
        /// </summary>
        public IntervalExtend() : base("Domain Expand", "DExpand",
             "Expand or shrink a domain",
             Properties.Resources.HeteroTitle, Properties.Resources.MathSub)
        { }

        public override GH_Exposure Exposure => HExposure.FND_Domain;

        protected override Bitmap Icon => (Properties.Resources.Addition_Interval);

        public override Guid ComponentGuid => new Guid("{edfa2481-a46b-4654-8322-308d2364d876}");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntervalParameter("Domain", "D", "Initial domain", GH_ParamAccess.item);
            pManager.AddNumberParameter("T0", "A", "Number to subtract from Start value of numeric domain", GH_ParamAccess.item);
            pManager.AddNumberParameter("T1", "B", " Number to add to End value of numeric domain", GH_ParamAccess.item);
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_IntervalParam("Interval", "D", " Expanded/ Shrinked Domain", GH_ParamAccess.item); 
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            Interval interv = new Interval();
            // The offset inputs are optional, and these zeros remain when they are unconnected, so
            // that end does not move.
            double subt = 0;
            double add = 0;
            da.GetData(0, ref interv);
            da.GetData(1, ref subt);
            da.GetData(2, ref add);
            // Increasing [2,8] with A = 1 and B = 3 gives [1,11]. Decreasing [8,2] with the same
            // amounts gives [9,-1], so positive amounts widen in both directions. Any interval
            // that is not increasing takes the second branch.
            Interval expanded = (interv.IsIncreasing) ? new Interval(interv.T0 - subt, interv.T1 + add) :
                                                      new Interval(interv.T0 + subt, interv.T1 - add);
            da.SetData(0, expanded);
        }
    }
}
