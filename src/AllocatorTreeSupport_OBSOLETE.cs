/*
 * Splits one data tree into branches named by text keys, pairing the k-th flattened key with the
 * k-th data item. Data arrives on input 0 and keys on input 1, and the reshaped tree leaves on
 * output 0 with the key stored at each new path on output 1. The "addbranch" flag, flipped from
 * the context menu, chooses between adding each key's index to the item's existing path and
 * rebuilding the tree as one branch per distinct key. The solve runs only when data and keys hold
 * the same number of items.
 */
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Heteroptera
{
    public class BrachAllocatorTreesupport_OBSOLETE : GH_Component
    {

        public BrachAllocatorTreesupport_OBSOLETE()
              : base("Key Allocator", "Key-Allocator", "Allocate each item to a specific string for each branch\nRight click on branch allocator icon and choose \"Preserve Structure\" if you want to maintain data's structure and just add Sub Branches to the main Branches",Properties.Resources.HeteroTitle, Properties.Resources.ToolSub)
        {
        }
        /// <summary>
        /// Hidden exposure keeps the component off the toolbar, while documents that already hold
        /// it are still matched by its GUID.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override System.Drawing.Bitmap Icon => Properties.Resources.c__Key_Alocator;
        public override System.Guid ComponentGuid => new System.Guid("{dfc9e842-17cd-45d7-9b37-787f48394373}");
        public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            GH_DocumentObject.Menu_AppendSeparator(menu);
            GH_DocumentObject.Menu_AppendItem(menu, "Preserve Structure", Menu_PreserveStructureClicked, true, GetValue("addbranch", false)).ToolTipText = "Add sub branches to current branches, if not Data will be restructured";
        }
        /// <summary>
        /// Records undo before toggling so the previous mode can be restored, then expires the
        /// solution so it reruns in the new mode.
        /// </summary>
        public void Menu_PreserveStructureClicked(object sender, System.EventArgs e)
        {

            RecordUndoEvent("Enabled Changed");
            SetValue("addbranch", !GetValue("addbranch", false));
            ExpireSolution(true);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {

            pManager.AddGenericParameter("Data", "D", "Data items for branching", GH_ParamAccess.tree);
            pManager.AddTextParameter("Key Tag", "K", "Set of keys too allocate data to branches by that", GH_ParamAccess.tree);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.Register_GenericParam("Data Tree", "D", "The tree of data", GH_ParamAccess.tree);
            pManager.Register_StringParam("Branch Name", "S", "Branch Tag ", GH_ParamAccess.tree);

        }
        protected override void SolveInstance(IGH_DataAccess da)
        {

            var newTree = new GH_Structure<IGH_Goo>();
            var branchNames = new GH_Structure<GH_String>();
            var dataTree = new GH_Structure<IGH_Goo>();
            var tagTree = new GH_Structure<GH_String>();

            da.GetDataTree(0, out dataTree);
            da.GetDataTree(1, out tagTree);
            var addbranch = GetValue("addbranch", false);

            List<string> tags = new List<string>();
            // Keys are flattened in tree order, and the k-th key labels the k-th item visited.
            tagTree.FlattenData().ForEach(s => tags.Add(s.Value));
            // next counts the items visited across all branches, so it indexes the key belonging
            // to the current item.
            var next = 0;

            Message = addbranch ? "SubBranching" : "ReStructuring";
            // Counts must match exactly. If they don't, a warning is raised and nothing is written
            // to either output.
            if (dataTree.DataCount == tagTree.DataCount)
            {

                // Distinct keys are numbered by sorted rank. For example, keys [c, a, c, b] give
                // a=0, b=1 and c=2, regardless of where each key first appears.
                var tagIndex = new Dictionary<string, int>();
                var tagNames = tags.Distinct().ToList();
                tagNames.Sort();
                foreach (var name in tagNames) tagIndex.Add(name, tagIndex.Count);

                if (addbranch)
                {
                    for (var i = 0; i < dataTree.Branches.Count; i++)
                    {
                        var branch = dataTree.Branches[i];
                        var branchPath = dataTree.Paths[i];
                        foreach (var item in branch)
                        {
                            // The key's rank becomes an extra last path element, so an item in {1}
                            // with key c (rank 2) goes to {1;2}.
                            var tagElement = new int[] { tagIndex[tags[next]] };
                            int[] indices = branchPath.Indices.Concat(tagElement).ToArray();
                            var path = new GH_Path(indices);

                            newTree.Append(item, path);
                            // PathExists keeps one name per path, even though many items can share
                            // that path.
                            if (!branchNames.PathExists(path)) branchNames.Append(new GH_String(tags[next]), path);
                            next ++;
                        }
                    }
                }

                else
                {
                    var items = dataTree.FlattenData();
                    var lastItem = items.Count - 1;

                    var lastTag = tags.Count - 1;
                    if (lastTag > lastItem) tags.RemoveRange(lastItem, lastTag - lastItem);

                    // Each key sends the item at its position to the one-element path of its rank.
                    // For example, keys [c, a, c] with items [x, y, z] yield {0}: y and {1}: x, z.
                    foreach (var item in tags)
                    {
                        var path = new GH_Path(tagIndex[item]);
                        newTree.Append(items[next], path);
                        if (!branchNames.PathExists(path)) branchNames.Append(new GH_String(tags[next]), path);
                        next++;
                    }

                }

                da.SetDataTree(0, newTree);
                da.SetDataTree(1, branchNames);

            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Couldn't match data with the places because the number of data items and the number of places are different");
            }

        }

    }
}
