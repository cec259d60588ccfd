/*
 * A Grasshopper component that normalises every branch of a number tree, keeping the tree's
 * structure. A menu toggle stored as "istree" (default true) chooses the mode. In Tree mode, each
 * branch is passed to Heterotools.Normalize with the minimum and maximum of all values in the
 * whole tree. In List mode, the branch alone is passed. The mode name is shown as the component
 * message.
 */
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
         // The check mark reflects the stored "istree" flag, which defaults to true.
         Menu_AppendItem(menu, "Tree Normalizer", Menu_TreeNormalizerClicked, true, GetValue("istree", true)).ToolTipText = "Normalize numbers within all values in the tree";
      }

      public void Menu_TreeNormalizerClicked(object sender, EventArgs e)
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
         GH_Structure<GH_Number>  tree;
         // The input tree is duplicated and the duplicate's branches are rewritten, so the
         // incoming structure is left unchanged.
         da.GetDataTree(0, out tree);var result = tree.Duplicate();
         var wholeTree = GetValue("istree", true);
         Message = wholeTree ? "Tree" : "List";
         // Global min and max are found over the flattened tree in both modes but only used in
         // Tree mode. For branches {0, 5} and {10}, every branch receives 0 and 10.
         var all = result.FlattenData().Select(c => c.Value).ToList();
         var min = all.Min();
         var max = all.Max();
         for (var i = 0; i < result.Branches.Count; i++)
         {
            var branch = result.Branches[i];
            var values = branch.Select(c => c.Value).ToList();
            var normalized = wholeTree?Heterotools.Normalize(values, min, max):Heterotools.Normalize(values);
            // Each branch is cleared and refilled in place, which keeps its path and the number of
            // items it holds.
            branch.Clear();
            branch.AddRange(normalized.Select(c=>new GH_Number(c)));
         }
         da.SetDataTree(0, result);
      }
   }
}
