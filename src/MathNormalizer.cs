using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Heteroptera
{
   /// <summary>
   /// Normalize a list of numbers
   /// </summary>
   public class MathNormalizer : GH_Component
   {
      public MathNormalizer() : base("List Normalizer", "Edge", "Normalize a list of numbers",
         Properties.Resources.HeteroTitle, Properties.Resources.MathSub)
      {
      }

      public override GH_Exposure Exposure
  => HExposure.FND_Math;

protected override Bitmap Icon
  => Properties.Resources.normalizer;


      public override Guid ComponentGuid
         => new Guid("{4bd25213-fe16-44cb-a3f1-1a7814872363}");

      public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
      {
         Menu_AppendSeparator(menu);
         Menu_AppendItem(menu, "Tree Normalizer", Bipolariom, true, GetValue("istree", true)).ToolTipText = "Normalize numbers within all values in the tree";
      }

      public void Bipolariom(object sender, EventArgs e)
      {
         RecordUndoEvent("Tree/List");
         SetValue("istree", !GetValue("istree", true));
         ExpireSolution(true);
      }
      protected override void RegisterInputParams(GH_InputParamManager pManager)
      {
         pManager.AddNumberParameter("Numbers", "N", "List of numbers to normalize", GH_ParamAccess.tree);
      }

      protected override void RegisterOutputParams(GH_OutputParamManager pManager)
      {
         pManager.Register_DoubleParam("Numbers", "N", "Normalized Numbers", GH_ParamAccess.tree);
      }

      protected override void SolveInstance(IGH_DataAccess da)
      {
         GH_Structure<GH_Number>  rod;
         da.GetDataTree(0, out rod);var cod = rod.Duplicate();
         var b = GetValue("istree", true);
         Message = b ? "Tree" : "List";
         var pth = cod.FlattenData().Select(c => c.Value).ToList();
         var mi = pth.Min();
         var ma = pth.Max();
         for (var i = 0; i < cod.Branches.Count; i++)
         {
            var branch = cod.Branches[i];
            var cd = branch.Select(c => c.Value).ToList();
            var ff = b?Heterotools.Normalize(cd, mi, ma):Heterotools.Normalize(cd);
            branch.Clear();
            branch.AddRange(ff.Select(c=>new GH_Number(c)));
         }
         da.SetDataTree(0, cod);
      }
   }
}
