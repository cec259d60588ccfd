/*
 * Creates a field driven by a curve's curvature. The curve, distance and charge are read by their
 * input names and passed to a single Field_Curvature. That element is limited to an optional box
 * and wrapped in a GH_Field for output. Because the curve and charge share the nickname "C", the
 * name-based lookups depend on the registered full names.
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
    public class Geometry_Field_Curvature : GH_Component
    {
        public Geometry_Field_Curvature() : base("Curvature Field", "CurvatureF", "Create a field based on the a curve's curvature'", Properties.Resources.HeteroTitle, Properties.Resources.GeoSub)
        { }
        public override GH_Exposure Exposure => HExposure.EXP_FieldGen;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", Properties.Resources.dsf_Curve, GH_ParamAccess.item);
            pManager.AddNumberParameter("Distance", "D", Properties.Resources.dsf_Distance, GH_ParamAccess.item, 1.0);
            pManager.AddNumberParameter("Charge", "C", Properties.Resources.ds_Charge, GH_ParamAccess.item, 1.0);
            pManager.AddBoxParameter("Bounds", "B", Properties.Resources.ds_bound, GH_ParamAccess.item);

            // The curve and bounds inputs are hidden so that only the field is previewed.
            pManager.HideParameter(0);
            pManager.HideParameter(3);
            // Bounds may be left unconnected, in which case the box stays Unset and the field is
            // unlimited.
            pManager[3].Optional = true;
        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {

            pManager.AddFieldParameter("Field", "F", Properties.Resources.dsf_fieldResult, GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve c = null;
            // These initial values are used only if reading an input fails. The registered
            // defaults usually supply 1.0 for both.
            double dist = 1, charge =1;
            DA.GetData("Charge", ref charge);
            DA.GetData("Curve", ref c);
            DA.GetData("Distance", ref dist);

            // Without a valid curve the component returns and outputs nothing.
            if (c == null || !c.IsValid) { return; }

            // Bounds 
            Box b = Box.Unset;
            DA.GetData("Bounds", ref b);


            Field_Curvature f = new Field_Curvature(c, dist, charge);
            // Only a valid box turns on the limit. Box.Unset from an empty input fails IsValid.
            if (b.IsValid)
            {
                f.IsLimited = true;
                f.Limits = b;
            }

            // The field element is wrapped in the GH_Field container that the output parameter
            // expects.
            GH_Field cf = new GH_Field();
            cf.Elements.Add(f);
            DA.SetData(0, cf);
        }

        protected override Bitmap Icon => Properties.Resources.f_curvature;
        public override Guid ComponentGuid => new Guid("edd2fa07-463f-4e0e-87c4-ad9135d07695");
    }

}
