/*
 * A Grasshopper component that builds regions from a network given as an integer topology tree
 * plus a list of node points. It turns the topology into a netCore and asks it for regions sorted
 * around a base plane, using one of four angle-sorting methods. If no plane is supplied, one is
 * fitted to the points. A size filter of 0, 1 or 2 picks one region by node count, polyline length
 * or bounding-box diagonal and drops it from both outputs. The outputs are the polylines, the
 * region tree, a RegionGoo wrapping the whole net and the naked connections as lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using System.Drawing;
using GH_IO.Serialization;
using Rhino.Geometry;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Heteroptera.Properties;


namespace Heteroptera
{

    public class NetworkRegion : GH_Component
    {
        /// <summary>
        /// Filled from input 0 at every solve and handed to the netCore constructor.
        /// </summary>
        GH_Structure<GH_Integer> topology;
        /// <summary>
        /// Indexed by the clamped method value 0 to 3 to set the component message; the order
        /// matches the named values of the Method input.
        /// </summary>
        readonly string[] typetags = {"Planar", "Spherical", "Terrain", "Dyna-Terrain" };
        public NetworkRegion()
          : base("Region (Perceptive)", "NetRegion",
              "Create Regions from network topology",
              Properties.Resources.HeteroTitle, Properties.Resources.NetSub)
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        protected override Bitmap Icon => Properties.Resources.network_region2;

        public override Guid ComponentGuid => new Guid("{d3b52f74-953e-49d1-8981-7f859fe13b15}");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Tree access, so the whole topology tree arrives in a single solve rather than branch
            // by branch.
            pManager.AddIntegerParameter(Properties.Resources.t_pp, Properties.Resources.PPT, netCore.PtDef, GH_ParamAccess.tree);
            pManager.AddPointParameter("Points", "P", "Topology nodes", GH_ParamAccess.list);
            pManager.AddPlaneParameter("Base (Optional)", "B", "Optional coordinate system or center, based on which the regions will be found. Set the auto-fit Plan or central center by omitting this parameter ", GH_ParamAccess.item);
            pManager[2].Optional = true;
            // Defaults to 12; SolveInstance handles only values 0 to 2 itself, and every value,
            // including 3 and 12, is passed on to RegionsSorted.
            var sizeIndex = pManager.AddIntegerParameter("SizeFilter (Optional)", "N", "Optional maximum number of points that the regions can have. Omitting this parameter would find the regions with unlimited nodes.\nAlso it is possible to filter only the biggest region with these two number:\n   0: The most complex (with the most number of nodes)\n   1: The longest (Length og the polyline)\n   2: The largest (Area of the polyline)", GH_ParamAccess.item, 12);
            var methodIndex = pManager.AddIntegerParameter("Method", "M", "Calculation method:\n 0:  Planar \n 1:  Spherical 2:  Terrain 3:  Dynamic Terrain", GH_ParamAccess.item, 0);

            var sizeParam = pManager[sizeIndex] as Param_Integer;
            sizeParam.AddNamedValue("The Most Complex", 0);
            sizeParam.AddNamedValue("The Longest", 1);
            sizeParam.AddNamedValue("The Largest", 2);
            sizeParam.AddNamedValue("Only Triangles", 3);
            sizeParam.AddNamedValue("Edge 8", 12);
            var methodParam = pManager[methodIndex] as Param_Integer;
            methodParam.AddNamedValue("Planar", 0);
            methodParam.AddNamedValue("Spherical", 1);
            methodParam.AddNamedValue("Terrain", 2);
            methodParam.AddNamedValue("Dynamic Terrain", 3);

        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_CurveParam("Polylines", "P", "Regions as polylines", GH_ParamAccess.list);
            pManager.RegisterParam(new RegionParam(), "Region", "R", "Region data pack", GH_ParamAccess.item);
            pManager.Register_IntegerParam(Properties.Resources.RT_s, Properties.Resources.RPT, "", GH_ParamAccess.tree);
            pManager.Register_LineParam("Naked Lines", "L", "The list of naked lines", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var points = new List<Point3d>();
            // Stays -1 only if no value is read, which skips the single-region selection below.
            var sizeFilter = -1;
            var basePlane = Plane.WorldXY;

            DA.GetDataList(1, points);
            DA.GetData(3, ref sizeFilter);
            // Without a plane, a best-fit plane is used, with its origin moved to the mean of the
            // points; for example (0,0,0), (2,0,0) and (2,2,0) give the origin (4/3, 2/3, 0). With
            // an empty point list, Average throws.
            if (!DA.GetData(2, ref basePlane))
            {
                Plane.FitPlaneToPoints(points, out basePlane);
                basePlane.Origin = new Point3d(points.Average(i => i.X), points.Average(i => i.Y), points.Average(i => i.Z));
            }
            // Out-of-range values fall back to 0 (Planar), so the typetags index and the enum cast
            // below stay valid.
            var method = 0; DA.GetData("Method", ref method);
            if (method > 3 || method < 0)
                method = 0;
            Message = typetags[method];
            DA.GetDataTree(0, out topology);
            var net = new netCore(topology);

            // The integer method is cast directly to netCore.AngelSortType.
            var regions = net.RegionsSorted(sizeFilter, basePlane, points, (netCore.AngelSortType)method);
            var polylines = regions.Select(i => i.ToPolyline(points)).ToList();
            // Selection runs only when there is at least one region; index stays -1 only when no
            // case matches, and the range check rules that out.
            if (sizeFilter >= 0 && sizeFilter < 3 && regions.Any())
            {
                int index = -1;
                switch (sizeFilter)
                {
                    case 0:
                        // Scaling the node counts by 0.1 leaves their order unchanged, so the pick
                        // is still the region with the most nodes.
                        index = netCore.Maxindex(regions.Select(i => (i.Count) * 0.1));
                        Message += " -CX";
                        break;
                    case 1:
                        index = netCore.Maxindex(polylines.Select(i => i.Length));
                        Message += " -Longest";
                        break;
                    case 2:
                        // "Largest" is measured by bounding-box diagonal, not area: a 3 by 4
                        // rectangle scores 5.
                        index = netCore.Maxindex(polylines.Select(i => i.BoundingBox.Diagonal.Length));
                        Message += " -Largest";
                        break;
                }
                // The same index is removed from both lists so that polylines and regions stay
                // aligned; the IDs are then renumbered 0 to n-1 to match the new positions.
                regions[index].Dispose();
                polylines.RemoveAt(index);
                regions.RemoveAt(index);
                for (var i = 0; i < regions.Count; i++) regions[i].ID = i;
            }
            
            DA.SetDataList(0, polylines);
            DA.SetDataTree(2, netCore.Treemaker(regions));
            // The data pack wraps the whole net, not the filtered region list.
            DA.SetData(1, new RegionGoo(net));
            // Naked connections are turned into lines using the same point list that the polylines
            // use.
            DA.SetDataList("Naked Lines", net.NakedTcons.Select(i => i.ToLine(points)));
        }
        protected override void BeforeSolveInstance()
        {
            base.BeforeSolveInstance();
        }
        protected override void AfterSolveInstance()
        {
            base.AfterSolveInstance();
        }
    }
}
