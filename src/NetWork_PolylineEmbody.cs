using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Heteroptera
{
    public class Network_PolylineEmbody : GH_Component
    {
        private delegate Curve Curver(List<Point3d> a);

        public Network_PolylineEmbody()
            : base("Network Embody", "Embody", "Create Lines or Closed Polylines from topology", Properties.Resources.HeteroTitle, Properties.Resources.NetSub)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Indexes", "i", "set of the point indexes (CT or RT)", GH_ParamAccess.tree);
            pManager.AddPointParameter("Points", "P", "Points, by which the lines or polylines will be constructed ", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_CurveParam("Curves", "C", "Lines(from edge topology) or Polylines(from region topology)", GH_ParamAccess.tree);
        }

        private Curve Line(List<Point3d> p) { return new Line(p[0], p[1]).ToNurbsCurve(); }

        private Curve Poly(List<Point3d> p)
        {
            p.Add(p[0]);
            return new Polyline(p).ToNurbsCurve();
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var gtree = new GH_Structure<GH_Integer>();
            var gpts = new GH_Structure<GH_Point>();
            DA.GetDataTree(0, out gtree);
            DA.GetDataTree(1, out gpts);

            var ptree = gpts.Paths.Select(i => gpts.EnsurePath(i).Select(u => u.Value).ToList()).ToList();

            //for lazyMan(who does not draw topo. with closed path)
            gtree.Simplify(GH_SimplificationMode.CullDuplicates); 

            var curves = new DataTree<Curve>();
            var pathGroups = gtree.Paths.GroupBy(i => i.CullElement().ToString());

            var groups = new List<CurveGroup>();
            if (pathGroups.Count() == 1)
            {
                gpts.Simplify(GH_SimplificationMode.CullDuplicates);

                var indexLists = pathGroups.First().Select(i => gtree.EnsurePath(i).Select(u => u.Value).ToList()).ToList();
                var nodeCount = indexLists[0].Count;
                if (nodeCount < 2) return;
                var makeCurve = nodeCount == 2 ? (Curver) Line : Poly;
                groups.AddRange(gpts.Paths.Select(b => new CurveGroup(gpts.EnsurePath(b).Select(u => u.Value),
                    indexLists, b, makeCurve)));
            }
            else
            {
                if (ptree.Count > 0)for (var i = 0; i < pathGroups.Count(); i++) ptree.Add(ptree.Last());
                var pointEnumerator = ptree.GetEnumerator();

                foreach (var a in pathGroups)
                {
                    pointEnumerator.MoveNext();
                    var indexLists = a.Select(i => gtree.EnsurePath(i).Select(u => u.Value).ToList());
                    var nodeCount = indexLists.First().Count;
                    if (nodeCount < 2) continue;
                    var makeCurve = nodeCount == 2 ? (Curver) Line : Poly;
                    var groupPath = new GH_Path();
                    groupPath.FromString(a.Key);
                    groups.Add(new CurveGroup(pointEnumerator.Current, indexLists, groupPath, makeCurve));
                }
                pointEnumerator.Dispose();
            }
            groups.ForEach(i =>curves.AddRange(i.toCurve(), i.Path));
            DA.SetDataTree(0, curves);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.networkembody;
            }

        }

        public override System.Guid ComponentGuid
        {
            get { return new System.Guid("bbe60ab6-bbe4-40ec-80b0-1bc45a7455bc"); }
        }
        private class CurveGroup
        {
            private List<Point3d> P;
            private List<List<int>> N;
            private Curver makeCurve;
            public GH_Path Path;

            public CurveGroup(IEnumerable<Point3d> p, IEnumerable<List<int>> n, GH_Path path,Curver makeCurve)
            {
                this.makeCurve = makeCurve;
                P = p.ToList();
                N = n.ToList();
                Path = path;
            }

            public List<Curve> toCurve()
            {
                return N.Select(u => makeCurve(u.Select(i => P[i]).ToList())).ToList();
            }

        }
    }
}
