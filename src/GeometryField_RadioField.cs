/*
 * Creates a radio field from the elements of a meta-vector. For every vector element, one
 * Field_Radio is built that shares the same point, attenuation, span and charge. All of these
 * elements are gathered into a single GH_Field. When no attenuation arrives, the length of the
 * meta-vector's average is used instead.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Rhino.Geometry;
using Rhino;

using Grasshopper.Kernel.Types;


namespace Heteroptera
{
    /// <summary>
    /// Attractor Field components
    /// </summary>
    public class Geometry_Field_Radio : GH_Component
    {
        public Geometry_Field_Radio() : base("Radio Field", "RadioF", "Create Radio field out of  a meta-vector's' elements", Properties.Resources.HeteroTitle, Properties.Resources.GeoSub)
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "Location of point charge", GH_ParamAccess.item);
            // The meta-vector input is named from a resource string, and SolveInstance reads it
            // with the same string.
            pManager.AddParameter(new MetavectorParam(), Properties.Resources.gn_MetaV, "V", "Vector of point object", GH_ParamAccess.item);
            pManager.AddNumberParameter("Attenuation", "A", "The number  to the power of which the main vector would be intensified. The higher value means more concentration.", GH_ParamAccess.item, 1);
            pManager.AddNumberParameter("Span", "S", "The number, product of which with the length of vector define the effective distance of field. ", GH_ParamAccess.item, 20);
            pManager.AddNumberParameter("Charge", "C", "The number, product of which with the length of vector define the effective distance of field. ", GH_ParamAccess.item, 1);

            pManager.HideParameter(0);
            pManager.HideParameter(5);
            // Attenuation and span are optional. A missing attenuation is replaced with a value
            // taken from the meta-vector in SolveInstance.
            pManager[2].Optional = true;
            pManager[3].Optional = true;

        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddFieldParameter("Field", "F", "Field due to point charge", GH_ParamAccess.item);
        }
        public override GH_Exposure Exposure => HExposure.EXP_FieldGen;
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Point3d p = Point3d.Unset;
            MetaVector meta = null;
            // These starting values apply only when a read fails. Charge and span are read without
            // checking whether a value arrived.
            double attenuation = 0, span = 1, charge = 1;
            DA.GetData("Charge", ref charge);
            DA.GetData(Properties.Resources.gn_MetaV, ref meta);
            DA.GetData("Point", ref p);
            DA.GetData("Span", ref span);

            // If attenuation delivers no data, the length of the vector from meta.Average() is
            // used. For example, an average of (0, 3, 4) gives an attenuation of 5.
            if (!DA.GetData("Attenuation", ref attenuation))
            { attenuation = meta.Average().Length; }
            // An unset point, or an attenuation that is NaN or unset, ends the solve with no
            // output.
            if (!p.IsValid || !RhinoMath.IsValidDouble(attenuation))
            { return; }
            Grasshopper.Kernel.Types.GH_Field cf = new GH_Field();

            // Each element yields its own field around the same point. A meta-vector with no
            // elements gives a GH_Field with no elements.
            foreach (Vector3d vector in meta.Elements)
            {
                Field_Radio f = new Field_Radio(p, vector, attenuation, span, charge);
                cf.Elements.Add(f);
            }
            DA.SetData(0, cf);

        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.f_radio;
        public override Guid ComponentGuid => new Guid("770d763f-52a7-47a6-a744-e877402da146");
    }

}
