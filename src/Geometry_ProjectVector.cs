/*
 * Projects a vector onto a direction and can shrink the projected length by the cosine of the
 * angle between them raised to an exponent. A second output keeps the result only when it points
 * along the direction, and gives zero otherwise.
 */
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
            Vector3d direction = new Vector3d();
            Vector3d vector = new Vector3d();
            DA.GetData(0, ref vector);
            double power = 0;
            DA.GetData(1, ref direction); direction.Unitize();
            // With a unit direction this dot product is the signed projected length, and ratio is
            // the cosine of the angle.
            double projectedLength = direction * vector;
            double ratio = projectedLength / vector.Length;
            // The exponent applies only when it is given, positive, and the vector leans toward
            // the direction. A zero-length vector gives ratio NaN, which fails ratio > 0.
            bool usePower = DA.GetData(2, ref power) && power > 0 && ratio > 0;
            // ratio^(power+1)/ratio equals ratio^power. For (1,1,0) onto (1,0,0), the length is 1
            // and ratio ≈ 0.707, so power 2 gives 1 × 0.5 = 0.5.
            if (usePower) projectedLength *= System.Math.Pow(ratio, power +1) / ratio;
            Vector3d result = projectedLength * direction;
            Vector3d positiveResult = projectedLength > 0 ? result : Vector3d.Zero;
            DA.SetData(0, result);
            DA.SetData(1, positiveResult);
        }
    }
}
