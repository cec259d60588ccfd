using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Heteroptera.Properties;
using System;
using System.Drawing;

namespace Heteroptera
{
    public class RandomPossibleAtt : GH_Component
    {
        private Random _rnd = new Random();

        public RandomPossibleAtt()
            : base("Spacial-Possibility <Attractor", "Possib^A",
                "Calculates the possibility of existing points by their adjacency to set of attractors ",
                Resources.HeteroTitle, Resources.RandomSub)
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary; }
        }

        protected override Bitmap Icon
        {
            get { return Resources.r_ProbilityGeo; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{ec99b9a5-e0bb-4b2a-8f22-cf6a70d3268e}"); }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "BackNodes for affecting on", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Attractors", "J", "Set of points or curves to define attractor system by",
                GH_ParamAccess.list);
            pManager.AddNumberParameter("Randomness", "R", "Randomness value for existence likelihood (0~1)", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("Possibility", "P", "Possibility value for existence likelihood (0~1)", GH_ParamAccess.item, 0.3);
            pManager.AddIntegerParameter("Seed", "S", "Seed Number for randomization", GH_ParamAccess.item);
            pManager[1].DataMapping = GH_DataMapping.Flatten;

            pManager[4].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_PointParam("Points", "P", "Possible points ", GH_ParamAccess.list);
            pManager.Register_BooleanParam("Possibility", "P", "Possibility of source points", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var n = 0;
            var f = 0.0;
            var k = 0.0;

            var ps = new List<Point3d>();
            var ad = new List<IGH_Goo>();

            da.GetDataList(0, ps);
            da.GetDataList(1, ad);

            var dsa = da.GetData(4, ref n);

            if (dsa)
                _rnd = new Random(n);

            da.GetData(3, ref k);
            da.GetData(2, ref f);



            var pc = ad.OfType<GH_Curve>().ToList().Select(s => s.Value).ToList();
            var qt = ad.OfType<GH_Point>().ToList().Select(s => s.Value).ToList();

            var t = new List<double>();


            foreach (var sp in ps)
            {
                var pt = qt.Select(p => p.DistanceTo(sp)).ToList();

                foreach (var p in pc)
                {
                    double tp;
                    p.ClosestPoint(sp, out tp);
                    pt.Add(sp.DistanceTo(p.PointAt(tp)));
                }

                double mv = 1;
                var a = pt.Count;

                foreach (var pl in pt)
                    mv *= pl;

                t.Add(Math.Pow(mv, 1.0/a/100));
            }

            var I = new Interval(t.Max(), t.Min());

            var gp = t.Select(cx => I.NormalizedParameterAt(cx)).ToList();

            var possibility = gp.Select(rr => Poss(rr, f, k)).ToList();

            var rp = ps.Where((q,i)=>possibility[i]).ToList();

            da.SetDataList(0, rp);
            da.SetDataList(1, possibility);
        }

        private bool Poss(double a, double r, double p)
        {
            var rt = _rnd.NextDouble() * 2 - 1;
            a = a + r * rt;

            return a > (1 - p);
        }

    }
}
