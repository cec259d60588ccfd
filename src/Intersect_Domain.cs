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
            List<Interval> inList = new List<Interval>();
            Interval val1 = new Interval();
            da.GetDataList(0, inList);
            val1 = inList[0];
            foreach (Interval listint in inList)
            {
                val1 = Inter(val1, listint);
                if (val1.IsSingleton || val1.IsDecreasing)
                {
                    val1 = Interval.Unset;
                    break;
                }
            }
            da.SetData(0, val1);
        }

        private Interval Inter(Interval ap, Interval bp)
        {
            Interval val = new Interval(Math.Max(ap.Min, bp.Min), Math.Min(ap.Max, bp.Max));
            return val;
        }
    }
}
