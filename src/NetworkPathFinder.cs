/*
 * Traces a route through a node network that follows a guide curve. It starts at the node nearest
 * the curve's start and aims for the node nearest its end. The adjacency tree gives each node's
 * neighbour indices by branch position. A greedy walk picks the neighbour with the best Dist score
 * at each step, removes the used edge and advances the curve parameter. Checkroute then cuts out
 * loops before the indices and a polyline are output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Heteroptera.Properties;
using Rhino.Collections;
using Rhino.Geometry;

namespace Heteroptera
{
    public class NetworkPathFinder : GH_Component
    {
        public NetworkPathFinder()
            : base("Network Path Finder", "PathFinder",
                "Find the closest path in network related to the given curved",
                Resources.HeteroTitle, Resources.NetSub)
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override Bitmap Icon => Resources.pathfinder;

        public override Guid ComponentGuid => new Guid("{78cd5f70-7e6f-45b2-a76a-c584d66190a9}");

 
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Network nodes", GH_ParamAccess.list);
            pManager.AddIntegerParameter(Resources.t_pp, Resources.PPT, netCore.PtDef, GH_ParamAccess.tree);
            pManager.AddCurveParameter("Curves", "C", "Guiding curve", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_CurveParam("Path", "P", "Polyline as the result path", GH_ParamAccess.item);
            pManager.Register_IntegerParam("Index", "I", "List of point indexes", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Point3d> points = new List<Point3d>();
            GH_Structure<GH_Integer> branches = new GH_Structure<GH_Integer>();
            Curve curve = null;

            da.GetDataList(0,points);
            da.GetDataTree(1,out branches);
            da.GetData(2, ref curve);

            Curve guide = curve.DuplicateCurve();
            // adjacency holds new lists of the input integers, so the walk can remove used edges
            // without touching the input tree.
            List<List<int>> adjacency = branches.Branches.Select(i => i.Select(j => j.Value).ToList()).ToList();

            Point3dList pointList = new Point3dList(points);
            int startIndex = pointList.ClosestIndex(guide.PointAtStart);
            int endIndex = pointList.ClosestIndex(guide.PointAtEnd);

            int current = startIndex;
            double last = 0;
            List<int> ids = new List<int>();
            int steps = 0;
            do
            {
                // A node with no remaining neighbours ends the walk; it is still appended after
                // the loop.
                if (adjacency[current].Count == 0) break;
                steps++;
                ids.Add(current);
                int previous = current;
                var neighbour = adjacency[previous];
                // OrderBy is ascending, so Last takes the highest score: the neighbour ahead of
                // last that lies closest to the curve.
                current = neighbour.OrderBy(
                    item => Dist(points[item],guide,last)).Last();
                adjacency[previous].Remove(current);

                // last becomes the chosen node's curve parameter, so the next step only rewards
                // neighbours further along.
                guide.ClosestPoint(points[current],out last);
            } while (current!=endIndex&&steps<300);
            ids.Add(current);
           
            ids = Checkroute(ids);
            da.SetDataList(1,ids);
            da.SetData(0,new Polyline(ids.Select(o => points[o])).ToNurbsCurve());
        }

        private List<int> Checkroute(List<int> route)
        {
            var skip = new bool[route.Count];
            {
                int count = route.Count;
                for (int i = 0; i < count - 2; i++)
                {
                    // repeat is the offset of the next occurrence of route[i] after position i.
                    // For route 5,7,8,5,9 at i = 0 it is 2, so after incrementing, positions 1 to
                    // 3 are skipped, i moves on to 4, and the result is 5,9.
                    int repeat = route.Skip(i + 1).ToList().FindIndex((int p) => route[i].Equals(p));
                    if (repeat > -1)
                    {
                        ++repeat;
                        int from = (i + 1);
                        int to = from + repeat;
                        for (int k = from; k < to; k++) skip[k] = true;
                        i = (to) - 1;
                    }
                }
            }
            return route.Where((item, index) => !skip[index]).ToList();
        }

        private double Dist(Point3d p,Curve c,double last)
        {
            double tnow;
            c.ClosestPoint(p,out tnow);
            // Neighbours whose closest parameter is not past last score zero. The rest score the
            // inverse of their distance to the curve, so with last = 0.4 a node at parameter 0.6
            // and distance 2 scores 0.5, while one at 0.3 scores 0.
            return (tnow > last ? 1 : 0) / p.DistanceTo(c.PointAt(tnow));
        }
    }
}
