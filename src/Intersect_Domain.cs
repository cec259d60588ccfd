/*
 * Intersects a list of intervals by folding across it, keeping the largest lower bound and the
 * smallest upper bound seen so far. Once the running result shrinks to a single point or reverses,
 * the loop stops and outputs an unset interval in place of a range.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Rhino.Collections;
using SquishyXMorphs;

namespace Heteroptera
{
    public class IntersectDomain : GH_Component
    {
        public IntersectDomain() : base("Intervals Intersect", "Dom^",
             "Calculate an interval by intersecting two intervals",
             Properties.Resources.HeteroTitle, Properties.Resources.MathSub)
        { }

        public override GH_Exposure Exposure => HExposure.FND_Domain;

        protected override Bitmap Icon => (Properties.Resources.intrvl_02);

        public override Guid ComponentGuid => new Guid("{6dc51bda-1c9e-490f-8179-fcb0f9706a87}");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntervalParameter("Domain", "D", "A set of intervals to calculate their intersections", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntervalParameter("Domain", "D", "An interval for intersection", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Interval> domains = new List<Interval>();
            Interval common = new Interval();
            da.GetDataList(0, domains);
            // The first interval seeds the fold, so the first loop pass intersects it with itself
            // and leaves it unchanged.
            common = domains[0];
            foreach (Interval domain in domains)
            {
                common = Intersect(common, domain);
                // Touching intervals [0,2] and [2,5] give the singleton [2,2]. Disjoint [0,1] and
                // [3,4] give the decreasing [3,1]. Both count as no overlap.
                if (common.IsSingleton || common.IsDecreasing)
                {
                    common = Interval.Unset;
                    break;
                }
            }
            da.SetData(0, common);
        }

        private Interval Intersect(Interval a, Interval b)
        {
            // Using Min and Max makes input direction irrelevant, so [5,0] is treated as [0,5].
            return new Interval(Math.Max(a.Min, b.Min), Math.Min(a.Max, b.Max));
        }
    }
}
