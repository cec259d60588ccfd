/*
 * Creates a point attractor field whose influence decays in a Gaussian way within a distance. The
 * point, charge and distance are all required and checked for validity. They are then set on a
 * single Field_Gaussian through an object initializer. That element is limited to an optional box
 * and output inside a GH_Field.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Rhino;

using Rhino.Geometry;

using Grasshopper.Kernel.Types;


namespace Heteroptera
{
    /// <summary>
    /// Attractor Field components
    /// </summary>
    public class Geometry_Field_GaussianFX : GH_Component
    {
        public Geometry_Field_GaussianFX() : base("Gaussian Point Field", "GPF", "Create an point attractor field, with Gaussian decay within a certain distance", Properties.Resources.HeteroTitle, Properties.Resources.GeoSub)
        { }
        public override GH_Exposure Exposure => HExposure.EXP_Attractor;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "Location of point charge", GH_ParamAccess.item);
            pManager.AddNumberParameter("Distance", "D", "The effective distance of charge potential", GH_ParamAccess.item, 2);
            pManager.AddNumberParameter("Charge", "C", "Charge of point object", GH_ParamAccess.item, 1);
            pManager.AddBoxParameter("Bounds", "B", "Optional bounds for the field", GH_ParamAccess.item);
            pManager.HideParameter(0);
            pManager.HideParameter(3);
            // Only Bounds may be left unconnected. The point, distance and charge must all supply
            // data.
            pManager[3].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddFieldParameter("Field", "F", "Field due to point charge", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Point3d p = Point3d.Unset;
            // NaN starting values fail the later validity check, so a value never read cannot pass
            // through unnoticed.
            double charge = double.NaN;
            double dist = double.NaN;


            // Any input that delivers no data ends the solve before the field is built. The ||
            // stops at the first failure.
            if (!DA.GetData(0, ref p) || !DA.GetData("Charge", ref charge) || !DA.GetData("Distance", ref dist))
            { return; }

            Box b = Box.Unset;
            // The box stays Unset when Bounds is unconnected.
            DA.GetData(3, ref b);

            // RhinoMath.IsValidDouble rejects NaN and Rhino's unset value, so an invalid point,
            // charge or distance stops the solve.
            if (!(p.IsValid && RhinoMath.IsValidDouble(charge)) || !RhinoMath.IsValidDouble(dist))
            { return; }

            Field_Gaussian f = new Field_Gaussian() { Location = p, Charge = charge, Distance = dist };

            // Only a valid box switches on the limit.
            if (b.IsValid)
            {
                f.IsLimited = true;
                f.Limits = b;
            }

            Grasshopper.Kernel.Types.GH_Field cf = new GH_Field();
            cf.Elements.Add(f);
            DA.SetData(0, cf);
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.f_attro;
        public override Guid ComponentGuid => new Guid("e4fc250b-7b39-4246-8984-ada57c327e2b");
    }
}
