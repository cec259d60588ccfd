/*
 * Sorts data items into branches by where a paired number falls in a range split into N equal
 * intervals. Subdiv builds the intervals and DomFind picks the first interval that holds a value.
 * SolveInstance pairs flattened values with flattened items, or value branch i with data branch i,
 * and uses the interval index as the path element. Two context-menu flags choose between
 * rebuilding the tree and extending existing paths ("addbranch"), and between one range for all
 * values and a fresh range per branch ("bybranch").
 */
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;


namespace Heteroptera
{
    public class ValueAllocator_OBSOLETE : GH_Component
    {
        public ValueAllocator_OBSOLETE() : base("Value Allocator", "Val-Allocator", " Allocate each item to specific branches by the position of its value within the range\nRight click on branch allocator icon and choose \"Preserve Structure\" if you want to maintain data's structure and just add Sub Branches to the main Branches",Properties.Resources.HeteroTitle, Properties.Resources.ToolSub)

        {
        }
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override System.Drawing.Bitmap Icon => Properties.Resources.val_Alocator;
        public override System.Guid ComponentGuid => new System.Guid("{9c2eabe8-631f-4c6d-817d-537a4687a8de}");
        public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            GH_DocumentObject.Menu_AppendSeparator(menu);
            GH_DocumentObject.Menu_AppendItem(menu, "Preserve Structure", Menu_Clicked, true, GetValue("addbranch", false)).ToolTipText = "Add sub branches to current branches, if not Data will be restructured";
            // Branch Evaluation is enabled only while Preserve Structure is on, because "bybranch"
            // is read only in that mode. It is checked by default.
            GH_DocumentObject.Menu_AppendItem(menu, "Branch Evaluation", Menu_Clicked, GetValue("addbranch", false), GetValue("bybranch", true)).ToolTipText = "Values will be subdivided within their own branches separately";

        }
        public void Menu_Clicked(object sender, System.EventArgs e)
        {

            RecordUndoEvent("Enabled Changed");
            // Both menu items share this handler and are told apart by their text, which is what
            // ToString returns for a menu item.
            if (sender.ToString() == "Preserve Structure") SetValue("addbranch", !GetValue("addbranch", false));
            else SetValue("bybranch", !GetValue("bybranch", true));
            ExpireSolution(true);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {

            pManager.AddGenericParameter("Data", "D", "Data items for branching", GH_ParamAccess.tree);
            pManager.AddNumberParameter("Value", "V", "The values, data must be allocated based on", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("Number", "N", "The number of branches, data must be allocated to", GH_ParamAccess.item, 4);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.Register_GenericParam("Data Tree", "D", "The tree of data", GH_ParamAccess.tree);
            pManager.Register_IntervalParam("Intervals", "I", "Divided intervals", GH_ParamAccess.list);
        }

        /// <summary>
        /// Splits [a, b] into n equal intervals. For example, n = 4, a = 0 and b = 10 give [0,2.5],
        /// [2.5,5], [5,7.5] and [7.5,10]. n must be at least 1: zero fails at doms[n - 1] and a
        /// negative n fails at the array size.
        /// </summary>
        static List<Interval> Subdiv(int n, double a, double b)
        {
            var range = (b - a) / n;
            var doms = new Interval[n];
            for (var i = 0; i < n; i++)
            {
                var start = range * i + a;
                doms[i] = new Interval(start, start + range);
            }
            // Resetting the last end to b stops rounding in range * i from leaving the maximum
            // value outside every interval.
            doms[n - 1].T1 = b;
            return doms.ToList();
        }
        /// <summary>
        /// Returns the first interval that contains the value, ends included, so a value on a
        /// shared boundary such as 2.5 goes to the lower interval (index 0). Returns -1 when no
        /// interval contains it.
        /// </summary>
        static int DomFind(List<Interval> doms, double value)
        {
            return doms.FindIndex(i => i.IncludesParameter(value));
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {

            var newTree = new GH_Structure<IGH_Goo>();
            var data = new GH_Structure<IGH_Goo>();
            var valueTree = new GH_Structure<GH_Number>();

            da.GetDataTree(0, out data);
            da.GetDataTree(1, out valueTree);
            // Stays 4 when GetData supplies no value.
            var count = 4;
            da.GetData(2, ref count);
            var addbranch = GetValue("addbranch", false);

            Message = addbranch ? "SubBranching\n" + (GetValue("bybranch", true) ? "Separately" : "Overall") : "ReStructuring";

            if (data.DataCount != valueTree.DataCount)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Couldn't match data with the places because the number of data items and the number of places are different");
                return;
            }
            var values = valueTree.FlattenData().Select(i => i.Value).ToList();

            var items = data.FlattenData();
            // This overall range serves every value in restructure mode, and also in branch mode
            // when per-branch evaluation is off.
            var doms = Subdiv(count, values.Min(), values.Max());
            // In restructure mode, item i goes to the one-element path of its value's interval
            // index.
            if (!addbranch) for (var i = 0; i < items.Count; i++) newTree.Append(items[i], new GH_Path(DomFind(doms, values[i])));
            else  //branching
            {
                var bybranch = GetValue("bybranch", true);
                for (var i = 0; i < data.Branches.Count; i++)
                {
                    items = data.Branches[i];
                    // Values come from the value branch with the same index as the data branch, so
                    // both trees need matching branch layouts as well as matching totals.
                    values = valueTree.Branches[i].Select(v =>v.Value).ToList();
                    if (bybranch) doms = Subdiv(count, values.Min(), values.Max());
                    // The interval index becomes a new last path element: an item in {0} whose
                    // value falls in the third interval goes to {0;2}.
                    for (var j = 0; j < items.Count; j++) newTree.Append(items[j], data.Paths[i].AppendElement(DomFind(doms, values[j])));
                }

            }
            da.SetDataTree(0, newTree);
            // With per-branch evaluation on, this outputs only the intervals of the last branch
            // processed.
            da.SetDataList(1, doms);
        }



    }
}
