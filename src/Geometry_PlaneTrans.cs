/*
 * Moves a plane by distances measured along its own X, Y and Z axes, keeping its orientation.
 */
using System;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Grasshopper.Kernel.Parameters;
using Heteroptera.Properties;

namespace Heteroptera
{
    public class Geometry_PlaneTrans : GH_Component
    {
        public Geometry_PlaneTrans() : base("Transpose Plane", "TransPlane", "Move a plane along its axises", Resources.HeteroTitle, Resources.GeoSub){}

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Plane", "P", "Plane to move", GH_ParamAccess.item);
            pManager.AddNumberParameter("X Amount", "X", "Amount of transpose along the plane's X axis", GH_ParamAccess.item);
            pManager.AddNumberParameter("Y Amount", "Y", "Amount of transpose along the plane's Y axis", GH_ParamAccess.item);
            pManager.AddNumberParameter("Z Amount", "Z", "Amount of transpose along the plane's Z axis", GH_ParamAccess.item);
            // The three distance inputs are optional. When one is empty, its local value stays 0
            // and that axis adds no movement.
            for (int i = 1; i <= 3; i++) pManager[i].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_PlaneParam("Plane", "P", "The result plane");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Plane Pl = new Plane();
            double X = 0.0, Y = X, Z = X;
            DA.GetData(0, ref Pl);
            DA.GetData(1, ref X);
            DA.GetData(2, ref Y);
            DA.GetData(3, ref Z);
            // The offset is built from the plane's own axes. For example, X = 2 on a plane rotated
            // 90° about world Z moves the origin 2 units along world Y.
            Pl.Translate(X * Pl.XAxis + Y * Pl.YAxis + Z * Pl.ZAxis);
            DA.SetData(0, Pl);
        }
        protected override System.Drawing.Bitmap Icon  => Resources.g_TransPLane;
        public override Guid ComponentGuid => new Guid("85d12ba8-002b-43c1-9e7a-496d43d3126d");
    }
}
