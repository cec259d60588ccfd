using System;

using Grasshopper.Kernel;

using Heteroptera.Properties;
using Rhino;
using Rhino.Geometry;

namespace Heteroptera
{
    public class Geometry_ProjectVector : GH_Component
    {
        public Geometry_ProjectVector() : base("Project Vector", "PVector", "Project a vector on another vector(direction).", Resources.HeteroTitle, Resources.GeoSub){}
        protected override System.Drawing.Bitmap Icon => Resources.VectorProject;
        public override Guid ComponentGuid => new Guid("8ab763f7-6c05-41da-a8ec-a34c2df68e69");
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddVectorParameter("Vector", "V", "The vector would be projected on a direction vector", GH_ParamAccess.item);
            pManager.AddVectorParameter("Direction", "D", "The vector on which the other vector would be projected", GH_ParamAccess.item);
            pManager.AddNumberParameter("Radius (Optrional)", "P", "Optional Exponential Factor", GH_ParamAccess.item);
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddVectorParameter("Vector", "V", "Result Vector", GH_ParamAccess.item);
            pManager.AddVectorParameter("Vector", "P", "Positive Result Vector", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Vector3d D = new Vector3d();
            Vector3d T = new Vector3d();
            DA.GetData(0, ref T);
            double P = 0;
            DA.GetData(1, ref D); D.Unitize();
            double projectedLength = D * T;
            double ratio = projectedLength / T.Length;
            bool useP = DA.GetData(2, ref P) && P > 0 && ratio > 0;
            if (useP) projectedLength *= System.Math.Pow(ratio, P +1) / ratio;
            Vector3d Result = projectedLength * D;
            Vector3d PResult = projectedLength > 0 ? Result : Vector3d.Zero;
            DA.SetData(0, Result);
            DA.SetData(1, PResult);
        }
    }
}
