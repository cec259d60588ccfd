/*
 * Removes from a set of domains every part covered by a second set of void domains. Both lists are
 * first merged into sorted, disjoint, increasing intervals. Each void is then cut out of the
 * domain list in turn by dropping, trimming or splitting entries in place.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Rhino.Geometry;
using Grasshopper.Kernel;

namespace Heteroptera
{
    public class SubtractIntervals : GH_Component
    {
        public SubtractIntervals() : base
        (
            "Intervals Subtract",
            "Dom-",
            "Calculate the result of subtraction from a set of domains by another set of domains",
            Properties.Resources.HeteroTitle,
            Properties.Resources.MathSub
        ) { }

        public override GH_Exposure Exposure => HExposure.FND_Domain;
        protected override Bitmap Icon => Properties.Resources.intrvl_01;
        public override Guid ComponentGuid => new Guid("{a12a67b7-3216-4967-8f67-bee7031b9045}");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntervalParameter("Domains", "D", "Domains to subtract from", GH_ParamAccess.list);
            pManager.AddIntervalParameter("Voids", "V", "Domains as Voids", GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_IntervalParam("Domains", "D", "Merged Domains", GH_ParamAccess.list);
        }


        protected override void SolveInstance(IGH_DataAccess da)
        {
            var domains = new List<Interval>();
            da.GetDataList(0, domains);

            domains = Merge(domains);

            var voids = new List<Interval>();
            da.GetDataList(1, voids);

            voids = Merge(voids);

            // Merging leaves the voids disjoint, so each one is applied on its own to the current
            // domain list.
            foreach (var hole in voids)
            {
                // Domains lying wholly inside the hole, ends included, are removed while i stays
                // put, because removal shifts the next domain into slot i.
                for (int i = 0; i < domains.Count; i++)
                {
                    while (i < domains.Count && hole.IncludesInterval(domains[i])) domains.RemoveAt(i);
                    if (i >= domains.Count) break;

                    // These are strict tests, so a void end that only touches a domain end cuts
                    // nothing there. A hole that starts and ends inside one domain splits it. For
                    // example, [0,10] minus [3,5] gives [0,3] and [5,10], with the right piece
                    // inserted just after i to keep the order.
                    if (domains[i].IncludesParameter(hole.T0, true))
                    {
                        if (domains[i].IncludesParameter(hole.T1, true))
                        {
                            var rest = new Interval(hole.T1, domains[i].T1);
                            if (domains.Count > i + 1)
                                domains.Insert(i + 1, rest);
                            else
                                domains.Add(rest);
                        }

                        // The domain keeps only its part before the hole. Scanning continues,
                        // because a hole that did not end here may also reach later domains.
                        domains[i] = new Interval(domains[i].T0, hole.T0);
                    }
                    else if (domains[i].IncludesParameter(hole.T1, true))
                    {
                        // The hole ends inside this domain, so only the part after it remains; for
                        // example, [0,10] minus [-2,4] gives [4,10]. Domains are sorted and
                        // disjoint, so none further right can meet this hole.
                        domains[i] = new Interval(hole.T1, domains[i].T1);
                        break;
                    }
                }

            }

            da.SetDataList(0, domains);
        }


        /// <summary>
        /// Works the same way as UnionIntervals.Merge. It sorts the caller's list in place and
        /// returns sorted increasing intervals, with overlapping or touching ones joined.
        /// </summary>
        public List<Interval> Merge(List<Interval> domains)
        {
            var merged = new List<Interval>();
            if (domains.Count == 0) return merged;

            domains.Sort((t, n) => t.Min.CompareTo(n.Min));

            var first = domains[0];
            first.MakeIncreasing();

            for (int i = 0; i < domains.Count - 1; i++)
            {
                var second = domains[i + 1];
                second.MakeIncreasing();

                if (!first.IncludesParameter(second.T1))
                    if (first.IncludesParameter(second.T0))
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
