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
        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            if (side != GH_ParameterSide.Input) return false;
            var count = Params.Input.Count ;
            return index == count && !(count > 12);
        }
        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            return side == GH_ParameterSide.Input && index > 1 && index == Params.Input.Count -1;
        }
        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            var Input = BranchAllocator.Neopar(index);
            Params.RegisterOutputParam(BranchAllocator.Neopar(index), index);
            OnPingDocument()?.ScheduleSolution(1, d => ExpireSolution(false));
            return Input;
        }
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
            pManager.AddTextParameter("Key Tag", "K", "Set of keys too allocate data to branches by that", GH_ParamAccess.tree);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.Register_StringParam("Branch Name", "S", "Branch Tag ", GH_ParamAccess.tree);

        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            var pcount = Params.Input.Count - 1;
            var Dattree = new GH_Structure<IGH_Goo>[pcount];
            for (var i = 0; i < pcount; i++) da.GetDataTree(i + 1, out Dattree[i]);
            var tag = new GH_Structure<GH_String>();
            var Tagtree = new GH_Structure<GH_String>();
            da.GetDataTree(0, out Tagtree);
            var addbranch = GetValue("addbranch", false);


            List<string> T = new List<string>();
            Tagtree.FlattenData().ForEach(s => T.Add(s.Value));

            Message = addbranch ? "SubBranching" : "ReStructuring";

            for (var i = 0; i < pcount; i++) da.GetDataTree(i + 1, out Dattree[i]);

            var same = false;
            try { same = Dattree.Select(i => i.DataCount).Distinct().Single() == Tagtree.DataCount; }
            catch (Exception) { AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Use the same number of data !!"); return; }

            if (same)
            {
                var dic = new Dictionary<string, int>();
                var Tagnames = T.Distinct().ToList();
                Tagnames.Sort();
                foreach (var Name in Tagnames) dic.Add(Name, dic.Count);

                for (var pi = 0; pi < pcount; pi++)
                {
                    var Newtree = new GH_Structure<IGH_Goo>();
                    var h = 0;
                    if (addbranch)
                    {
                        for (var i = 0; i < Dattree[pi].Branches.Count; i++)
                        {
                            var br = Dattree[pi].Branches[i];
                            var p = Dattree[pi].Paths[i];
                            var c = br.Count - 1;
                            foreach (var item in br)
                            {
                                var e = new int[] { dic[T[h]] };
                                var ind = p.Indices.Concat(e).ToArray();
                                var Np = new GH_Path(ind);

                                Newtree.Append(item, Np);
                                if (!tag.PathExists(Np)) tag.Append(new GH_String(T[h]), Np);
                                h++;
                            }
                        }
                    }

                    else
                    {
                        var c = Dattree[pi].FlattenData();
                        var clen = c.Count - 1;

                        var tagl = T.Count - 1;
                        if (tagl > clen) T.RemoveRange(clen, tagl - clen); var r = tagl - clen;

                        foreach (var Np in T.Select(ts => new GH_Path(dic[ts])))
                        {
                            Newtree.Append(c[h], Np);
                            if (!tag.PathExists(Np)) tag.Append(new GH_String(T[h]), Np);
                            h++;
                        }

                    }
                    da.SetDataTree(pi + 1, Newtree);
                }
                da.SetDataTree(0, tag);
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Couldn't match data with the places because the number of data items and the number of places are different"); ;
            }

        }

        protected override void BeforeSolveInstance()
        {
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
