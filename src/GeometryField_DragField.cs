/*
 * Creates a drag field: the effect of one vector located at a point, fading over a radius. The
 * point and vector are required. If no radius arrives, the vector's length is used as the radius.
 * One Field_Drag is built, limited to an optional box, and output inside a GH_Field.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Rhino.Geometry;

using Grasshopper.Kernel.Types;
using Rhino;

namespace Heteroptera
{
    /// <summary>
    /// Attractor Field components
    /// </summary>
    public class Geometry_Field_Drag : GH_Component
    {
        public Geometry_Field_Drag() : base("Drag Field", "DragF", "Create a drag field, 'Drag Field' represents the Gaussian effect of a single vector in an area with certain distance.", Properties.Resources.HeteroTitle, Properties.Resources.GeoSub)
        { }
        public override GH_Exposure Exposure => HExposure.EXP_FieldGen;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "Location of point charge", GH_ParamAccess.item);
            pManager.AddVectorParameter("Vector", "V", "Vector of point object", GH_ParamAccess.item);
            pManager.AddNumberParameter("Radius", "R", "Radius of point object", GH_ParamAccess.item, 20);
            pManager.AddBoxParameter("Bounds", "B", "Optional bounds for the field", GH_ParamAccess.item);

            pManager.HideParameter(0);
            pManager.HideParameter(3);
            // Radius is optional, so SolveInstance falls back to the vector's length when it
            // receives no value.
            pManager[2].Optional = true;
            pManager[3].Optional = true;
        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddFieldParameter("Field", "F", "Field due to point charge", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Point3d p = Point3d.Unset;
            Vector3d v = Vector3d.Unset;
            double radius = 0;

            // The || short-circuits, so the vector is read only after a point has been read.
            // Missing either one ends the solve with no output.
            if (!DA.GetData(0, ref p) || !DA.GetData(1, ref v)) {return; }
           // For example, a vector (3, 4, 0) with no radius gives a radius of 5.
           if (!DA.GetData(2, ref radius)){ radius = v.Length; }

            Box b = Box.Unset;
            DA.GetData(3, ref b);

            // An unset point, or a radius that is NaN or unset, ends the solve without output.
            if (!p.IsValid || !RhinoMath.IsValidDouble(radius)) { return; }
            Field_Drag f = new Field_Drag(p, v, radius);

            // Only a valid box limits the field. An unconnected input leaves Box.Unset, which
            // fails IsValid.
            if (b.IsValid)
            {
                f.IsLimited = true;
                f.Limits = b;
            }

            // The drag element is wrapped in the GH_Field container that the output expects.
            Grasshopper.Kernel.Types.GH_Field cf = new GH_Field();
            cf.Elements.Add(f);
            DA.SetData(0, cf);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.f_drg;
        public override Guid ComponentGuid => new Guid("78deecaa-a5c1-43db-b5ce-802392f25416");
    }

}
