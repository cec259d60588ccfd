/*
 * Creates a Gaussian attractor field around a curve. Curve, distance, angle, charge and optional
 * bounds are read by their input names and passed to one Field_Curve. The element is restricted to
 * the box when that box is valid. The result is then wrapped in a GH_Field for output.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;


using Rhino.Geometry;

using Grasshopper.Kernel.Types;


namespace Heteroptera
{
    /// <summary>
    /// Attractor Field components
    /// </summary>
    public class Geometry_Field_Curve : GH_Component
    {
        public Geometry_Field_Curve() : base("Curve Field", "CurF", "Create a curve Gaussian attractor field", Properties.Resources.HeteroTitle, Properties.Resources.GeoSub)
        { }
        public override GH_Exposure Exposure => HExposure.EXP_FieldGen;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", Properties.Resources.dsf_Curve, GH_ParamAccess.item);
            pManager.AddNumberParameter("Distance", "D", Properties.Resources.dsf_Distance, GH_ParamAccess.item, 20.0);
            pManager.AddNumberParameter("Angle", "A", Properties.Resources.dsf_Frotation, GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Charge", "C", Properties.Resources.ds_Charge, GH_ParamAccess.item, 1.0);
            // AddBoxParameter returns the new input's index. Hiding the input and marking it
            // optional through that index stays correct if inputs are reordered.
            var bp = pManager.AddBoxParameter("Bounds", "B", Properties.Resources.ds_bound, GH_ParamAccess.item);

            pManager.HideParameter(0);
            pManager.HideParameter(bp);
            // An unconnected Bounds input leaves the box Unset, so the field is unlimited.
            pManager[bp].Optional = true;
        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {

            pManager.AddFieldParameter("Field", "F", Properties.Resources.dsf_fieldResult, GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve c = null;
            // These values matter only when a GetData call fails, because the registered defaults
            // normally fill every number.
            double dist = 1, charge = 1;
            // Curve and Charge share the nickname "C", so each input is looked up by its full
            // name.
            DA.GetData("Charge", ref charge);
            DA.GetData("Curve", ref c);
            double angle = 0;
            DA.GetData("Angle", ref angle);
            DA.GetData("Distance", ref dist);

            // A missing or invalid curve ends the solve with no output.
            if (c == null || !c.IsValid) { return; }

            // Bounds 
            Box b = Box.Unset;
            DA.GetData("Bounds", ref b);

            Field_Curve f = new Field_Curve(c, dist, charge, angle);
            // Box.Unset fails IsValid, so the limit is set only for a connected, valid box.
            if (b.IsValid)
            {
                f.IsLimited = true;
                f.Limits = b;
            }

            // The single field element is wrapped in the GH_Field container carried by the output.
            GH_Field cf = new GH_Field();
            cf.Elements.Add(f);
            DA.SetData(0, cf);
        }

        protected override Bitmap Icon => Properties.Resources.f_cvrs;
        public override Guid ComponentGuid => new Guid("d6511411-e70c-4240-9f9f-73c2e409ce6a");
    }

}
