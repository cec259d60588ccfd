/*
 * Grasshopper parameter that holds RegionGoo values, shown as Topologic Region under Params >
 * Primitive; the Region Topology component uses it as its input.
 */
using System;
using Grasshopper.Kernel;

namespace Heteroptera
{
    public class RegionParam : GH_Param<RegionGoo>
    {
        public RegionParam() : base(
            new GH_InstanceDescription("Topologic Region", "TopoRegion", "A Topological network containing topological Regions"
                , "Params", "Primitive"))
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{C00A6E6F-4927-4B61-A6E5-6113AB64E0C4}"); }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.RegionParam; }
        }
    }
}
