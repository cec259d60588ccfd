/*
 * A Grasshopper component that reads one vector and outputs a field containing a single monotone
 * element built from that vector.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Heteroptera.Properties;

namespace Heteroptera
{
    public class Geometry_Field_Vector : GH_Component
    {

        public Geometry_Field_Vector()
            : base("Monotone Field", "MonoF", "Create a simple monotone field out of a vector", Resources.HeteroTitle, Resources.GeoSub)
        { }

        public override GH_Exposure Exposure => HExposure.EXP_FieldGen;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The Z axis default means an unconnected input still produces a field pointing
            // straight up.
            pManager.AddVectorParameter("Vector", "V", "Uniform tensor", GH_ParamAccess.item, Rhino.Geometry.Vector3d.ZAxis);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_FieldParam("Field", "F", "Monotone Field", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Rhino.Geometry.Vector3d vec = Rhino.Geometry.Vector3d.Unset;
            GH_Field field = new GH_Field();

            DA.GetData(0, ref vec);

            // Each solve builds a new GH_Field holding exactly one element, so nothing carries
            // over between iterations.
            field.Elements.Add(new Field_Monotone(vec));
            DA.SetData(0, field);
        }


        protected override Bitmap Icon => Resources.f_Vector;
        /// <summary>
        /// Grasshopper identifies the component by this Guid in saved definitions, so changing it
        /// breaks existing files.
        /// </summary>
        public override Guid ComponentGuid => new Guid("4fc272e5-ccef-4dc7-88ee-0d96a430830c");
    }
}
