/*
 * Grasshopper component that moves a plane's origin by offsets measured along the plane's own X, Y
 * and Z axes. It outputs the moved plane with its orientation unchanged.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Heteroptera.Properties;
using Rhino.Geometry;

namespace Heteroptera
{
    public class Geometry_MovePlane : GH_Component
    {
        public Geometry_MovePlane()
            : base("Transpose Plane", "TransPlane", "Move a plane along its axises", Resources.HeteroTitle,
                  Resources.GeoSub)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Plane", "P", "Plane to move", GH_ParamAccess.item);
            pManager.AddNumberParameter("X Amount", "X", "Amount of transpose along the plane's X axis",
                                        GH_ParamAccess.item);
            pManager.AddNumberParameter("Y Amount", "Y", "Amount of transpose along the plane's Y axis",
                                        GH_ParamAccess.item);
            pManager.AddNumberParameter("Z Amount", "Z", "Amount of transpose along the plane's Z axis",
                                        GH_ParamAccess.item);
            // Only the three amounts are optional, so an amount the user leaves out keeps its
            // starting value. The plane at index 0 stays required.
            for (int i = 1; i <= 3; i++) pManager[i].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_PlaneParam("Plane", "P", "The result plane", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var pl = new Plane();

            // All three amounts start at 0, so any amount not supplied causes no movement along
            // that axis.
            double x = 0, y, z;
            z = y = x;
            DA.GetData(0, ref pl);
            DA.GetData(1, ref x);
            DA.GetData(2, ref y);
            DA.GetData(3, ref z);
            // The offset is built from the plane's own axes, not the world axes. For example, X=2,
            // Y=0, Z=1 moves the origin 2 units along pl.XAxis and 1 unit along pl.ZAxis.
            pl.Translate(x * pl.XAxis + y * pl.YAxis + z * pl.ZAxis);
            DA.SetData(0, pl);
        }

        protected override Bitmap Icon => Resources.TransPlane;

        public override Guid ComponentGuid => new Guid("85d12ba8-002b-43c1-9e7a-496d43d3126d");
    }
}
