/*
 * Builds a MetaVector from a list of vectors. It can also add each vector's opposite, so the set
 * covers both directions of every axis.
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

namespace Heteroptera
{
    public class Geometry_MetaVector_Construct : GH_Component
    {
        public Geometry_MetaVector_Construct() : base("Construct "+Resources.gn_MetaV, Resources.gn_MetaV, "Construct a "+Resources.gn_MetaV+" out of set of vector elements", Resources.HeteroTitle, Resources.GeoSub){}

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Unitize is set on this parameter, so the incoming vectors reach SolveInstance at
            // unit length and the MetaVector receives unit directions.
            pManager.AddVectorParameter("Vector", "V", "List of vectors", GH_ParamAccess.list);
            pManager.AddBooleanParameter("IsAxis", "B", "If true, the reverse vectors will be added", GH_ParamAccess.item, false);
            (pManager[0] as Param_Vector).Unitize = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.RegisterParam(new MetavectorParam(), Resources.gn_MetaV, "M", "Constructed " + Resources.gn_MetaV, GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Rhino.Geometry.Vector3d> vectors = new List<Rhino.Geometry.Vector3d>();
            DA.GetDataList(0, vectors);
            bool isAxis = false;
            DA.GetData(1, ref isAxis);

            // With isAxis true, [X, Y] becomes [X, Y, −X, −Y]: the originals first, then their
            // negations in the same order.
            List<Rhino.Geometry.Vector3d> list = isAxis
                ? vectors.Concat(vectors.Select(i => -i)).ToList()
                : vectors.ToList();

            DA.SetData(0, new MetaVector(list));
        }
        protected override System.Drawing.Bitmap Icon => Resources.g_Metavector;
        public override Guid ComponentGuid => new Guid("3c74c84f-1cba-4d76-850e-0ee2ba83e5fb");
    }
}
