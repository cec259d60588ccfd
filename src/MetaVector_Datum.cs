/*
 * For each input vector, finds the closest element of a MetaVector with ClosestTo. It outputs, in
 * parallel lists, the element index and four vectors built from that match. All four share the
 * match's UnitVector and differ only in how Size, InputSize and Product scale it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Grasshopper.Kernel.Parameters;
using Heteroptera.Properties;
using Grasshopper.Kernel.Types;

namespace Heteroptera
{
    public class Geometry_Meta_Vector_Datum : GH_Component
    {
        public Geometry_Meta_Vector_Datum() : base("Similar Vactor", "Similar Vector", "Select the most similar vector from " + Resources.gn_MetaV + " elements.", Resources.HeteroTitle, Resources.GeoSub) { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new MetavectorParam(), Resources.gn_MetaV, "M", "Base " + Resources.gn_MetaV, GH_ParamAccess.item);
            pManager.AddVectorParameter("Vector", "V", "Vectors to evaluate", GH_ParamAccess.list);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Index", "I", "Eement index", GH_ParamAccess.item);
            pManager.Register_VectorParam("Selected", "S", "Selected " + Resources.gn_MetaV + " Element", GH_ParamAccess.list);
            pManager.Register_VectorParam("Absolute", "A", "Reoriented vector base on Meta-vector. The length of the result equals the element vector.", GH_ParamAccess.list);
            pManager.Register_VectorParam("Project", "P", "Projected vector on Meta-vector. The length of the result vector is product of input vector .", GH_ParamAccess.list);
            pManager.Register_VectorParam("Product", "P", "Product vector on Meta-vector. The length of the result vector is is product of both element and input vector.", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            MetaVector meta = null;
            DA.GetData(0, ref meta);
            List<Rhino.Geometry.Vector3d> vectors = new List<Rhino.Geometry.Vector3d>();
            DA.GetDataList(1, vectors);

            // One match per input vector, in input order, so every output list is as long as the
            // vector input.
            List<MetaVector.ElementMatch> matches = vectors.Select(i => meta.ClosestTo(i)).ToList();
            // Outputs are addressed by name; Project and Product share the nickname P but have
            // distinct names.
            DA.SetDataList("Index", matches.Select(i => i.Index));
            // Selected scales by Size, Absolute by InputSize, Project by InputSize × Product, and
            // Product by InputSize × Product × Size. For example, with InputSize 2, Product 0.5
            // and Size 3, the factors are 3, 2, 1 and 3.
            DA.SetDataList("Selected", matches.Select(i => i.UnitVector * i.Size));
            DA.SetDataList("Absolute", matches.Select(i => i.UnitVector * i.InputSize));
            DA.SetDataList("Project", matches.Select(i => i.UnitVector * (i.InputSize * i.Product)));
            DA.SetDataList("Product", matches.Select(i => i.UnitVector * (i.InputSize * i.Product * i.Size)));
        }
        protected override System.Drawing.Bitmap Icon => Resources.g_MetavectorChoose;
        public override Guid ComponentGuid => new Guid("c9f04c67-2fbf-4b8f-822e-9db6f561cd33");
    }
}
