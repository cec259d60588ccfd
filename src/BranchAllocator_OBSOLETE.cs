/*
 * Combines one Data tree and one Index tree into a single output tree. It appends each item's
 * index to its branch path when "addbranch" is set, and otherwise regroups flattened items under
 * paths made of their indices. It solves only when the data and index item counts are equal.
 * Otherwise it reports an error and sets no output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Grasshopper.Kernel.Parameters;
using Grasshopper.GUI;
using Grasshopper.GUI.Base;


using Rhino.Geometry;

using Grasshopper.Kernel.Special;
using GH_IO.Serialization;
using Grasshopper.Kernel.Parameters.Hints;

namespace Heteroptera
{
    public class BranchAllocator_OBSOLETE : GH_Component
    {
        public BranchAllocator_OBSOLETE() : base("Index Allocator", "i-Allocator"," Allocate each item to specific index of branches\nRight click on branch allocator icon and choose \"Preserve Structure\" if you want to maintain data's structure and just add Sub Branches to the main Branches", Properties.Resources.HeteroTitle, Properties.Resources.ToolSub){}

        /// <summary>
        /// Hidden exposure keeps the component off the toolbar, and its own GUID keeps it distinct
        /// from the Index Allocator.
        /// </summary>
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.c_Path_Alocator;
            }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("{77522804-dd75-497c-b096-76afab451299}"); }
        }
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            GH_DocumentObject.Menu_AppendSeparator(menu);
            GH_DocumentObject.Menu_AppendItem(menu, "Preserve Structure", Menu_PreserveStructureClicked, true, GetValue("addbranch", false)).ToolTipText = "Add sub branches to current branches, if not Data will be restructured";
        }
        /// <summary>
        /// Toggles the "addbranch" flag read by both the menu check mark and SolveInstance, records
        /// an undo step, then re-solves.
        /// </summary>
        public void Menu_PreserveStructureClicked(object sender, EventArgs e)
        {
            RecordUndoEvent("Enabled Changed");
            SetValue("addbranch", !GetValue("addbranch", false));
            ExpireSolution(true);
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Data", "D", "Data items for branching", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("Index", "I", "The list of indexes per each item", GH_ParamAccess.tree);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {

            pManager.Register_GenericParam("Data Tree", "D", "The tree of data", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            var newTree = new GH_Structure<IGH_Goo>();
            GH_Structure<IGH_Goo> data = new GH_Structure<IGH_Goo>();
            var indexTree = new GH_Structure<GH_Integer>();
            da.GetDataTree(0, out data);
            da.GetDataTree(1, out indexTree);
            var addBr = GetValue("addbranch", false);
            
            var index = new List<int>();
            // Index values are flattened depth-first; entry k belongs to the k-th item of the
            // flattened data.
            indexTree.FlattenData().ForEach(s => index.Add(s.Value));
            int next = 0;
            if (addBr) 
                Message = "SubBranching";
            else 
                Message = "ReStructuring";

            // Every later step depends on this equality, because items and indices are paired one
            // to one through next.
            if (data.DataCount == indexTree.DataCount)
            {
                if (addBr)
                    for (int i = 0; i < data.Branches.Count; i++)
                    {
                        var branch = data.Branches[i];
                        foreach(var item in branch)
                        {
                            // next runs across all branches, so the second branch continues where
                            // the first branch's indices ended; e.g. branches {0}: a,b and {1}: c
                            // with indices 7,7,2 give {0;7}: a,b and {1;2}: c.
                            var path = data.get_Path(i).AppendElement(index[next]);
                            
                            newTree.Append(item, path);
                            next += 1;
                        }
                    }
                else
                {                   
                    var items = data.FlattenData();
                    var lastItem = items.Count - 1;
                    var lastIndex = index.Count - 1;
                    if (lastIndex > lastItem)
                        index.RemoveRange(lastItem, lastIndex - lastItem);
                    // Each flattened item goes to the single-element path of its index, so items
                    // with equal indices collect in one branch in input order.
                    foreach(var i in index)
                        newTree.Append(items[next++], new GH_Path(i));

                }
                da.SetDataTree(0, newTree);
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Couldn't match data with the places because the number of data items and the number of places are different");
            }
        }

    }
}
