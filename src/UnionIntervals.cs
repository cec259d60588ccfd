/*
 * Joins a list of domains into the fewest increasing intervals that cover the same values. Merge
 * sorts by lower bound and sweeps the list once. It extends the current interval while the next
 * one overlaps or touches it, and otherwise starts a new one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Rhino.Geometry;
using Grasshopper.Kernel;

namespace Heteroptera
{
    public class UnionIntervals : GH_Component
    {
        public UnionIntervals() : base
        (
            "Intervals Union",
            "Dom+",
            "Merge and union a set of domains",
            Properties.Resources.HeteroTitle,
            Properties.Resources.MathSub
        ) { }

        public override GH_Exposure Exposure => HExposure.FND_Domain;
        protected override Bitmap Icon => Properties.Resources.intrvl_03;
        public override Guid ComponentGuid => new Guid("{14ecd90a-e55d-4aac-82b4-1b54d6e16540}");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntervalParameter("Domains", "D", "Domains to overlap", GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_IntervalParam("Domains", "D", "Merged Domains", GH_ParamAccess.list);
        }


        protected override void SolveInstance(IGH_DataAccess da)
        {
            var domains = new List<Interval>();
            da.GetDataList(0, domains);

            da.SetDataList(0, Merge(domains));

        }

        public List<Interval> Merge(List<Interval> domains)
        {
            var merged = new List<Interval>();
            if (domains.Count == 0) return merged;

            // Sorting by Min orders decreasing domains by their lower end too; it reorders the
            // caller's list in place.
            domains.Sort((t, n) => t.Min.CompareTo(n.Min));

            // Interval is a struct, so MakeIncreasing flips only this local copy and never the
            // list entry.
            var first = domains[0];
            first.MakeIncreasing();

            for (int i = 0; i < domains.Count - 1; i++)
            {
                var second = domains[i + 1];
                second.MakeIncreasing();

                // Inclusive tests let touching domains join. If second ends inside first, it is
                // already covered. If only its start is inside, first grows to its end: [0,3] then
                // [2,6] gives [0,6]. Otherwise, as with [0,3] then [5,6], first is finished.
                if (!first.IncludesParameter(second.T1, false))
                    if (first.IncludesParameter(second.T0, false))
                        first.Grow(second.T1);
                    else
                    {
                        merged.Add(first);
                        first = second;
                    }
            }

            merged.Add(first);

            return merged;

        }

    }
}
