/*
 * Grasshopper component that wraps a single noise element, seeded from the inherited Seed, in a
 * new field and sends it to its only output.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Heteroptera.Properties;
using Rhino.Geometry;

namespace Heteroptera
{
    public class Geometry_Field_Noise : Random_Component
    {
        public Geometry_Field_Noise()
            : base("Noise Field", "NoiseF", "Generate a Simplex-Noise Field", Resources.GeoSub)
        {
        }

        public override GH_Exposure Exposure => HExposure.EXP_FieldGen;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "(Optional) Location of point charge. If omitted the field would affect infinitely.", GH_ParamAccess.item);
            pManager.AddNumberParameter("Distance", "D", "Maximum effective distance. If omitted the field would affect infinitely. ", GH_ParamAccess.item);
            pManager.AddNumberParameter("Scale", "S", "Charging Value ", GH_ParamAccess.item);
            pManager.AddNumberParameter("Charge", "C", "Charging Value ", GH_ParamAccess.item, 1d);

            // The point is hidden in the viewport and, like distance and scale, optional; only
            // Charge has a registered default of 1.
            pManager.HideParameter(0);
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_FieldParam("Field", "F", "Field due to point charge", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var p = Point3d.Unset;
            var distance = 0.0;
            var charge = 1.0;
            var scale = 1.0;
            // GetData leaves a variable unchanged when its input is empty, so the initial values
            // act as defaults; no distance means 0, which selects the unbounded noise below.
            DA.GetData("Charge", ref charge);
            DA.GetData("Distance", ref distance);
            DA.GetData("Scale", ref scale);
            // Scales under 0.01 leave the output unset for this iteration.
            if (scale < 0.01) return;

            var field = new GH_Field();
            // The point is read only when distance is positive, because && stops early; a missing
            // or invalid point also falls back to the unbounded overload.
            var noise = distance > 0 && DA.GetData("Point", ref p) && p.IsValid
                ? new Field_Noise(Seed, scale, distance, p, charge)
                : new Field_Noise(Seed, scale, charge);
            field.Elements.Add(noise);
            DA.SetData(0, field);
        }

        protected override Bitmap Icon => Resources.f_Noise;
        public override Guid ComponentGuid => new Guid("{8CF6D5B7-8579-48A9-9BC6-28BD950BB9E1}");
    }

}
