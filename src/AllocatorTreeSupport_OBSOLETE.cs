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
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override System.Drawing.Bitmap Icon => Properties.Resources.c__Key_Alocator;
        public override System.Guid ComponentGuid => new System.Guid("{dfc9e842-17cd-45d7-9b37-787f48394373}");
        public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            GH_DocumentObject.Menu_AppendSeparator(menu);
            GH_DocumentObject.Menu_AppendItem(menu, "Preserve Structure", Lingoba, true, GetValue("addbranch", false)).ToolTipText = "Add sub branches to current branches, if not Data will be restructured";
        }
        public void Lingoba(object sender, System.EventArgs e)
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

            var Newtree = new GH_Structure<IGH_Goo>();
            var tag = new GH_Structure<GH_String>();
            var Dattree = new GH_Structure<IGH_Goo>();
            var Tagtree = new GH_Structure<GH_String>();

            da.GetDataTree(0, out Dattree);
            da.GetDataTree(1, out Tagtree);
            var addbranch = GetValue("addbranch", false);

            List<string> T = new List<string>();
            Tagtree.FlattenData().ForEach(s => T.Add(s.Value));
            var h = 0;

            Message = addbranch ? "SubBranching" : "ReStructuring";
            if (Dattree.DataCount == Tagtree.DataCount)
            {

                var Tagnum = new Dictionary<string, int>();
                var Tagnames = T.Distinct().ToList();
                Tagnames.Sort();
                foreach (var Name in Tagnames) Tagnum.Add(Name, Tagnum.Count);

                if (addbranch)
                {
                    for (var i = 0; i < Dattree.Branches.Count; i++)
                    {
                        var br = Dattree.Branches[i];
                        var p = Dattree.Paths[i];
                        int c = br.Count - 1;
                        foreach (var item in br)
                        {
                            var e = new int[] { Tagnum[T[h]] };
                            int[] ind = p.Indices.Concat(e).ToArray();
                            var Np = new GH_Path(ind);

                            Newtree.Append(item, Np);
                            if (!tag.PathExists(Np)) tag.Append(new GH_String(T[h]), Np);
                            h ++;
                        }
                    }
                }

                else
                {
                    var c = Dattree.FlattenData();
                    var clen = c.Count - 1;

                    var tagl = T.Count - 1;
                    if (tagl > clen) T.RemoveRange(clen, tagl - clen); var r = tagl - clen;

                    foreach (var item in T)
                    {
                        var Np = new GH_Path(Tagnum[item]);
                        Newtree.Append(c[h], Np);
                        if (!tag.PathExists(Np)) tag.Append(new GH_String(T[h]), Np);
                        h++;
                    }

                }

                da.SetDataTree(0, Newtree);
                da.SetDataTree(1, tag);

            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Couldn't match data with the places because the number of data items and the number of places are different"); ;
            }

        }

    }
}
