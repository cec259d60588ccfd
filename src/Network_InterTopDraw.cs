using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using static Heteroptera.netCore;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Heteroptera
{
    public class Network_InterTopDraw : GH_Component
    {
        public Network_InterTopDraw()
            : base("InterTopDraw", "InterTopDraw", "Draw inter-topology along curves",
                  Properties.Resources.HeteroTitle, Properties.Resources.NetSub)
        {
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.quarternary;
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.intertopodraw;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("a1af6491-b14c-4305-8ac3-79756827bbfc");
            }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Base curves", GH_ParamAccess.list);
            pManager.AddParameter(new HyperItemParam(), Properties.Resources.PPIT, Properties.Resources.PIT, Properties.Resources.PPIT, GH_ParamAccess.tree);
            pManager.AddBooleanParameter("Reverse", "R", "Reversing ending vectors", GH_ParamAccess.item, true);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("P", "", "", GH_ParamAccess.tree);
            pManager.AddPointParameter("S", "", "", GH_ParamAccess.list);
            pManager.AddVectorParameter("Ts", "", "", GH_ParamAccess.list);
            pManager.AddPointParameter("E", "", "", GH_ParamAccess.list);
            pManager.AddVectorParameter("Te", "", "", GH_ParamAccess.list);
            pManager.AddParameter(new HyperItemParam(), Properties.Resources.CIT, Properties.Resources.CIT, "Point Inter-Topology", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<HyperindexGoo> pit = new GH_Structure<HyperindexGoo>();
            DA.GetDataTree(1, out pit);
            List<Curve> curves = new List<Curve>();
            DA.GetDataList(0, curves);
            var paths = from i in pit.Paths select i.CullElement(); //Collapse path
            //Count the numbers of indexes in each path
            var dpaths = paths.Distinct(new pcp()); //distinct
            bool reverse = true;
            DA.GetData(2, ref reverse);
            int rev = reverse ? 1 : -1;
            List<int> cnt = dpaths.Select(i => paths.Count(j => j == i)).ToList();

            if (cnt.Count != curves.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,"The number of curves and the branches in topology must be the same");
                return;
            }

            DataTree<Point3d> spt = new DataTree<Point3d>();
            DataTree<Vector3d> spv = new DataTree<Vector3d>();
            List<Point3d> sp = new List<Point3d>();
            List<Vector3d> sv = new List<Vector3d>();
            List<Point3d> ep = new List<Point3d>();
            List<Vector3d> ev = new List<Vector3d>();

            List<HyperCon> hypercons = HyperCon.RetriveHyperCons(pit, out List<InterNode> nodes);
            GH_Path p = DA.ParameterTargetPath(0).AppendElement(DA.Iteration);

            for (int k = 0; k < curves.Count; k++)
            {
                GH_Path q = p.AppendElement(k);
                List<Vector3d> vv;
                List<Point3d> pp = div(curves[k], cnt[k], out vv);
                spt.AddRange(pp, q);
                spv.AddRange(vv, q);
            }

            foreach (var con in hypercons)
            {
                sp.Add(spt.Branches[con.A.Level][con.A.Index]);
                ep.Add(spt.Branches[con.B.Level][con.B.Index]);
                sv.Add(spv.Branches[con.A.Level][con.A.Index]);
                ev.Add(-spv.Branches[con.B.Level][con.B.Index] * rev);
            }

            DA.SetDataTree(0, spt);
            DA.SetDataList(1, sp);
            DA.SetDataList(2, sv);
            DA.SetDataList(3, ep);
            DA.SetDataList(4, ev);

            var cit = new netCore(pit);
            var r = cit.GetCIT();
            DA.SetDataTree(5, r);
        }

        private List<Point3d> div(Curve c, int n, out List<Vector3d> vv)
        {
            double[] t = n > 1 ? c.DivideByCount(n - 1, true) : new[] { c.Domain.Mid };
            vv = t.Select(i => pez(c, i)).ToList();
            var p = t.Select(c.PointAt).ToList();
            return p;
        }

        private Vector3d pez(Curve c, double k)
        {
            Plane pl;
            c.FrameAt(k, out pl);
            return pl.YAxis;
        }

        // custom comparer for paths
        internal class pcp : IEqualityComparer<GH_Path>
        {
            public bool Equals(GH_Path x, GH_Path y)
            {
                return x == y;
            }

            // If Equals() returns true for a pair of objects  
            // then GetHashCode() must return the same value for these objects. 

            public int GetHashCode(GH_Path obj)
            {
                return obj.GetHashCode();
            }
        }
    }
}
