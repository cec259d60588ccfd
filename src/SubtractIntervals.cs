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
            var I1 = new List<Interval>();
            da.GetDataList(0, I1);

            I1 = Intermege(I1);

            var I2 = new List<Interval>();
            da.GetDataList(1, I2);

            I2 = Intermege(I2);

            foreach (var I in I2)
            {
                for (int i = 0; i < I1.Count; i++)
                {
                    while (i < I1.Count && I.IncludesInterval(I1[i])) I1.RemoveAt(i);
                    if (i >= I1.Count) break;

                    if (I1[i].IncludesParameter(I.T0, true))
                    {
                        if (I1[i].IncludesParameter(I.T1, true))
                        {
                            var J = new Interval(I.T1, I1[i].T1);
                            if (I1.Count > i + 1)
                                I1.Insert(i + 1, J);
                            else
                                I1.Add(J);
                        }

                        I1[i] = new Interval(I1[i].T0, I.T0);
                    }
                    else if (I1[i].IncludesParameter(I.T1, true))
                    {
                        I1[i] = new Interval(I.T1, I1[i].T1);
                        break;
                    }
                }

            }

            da.SetDataList(0, I1);
        }


        public List<Interval> Intermege(List<Interval> I)
        {
            var R = new List<Interval>();
            if (I.Count == 0) return R;

            I.Sort((t, n) => t.Min.CompareTo(n.Min));

            var first = I[0];
            first.MakeIncreasing();

            for (int i = 0; i < I.Count - 1; i++)
            {
                var second = I[i + 1];
                second.MakeIncreasing();

                if (!first.IncludesParameter(second.T1))
                    if (first.IncludesParameter(second.T0))
                        first.Grow(second.T1);
                    else
                    {
                        R.Add(first);
                        first = second;
                    }
            }

            R.Add(first);

            return R;

        }



    }
}
