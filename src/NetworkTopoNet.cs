/*
 * Turns a list of possibly crossing line segments into a network. End points and pairwise
 * intersection points are merged into one shared point list within a tolerance. Each line records
 * the points lying on it together with their line parameter, so sorting by parameter gives their
 * order along the line, and consecutive points become connections. The connections feed a netCore
 * object, which produces the point-to-point and connection-to-point trees and the segment lines,
 * while the merged points are output as a list.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Heteroptera.Properties;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Heteroptera
{
    public class NetworkTopoNet : GH_Component
    {
        public NetworkTopoNet() : base("Network From Lines", "L-Net", "Create a network from a set of crossing lines", Resources.HeteroTitle, Resources.NetSub) { }
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        protected override Bitmap Icon => Resources.network_tp;
        public override Guid ComponentGuid => new Guid("{80cb43bb-53ac-4e4c-bfb1-34e1e899748e}");
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddLineParameter("Lines", "L", "Initial lines to get network from", GH_ParamAccess.list);
            pManager.AddNumberParameter("Tolerance", "T", "Optional Tolerance", GH_ParamAccess.item);
            pManager[1].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_IntegerParam(Resources.t_pp, Properties.Resources.PPT, Resources.t_pp, GH_ParamAccess.tree);
            pManager.Register_IntegerParam(Resources.t_cp, Properties.Resources.CPT, Resources.t_cp, GH_ParamAccess.tree);
            pManager.Register_PointParam("Points", "P", "Network nodes", GH_ParamAccess.list);
            pManager.Register_LineParam("Lines", "L", "Geometrical connection lines belong to each initial line", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var lines = new List<Line>();
            da.GetDataList(0, lines);
            if (lines.Count == 0)
                return;
            var tol = 0.0;
            var docTol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            // A missing tolerance and an explicit 0 both fall back to the document's model
            // tolerance.
            if (!da.GetData(1, ref tol) || tol == 0.0) tol = docTol;
            var connections = new List<netCore.TCon>();
            // One dictionary per input line, keyed by point index with that point's parameter on
            // the line, so a point appears on a line at most once.
            var lineParameters = new Dictionary<int, double>[lines.Count];
            var points = new List<Point3d>();

            for (var i = 0; i < lines.Count; i++)
            {
                // points is passed by ref, so every index handed out here and below refers to the
                // same shared list that is output at the end.
                var from = netCore.IndexOfPoint(ref points, lines[i].From, tol);
                var to = netCore.IndexOfPoint(ref points, lines[i].To, tol);
                lineParameters[i] = new Dictionary<int, double>();
                // A line whose two ends merge into one point keeps an empty dictionary, but it can
                // still collect intersection points below.
                if (from == to) continue;
                lineParameters[i].Add(from, 0.0); //Index of the Point, Param on that line
                lineParameters[i].Add(to, 1.0);
            }

            for (var i = 0; i < lines.Count - 1; i++)
                for (var j = i + 1; j < lines.Count; j++)
                    try
                    {
                        double tA, tB;
                        // The final true restricts the test to the finite segments; tA and tB are
                        // the parameters of the crossing on line i and on line j.
                        if (Intersection.LineLine(lines[i], lines[j], out tA, out tB, tol, true))
                        {
                            var pointIndex = netCore.IndexOfPoint(ref points, lines[i].PointAt(tA), tol);
                            // ContainsKey guards against a crossing that lands on an already
                            // recorded point, such as a shared end point, which would otherwise
                            // make Add throw.
                            if (!lineParameters[i].ContainsKey(pointIndex)) lineParameters[i].Add(pointIndex, tA);
                            if (!lineParameters[j].ContainsKey(pointIndex)) lineParameters[j].Add(pointIndex, tB);
                        }
                    }
                    catch (Exception ee)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "First: " + ee.Message);
                    }

            for (var i = 0; i < lines.Count; i++)
            {
                var parameters = lineParameters[i];
                var sorted = parameters.Keys.ToList();
                // Sorting the point indices by line parameter orders them along the line. For
                // example, ends at 0 and 1 with crossings at 0.3 and 0.7 give four points and
                // three connections.
                sorted.Sort((a, b) => parameters[a].CompareTo(parameters[b]));
                for (var j = 0; j < sorted.Count - 1; j++)
                {
                    // Each consecutive pair becomes one connection, and the Contains check keeps a
                    // segment shared by two overlapping lines from being added twice.
                    var con = new netCore.TCon(-1, sorted[j], sorted[j + 1]);
                    if (!connections.Contains(con)) connections.Add(con);
                }
            }

            var path = da.ParameterTargetPath(0);
            var net = new netCore(connections, points.Count);
            da.SetDataTree(0, net.Tree_PP(path));
            da.SetDataTree(1, net.Tree_CP(path));
            da.SetDataList(2, points);
            da.SetDataList(3, net.GetLines(points));
        }
    }
}
