/*
 * Grasshopper component that builds an interval of a given length centred on a given base value.
 * The inputs are registered with length at index 0 and centre at index 1, and SolveInstance reads
 * them back by those indices.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Heteroptera
{
    public class SymetricalDomain : GH_Component
    {
        public SymetricalDomain() : base(
            "Domain (Symmetric)",
            "DomSym",
            "Generate the symmetrical domain based on 'O' and length of 'X' ",
            Properties.Resources.HeteroTitle,
            Properties.Resources.MathSub
            ) {}
        public override GH_Exposure Exposure => HExposure.FND_Domain;
        protected override Bitmap Icon => Properties.Resources.c_Symetrical_Interval;
        public override Guid ComponentGuid => new Guid("{fa118de4-0330-41ac-b2a0-d32a4f8963ed}");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Length", "X", "length of the domain", GH_ParamAccess.item, 10.0);
            // This must stay second, because SolveInstance reads the centre from index 1.
            pManager.AddNumberParameter("Base", "O", "Center of the domain", GH_ParamAccess.item, 0.0);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_IntervalParam("Interval", "D", "Symmetrical Domain", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var x = 0.0;
            var o = 0.0;

            // If a read returns no value, x or o keeps 0.0.
            da.GetData(0, ref x);
            da.GetData(1, ref o);

            // Half the length goes on each side of the centre. For example, X=10 and O=3 gives the
            // interval from -2 to 8.
            da.SetData(0, new Interval(o - x / 2, x / 2 + o));
        }
    }
}
