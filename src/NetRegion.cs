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
        GH_Structure<GH_Integer> T;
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
            pManager.AddIntegerParameter(Properties.Resources.t_pp, Properties.Resources.PPT, netCore.PtDef, GH_ParamAccess.tree);
            pManager.AddPointParameter("Points", "P", "Topology nodes", GH_ParamAccess.list);
            pManager.AddPlaneParameter("Base (Optional)", "B", "Optional coordinate system or center, based on which the regions will be found. Set the auto-fit Plan or central center by omitting this parameter ", GH_ParamAccess.item);
            pManager[2].Optional = true;
            var a = pManager.AddIntegerParameter("SizeFilter (Optional)", "N", "Optional maximum number of points that the regions can have. Omitting this parameter would find the regions with unlimited nodes.\nAlso it is possible to filter only the biggest region with these two number:\n   0: The most complex (with the most number of nodes)\n   1: The longest (Length og the polyline)\n   2: The largest (Area of the polyline)", GH_ParamAccess.item, 12);
            var b = pManager.AddIntegerParameter("Method", "M", "Calculation method:\n 0:  Planar \n 1:  Spherical 2:  Terrain 3:  Dynamic Terrain", GH_ParamAccess.item, 0);

            var param = pManager[a] as Param_Integer;
            param.AddNamedValue("The Most Complex", 0);
            param.AddNamedValue("The Longest", 1);
            param.AddNamedValue("The Largest", 2);
            param.AddNamedValue("Only Triangles", 3);
            param.AddNamedValue("Edge 8", 12);
            var paramb = pManager[b] as Param_Integer;
            paramb.AddNamedValue("Planar", 0);
            paramb.AddNamedValue("Spherical", 1);
            paramb.AddNamedValue("Terrain", 2);
            paramb.AddNamedValue("Dynamic Terrain", 3);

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
            var cpts = new List<Point3d>();
            var sizeefilter = -1;
            var czero = Plane.WorldXY;

            DA.GetDataList(1, cpts);
            DA.GetData(3, ref sizeefilter);
            if (!DA.GetData(2, ref czero))
            {
                Plane.FitPlaneToPoints(cpts, out czero);
                czero.Origin = new Point3d(cpts.Average(i => i.X), cpts.Average(i => i.Y), cpts.Average(i => i.Z));
            }
            var metchod = 0; DA.GetData("Method", ref metchod);
            if (metchod > 3 || metchod < 0)
                metchod = 0;
            Message = typetags[metchod];
            DA.GetDataTree(0, out T);
            var cd = new netCore(T);

            var rr = cd.RegionsSorted(sizeefilter, czero, cpts, (netCore.AngelSortType)metchod);
            var rpll = rr.Select(i => i.ToPolyline(cpts)).ToList();
            if (sizeefilter >= 0 && sizeefilter < 3 && rr.Any())
            {
                int index = -1;
                switch (sizeefilter)
                {
                    case 0:
                        index = netCore.Maxindex(rr.Select(i => (i.Count) * 0.1));
                        Message += " -CX";
                        break;
                    case 1:
                        index = netCore.Maxindex(rpll.Select(i => i.Length));
                        Message += " -Longest";
                        break;
                    case 2:
                        index = netCore.Maxindex(rpll.Select(i => i.BoundingBox.Diagonal.Length));
                        Message += " -Largest";
                        break;
                }
                rr[index].Dispose();
                rpll.RemoveAt(index);
                rr.RemoveAt(index);
                for (var i = 0; i < rr.Count; i++) rr[i].ID = i;
            }
            
            DA.SetDataList(0, rpll);
            DA.SetDataTree(2, netCore.Treemaker(rr));
            DA.SetData(1, (IGH_Goo)new RegionGoo(cd));
            DA.SetDataList("Naked Lines", cd.NakedTcons.Select(i => i.ToLine(cpts)));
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
