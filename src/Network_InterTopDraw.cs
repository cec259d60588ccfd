/*
 * Grasshopper component that places points on curves according to a hyper-index topology tree and
 * reports the connections between those points. Paths of the topology tree are grouped by their
 * parent path, and each group's size sets how many points are placed on the matching curve. Each
 * curve's points and frame vectors go into one branch of a tree, in curve order. Each connection
 * then looks up its two ends by branch and item index and emits start and end points with vectors.
 * The inter-topology built from the same input tree is also passed out.
 */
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
            // Dropping the last path element groups item paths by their parent, so
            // {0;0},{0;1},{0;2},{1;0},{1;1} become {0},{0},{0},{1},{1}.
            var paths = from i in pit.Paths select i.CullElement(); //Collapse path
            //Count the numbers of indexes in each path
            var distinctPaths = paths.Distinct(new PathComparer()); //distinct
            bool reverse = true;
            DA.GetData(2, ref reverse);
            int sign = reverse ? 1 : -1;
            // One count per distinct parent path, in order of first appearance; the example above
            // gives [3,2], so curve 0 gets three points and curve 1 gets two. No count can be
            // zero.
            List<int> counts = distinctPaths.Select(i => paths.Count(j => j == i)).ToList();

            // Curves are matched to groups by position, so the two lists must have equal length.
            if (counts.Count != curves.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error,"The number of curves and the branches in topology must be the same");
                return;
            }

            DataTree<Point3d> points = new DataTree<Point3d>();
            DataTree<Vector3d> vectors = new DataTree<Vector3d>();
            List<Point3d> starts = new List<Point3d>();
            List<Vector3d> startVectors = new List<Vector3d>();
            List<Point3d> ends = new List<Point3d>();
            List<Vector3d> endVectors = new List<Vector3d>();

            List<HyperCon> hypercons = HyperCon.RetriveHyperCons(pit, out List<InterNode> nodes);
            // Branch paths extend the curve input's target path with the iteration index, keeping
            // outputs apart across iterations.
            GH_Path basePath = DA.ParameterTargetPath(0).AppendElement(DA.Iteration);

            for (int k = 0; k < curves.Count; k++)
            {
                GH_Path path = basePath.AppendElement(k);
                List<Vector3d> pointVectors;
                List<Point3d> divided = Divide(curves[k], counts[k], out pointVectors);
                points.AddRange(divided, path);
                vectors.AddRange(pointVectors, path);
            }

            // Branches were added in curve order, so a connection's Level selects the curve and
            // Index selects the point on it; both must stay within curve count and that curve's
            // point count.
            foreach (var con in hypercons)
            {
                starts.Add(points.Branches[con.A.Level][con.A.Index]);
                ends.Add(points.Branches[con.B.Level][con.B.Index]);
                startVectors.Add(vectors.Branches[con.A.Level][con.A.Index]);
                // The end vector is negated and multiplied by sign: with Reverse true it points
                // opposite the frame Y axis, and with false it follows the Y axis.
                endVectors.Add(-vectors.Branches[con.B.Level][con.B.Index] * sign);
            }

            DA.SetDataTree(0, points);
            DA.SetDataList(1, starts);
            DA.SetDataList(2, startVectors);
            DA.SetDataList(3, ends);
            DA.SetDataList(4, endVectors);

            var core = new netCore(pit);
            DA.SetDataTree(5, core.GetCIT());
        }

        private List<Point3d> Divide(Curve c, int n, out List<Vector3d> vectors)
        {
            // For n of two or more, n-1 segments give parameters including both ends; a single
            // point sits at the middle of the domain.
            double[] t = n > 1 ? c.DivideByCount(n - 1, true) : new[] { c.Domain.Mid };
            vectors = t.Select(i => FrameYAxis(c, i)).ToList();
            return t.Select(c.PointAt).ToList();
        }

        private Vector3d FrameYAxis(Curve c, double k)
        {
            Plane pl;
            // The plane is taken as FrameAt fills it; its boolean result is not checked.
            c.FrameAt(k, out pl);
            return pl.YAxis;
        }

        // custom comparer for paths
        internal class PathComparer : IEqualityComparer<GH_Path>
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
