/*
 * Sorts the items of one or more data trees into branches named by text keys, so each item lands
 * in the branch of the key at the same flattened position. Input 0 carries the keys and output 0
 * the branch names, while each further input is a data tree whose reshaped copy leaves through the
 * output at the same index. CreateParameter and DestroyParameter keep inputs and outputs paired,
 * and BeforeSolveInstance adds the first data pair to a fresh component. A stored "addbranch"
 * flag, toggled from the context menu, chooses between adding the key index to each item's
 * existing path and rebuilding the tree as one branch per key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Heteroptera
{
    public class BrachAllocatorTreesupport : GH_Component, IGH_VariableParameterComponent
    {

        public BrachAllocatorTreesupport()
              : base("Key Allocator", "Key-Allocator", "Allocate each item to a specific string for each branch\nRight click on branch allocator icon and choose \"Preserve Structure\" if you want to maintain data's structure and just add Sub Branches to the main Branches",Properties.Resources.HeteroTitle, Properties.Resources.ToolSub)
        {
        }
        public override GH_Exposure Exposure => GH_Exposure.quarternary;
        protected override System.Drawing.Bitmap Icon => Properties.Resources.c__Key_Alocator;
        public override System.Guid ComponentGuid => new System.Guid("{FC3DEFA8-3CCC-4CF4-9482-BFBE00C8E70E}");

       #region Variable Params
        /// <summary>
        /// Inputs can only be appended at the end, and only while at most 12 exist, so there are at
        /// most 13: the key input plus 12 data inputs.
        /// </summary>
        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            if (side != GH_ParameterSide.Input) return false;
            var count = Params.Input.Count ;
            return index == count && !(count > 12);
        }
        /// <summary>
        /// Only the last input can be removed, and never index 1, so the key input and one data
        /// input always remain.
        /// </summary>
        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            return side == GH_ParameterSide.Input && index > 1 && index == Params.Input.Count -1;
        }
        /// <summary>
        /// Each new data input gets a twin output at the same index, so that SolveInstance can
        /// write tree i-1 to output i. The side argument is not read. A recompute is scheduled 1 ms
        /// later on the owning document, if there is one.
        /// </summary>
        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            var input = BranchAllocator.DataParameter(index);
            Params.RegisterOutputParam(BranchAllocator.DataParameter(index), index);
            OnPingDocument()?.ScheduleSolution(1, d => ExpireSolution(false));
            return input;
        }
        /// <summary>
        /// Drops the last output to match the input being removed, and CanRemoveParameter only
        /// allows the last input, so the pairs stay aligned.
        /// </summary>
        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            Params.UnregisterOutputParameter(Params.Output[Params.Output.Count - 1]);
            return true;
        }
        public void VariableParameterMaintenance() { }
       #endregion

        public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            GH_DocumentObject.Menu_AppendSeparator(menu);
            GH_DocumentObject.Menu_AppendItem(menu, "Preserve Structure", Menu_PreserveStructureClicked, true, GetValue("addbranch", false)).ToolTipText = "Add sub branches to current branches, if not Data will be restructured";
        }
        /// <summary>
        /// The undo record is taken before the flag flips so undo restores the previous mode, and
        /// expiring reruns the solve in the new mode.
        /// </summary>
        public void Menu_PreserveStructureClicked(object sender, System.EventArgs e)
        {

            RecordUndoEvent("Enabled Changed");
            SetValue("addbranch", !GetValue("addbranch", false));
            ExpireSolution(true);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Key Tag", "K", "Set of keys too allocate data to branches by that", GH_ParamAccess.tree);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.Register_StringParam("Branch Name", "S", "Branch Tag ", GH_ParamAccess.tree);

        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            // Input 0 is the key tree, so inputs 1 to n fill dataTrees[0] to dataTrees[n-1].
            var dataCount = Params.Input.Count - 1;
            var dataTrees = new GH_Structure<IGH_Goo>[dataCount];
            for (var i = 0; i < dataCount; i++) da.GetDataTree(i + 1, out dataTrees[i]);
            var branchNames = new GH_Structure<GH_String>();
            var tagTree = new GH_Structure<GH_String>();
            da.GetDataTree(0, out tagTree);
            var addbranch = GetValue("addbranch", false);


            List<string> tags = new List<string>();
            tagTree.FlattenData().ForEach(s => tags.Add(s.Value));

            Message = addbranch ? "SubBranching" : "ReStructuring";

            for (var i = 0; i < dataCount; i++) da.GetDataTree(i + 1, out dataTrees[i]);

            var same = false;
            // Single throws when the data trees disagree in item count, or when there are none,
            // which ends the solve with a warning. Otherwise the shared count must also equal the
            // key count.
            try { same = dataTrees.Select(i => i.DataCount).Distinct().Single() == tagTree.DataCount; }
            catch (Exception) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Use the same number of data !!"); return; }

            if (same)
            {
                // Each distinct key gets its rank in sorted order as its branch index. For
                // example, keys [b, a, b] give a=0 and b=1, whatever order the keys first appear
                // in.
                var tagIndex = new Dictionary<string, int>();
                var tagNames = tags.Distinct().ToList();
                tagNames.Sort();
                foreach (var name in tagNames) tagIndex.Add(name, tagIndex.Count);

                for (var t = 0; t < dataCount; t++)
                {
                    var newTree = new GH_Structure<IGH_Goo>();
                    // next walks the flattened keys and restarts at 0 for each data tree, so every
                    // tree is split by the same key sequence.
                    var next = 0;
                    if (addbranch)
                    {
                        for (var i = 0; i < dataTrees[t].Branches.Count; i++)
                        {
                            var branch = dataTrees[t].Branches[i];
                            var branchPath = dataTrees[t].Paths[i];
                            foreach (var item in branch)
                            {
                                // The key's index becomes a new last path element: an item in
                                // {2;0} with key b (index 1) goes to {2;0;1}.
                                var tagElement = new int[] { tagIndex[tags[next]] };
                                var indices = branchPath.Indices.Concat(tagElement).ToArray();
                                var path = new GH_Path(indices);

                                newTree.Append(item, path);
                                // branchNames is shared by all data trees, and the PathExists
                                // check stores each path's key once even when several items or
                                // trees reach that path.
                                if (!branchNames.PathExists(path)) branchNames.Append(new GH_String(tags[next]), path);
                                next++;
                            }
                        }
                    }

                    else
                    {
                        var items = dataTrees[t].FlattenData();
                        var lastItem = items.Count - 1;

                        var lastTag = tags.Count - 1;
                        if (lastTag > lastItem) tags.RemoveRange(lastItem, lastTag - lastItem);

                        // Each key becomes a one-element path holding its index, and the item at
                        // the same position goes there. For example, keys [b, a, b] with items [x,
                        // y, z] give {0}: y and {1}: x, z.
                        foreach (var path in tags.Select(tag => new GH_Path(tagIndex[tag])))
                        {
                            newTree.Append(items[next], path);
                            if (!branchNames.PathExists(path)) branchNames.Append(new GH_String(tags[next]), path);
                            next++;
                        }

                    }
                    // Output 0 holds the branch names, so tree t goes to output t+1.
                    da.SetDataTree(t + 1, newTree);
                }
                da.SetDataTree(0, branchNames);
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Couldn't match data with the places because the number of data items and the number of places are different");
            }

        }

        protected override void BeforeSolveInstance()
        {
            // A lone output means only the key pair exists, as on a newly placed component, so the
            // first data input/output pair is created before solving.
            if (Params.Output.Count == 1)
            {
                Params.RegisterInputParam(CreateParameter(GH_ParameterSide.Output, Params.Output.Count));
                Params.OnParametersChanged();
                VariableParameterMaintenance();
            }
            base.BeforeSolveInstance();
        }

    }
}
