/*
 * Turns index lists into curves over point lists: a list of two indices gives a line, and a longer
 * list gives a closed polyline through the indexed points. Index branches are grouped by parent
 * path; with a single group, every index list is drawn against every point branch, and with
 * several groups, each group is paired in order with one point branch. Each CurveGroup holds one
 * such pairing and builds its curves when asked, and the curves go to the point branch's path or
 * the group's parent path.
 */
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
        /// <summary>
        /// Shared signature for Line and Poly, so each group picks its curve builder once from its
        /// index count.
        /// </summary>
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

        /// <summary>
        /// Only the first two points are used; any further points are ignored.
        /// </summary>
        private Curve Line(List<Point3d> p) { return new Line(p[0], p[1]).ToNurbsCurve(); }

        private Curve Poly(List<Point3d> p)
        {
            // Repeating the first point closes the polyline, so points A, B, C become A, B, C, A.
            // This changes the passed list, which toCurve builds anew for every curve.
            p.Add(p[0]);
            return new Polyline(p).ToNurbsCurve();
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var indexTree = new GH_Structure<GH_Integer>();
            var pointTree = new GH_Structure<GH_Point>();
            DA.GetDataTree(0, out indexTree);
            DA.GetDataTree(1, out pointTree);

            var pointLists = pointTree.Paths.Select(i => pointTree.EnsurePath(i).Select(u => u.Value).ToList()).ToList();

            //for lazyMan(who does not draw topo. with closed path)
            indexTree.Simplify(GH_SimplificationMode.CullDuplicates); 

            var curves = new DataTree<Curve>();
            // The key is the parent path's text, so branches {0;0} and {0;1} share group {0},
            // while {1;0} forms group {1}.
            var pathGroups = indexTree.Paths.GroupBy(i => i.CullElement().ToString());

            var groups = new List<CurveGroup>();
            if (pathGroups.Count() == 1)
            {
                // Point branches are simplified here before their paths are used as output paths.
                pointTree.Simplify(GH_SimplificationMode.CullDuplicates);

                var indexLists = pathGroups.First().Select(i => indexTree.EnsurePath(i).Select(u => u.Value).ToList()).ToList();
                // The curve type comes from the first index list alone, and every list in the
                // group is then drawn with that builder.
                var nodeCount = indexLists[0].Count;
                // Fewer than two indices cannot form a curve, so the solve returns with the output
                // left empty.
                if (nodeCount < 2) return;
                var makeCurve = nodeCount == 2 ? (Curver) Line : Poly;
                // One CurveGroup is made per point branch, each with all the index lists. For
                // example, 2 point branches and 3 index lists give 6 curves, filed under each
                // point branch's own path.
                groups.AddRange(pointTree.Paths.Select(b => new CurveGroup(pointTree.EnsurePath(b).Select(u => u.Value),
                    indexLists, b, makeCurve)));
            }
            else
            {
                // Repeating the last point list once per group keeps the enumerator from running
                // past the end. For example, with 1 point branch and 3 groups, every group uses
                // that one branch.
                if (pointLists.Count > 0)for (var i = 0; i < pathGroups.Count(); i++) pointLists.Add(pointLists.Last());
                var pointEnumerator = pointLists.GetEnumerator();

                foreach (var pathGroup in pathGroups)
                {
                    // The enumerator advances once per group, including groups skipped just below,
                    // so pairing follows group order rather than the number of groups actually
                    // built.
                    pointEnumerator.MoveNext();
                    var indexLists = pathGroup.Select(i => indexTree.EnsurePath(i).Select(u => u.Value).ToList());
                    var nodeCount = indexLists.First().Count;
                    if (nodeCount < 2) continue;
                    var makeCurve = nodeCount == 2 ? (Curver) Line : Poly;
                    var groupPath = new GH_Path();
                    // The group's output path is rebuilt from its key text, which is the shared
                    // parent path.
                    groupPath.FromString(pathGroup.Key);
                    groups.Add(new CurveGroup(pointEnumerator.Current, indexLists, groupPath, makeCurve));
                }
                pointEnumerator.Dispose();
            }
            // Curves are built here, and each group's list is filed under that group's path.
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
            private List<Point3d> Points;
            private List<List<int>> IndexLists;
            private Curver makeCurve;
            public GH_Path Path;

            public CurveGroup(IEnumerable<Point3d> points, IEnumerable<List<int>> indexLists, GH_Path path,Curver makeCurve)
            {
                this.makeCurve = makeCurve;
                Points = points.ToList();
                IndexLists = indexLists.ToList();
                Path = path;
            }

            public List<Curve> toCurve()
            {
                // Each index is used as a position in Points, and the resulting point list is
                // passed to makeCurve, giving one curve per index list.
                return IndexLists.Select(u => makeCurve(u.Select(i => Points[i]).ToList())).ToList();
            }

        }
    }
}
