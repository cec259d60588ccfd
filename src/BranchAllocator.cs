/*
 * Sends every item of one or more data trees to a branch chosen by a matching integer from the
 * Index tree. Input 0 is Index, and each added data input gets an output at the same position, so
 * data input i+1 is solved into output i. The stored "addbranch" flag picks the mode. When it is
 * on, each item keeps its branch path and the index is appended to it. When it is off, items are
 * flattened and regrouped under single-element index paths.
 */
using System;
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
    public class BranchAllocator : GH_Component, IGH_VariableParameterComponent
    {
        public BranchAllocator() : base("Index Allocator", "i-Allocator"," Allocate each item to specific index of branches\nRight click on branch allocator icon and choose \"Preserve Structure\" if you want to maintain data's structure and just add Sub Branches to the main Branches", Properties.Resources.HeteroTitle, Properties.Resources.ToolSub){}

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary; }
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
            get { return new Guid("{6E93C41D-C3FD-405F-B072-3F0B3134321F}"); }
        }
        /// <summary>
        /// Inputs can only be appended at the end, and only while there are fewer than 13, so the
        /// component takes Index plus at most twelve data inputs.
        /// </summary>
        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            if (side != GH_ParameterSide.Input) return false;
            var inputCount = Params.Input.Count;
            return index == inputCount && inputCount<13;
        }
        
        /// <summary>
        /// Only the last input can go and never index 1, so one data input always remains;
        /// DestroyParameter drops the last output to keep the pairing.
        /// </summary>
        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            return side == GH_ParameterSide.Input && index > 1 && index == Params.Input.Count - 1;
        }
        
        /// <summary>
        /// Registers a separate but identically built output at the same index, then schedules a
        /// re-solve 1 ms later so the new output gets filled.
        /// </summary>
        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
           var par = DataParameter(index);
           Params.RegisterOutputParam(DataParameter(index), index);
           OnPingDocument()?.ScheduleSolution(1, d => ExpireSolution(false));
           return par;
        } 
        
        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            Params.UnregisterOutputParameter(Params.Output[Params.Output.Count - 1]);
            return true;
        }
         
        public void VariableParameterMaintenance() { }

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            GH_DocumentObject.Menu_AppendSeparator(menu);
            GH_DocumentObject.Menu_AppendItem(menu, "Preserve Structure", Menu_PreserveStructureClicked, true, GetValue("addbranch", false)).ToolTipText= "Add sub branches to current branches, if not Data will be restructured";
        }
        public void Menu_PreserveStructureClicked(object sender, EventArgs e)
        {
            RecordUndoEvent("Enabled Changed");
            SetValue("addbranch", !GetValue("addbranch", false));
            ExpireSolution(true);
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Index", "Bi", "The list of indexes as branch per each item", GH_ParamAccess.tree);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            var dataCount = Params.Input.Count - 1;

            var indexTree = new GH_Structure<GH_Integer>();
            da.GetDataTree(0, out indexTree);
            var addBr = GetValue("addbranch", false);
            
            var data= new GH_Structure<IGH_Goo>[dataCount];
            for (int i =0;i<dataCount;i++)
                da.GetDataTree(i + 1, out data[i]);
            

            // Index values are read depth-first into one flat list whatever their tree shape;
            // entry k pairs with the k-th item of the flattened data.
            var index = indexTree.FlattenData().Select(i => i.Value ).ToList();
            if (addBr) 
                Message = "SubBranching";
            else 
                Message = "ReStructuring";

            bool match = false;
            try
            {
                // Distinct().Single() throws when the data inputs carry different item counts;
                // otherwise their shared count is compared with the Index count.
                match = data.Select(i => i.DataCount).Distinct().Single() == indexTree.DataCount;
            }
            catch (Exception)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Use the same number of data !!");
                return;
            }

            if (match == false)
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Couldn't match data with the places because the number of data items and the number of places are different");
            
            for (int i = 0; i < dataCount; i++)
            {
                var newTree = new GH_Structure<IGH_Goo>();
                // next restarts at zero for each data input, so every input walks the same index
                // sequence.
                int next = 0;
                if (addBr)
                    for (int j = 0; j < data[i].Branches.Count; j++)
                    {
                        var branch = data[i].Branches[j];
                        foreach (var item in branch)
                        {
                            // Example: an item in branch {1;0} with index 4 lands in {1;0;4}.
                            var path = data[i].get_Path(j).AppendElement(index[next]);

                            newTree.Append(item, path);
                            next += 1;
                        }
                    }
                else
                {
                    var items = data[i].FlattenData();
                    var lastItem = items.Count - 1;
                    // With more indices than items the surplus is cut so items[next++] stays in
                    // range; the shortened list is kept for later data inputs.
                    var lastIndex = index.Count - 1;
                    if (lastIndex > lastItem)
                        index.RemoveRange(lastItem + 1, lastIndex - lastItem);
                    // Example: indices 2,0,2 with items a,b,c give {2}: a,c and {0}: b.
                    foreach (var j in index)
                        newTree.Append(items[next++], new GH_Path(j));
                }
                da.SetDataTree(i, newTree);
            }
        }
        protected override void BeforeSolveInstance()
        {
            // A fresh component has only the Index input, so one data input and its output are
            // added before the first solve.
            if (Params.Input.Count == 1)
            {
                Params.RegisterInputParam(CreateParameter(GH_ParameterSide.Input, Params.Input.Count));
                Params.OnParametersChanged();
                VariableParameterMaintenance();
            }
            base.BeforeSolveInstance();
        }
        /// <summary>
        /// The nickname is D followed by index-1, so the input at position 1 is D0; it is fixed and
        /// takes whole trees.
        /// </summary>
        public static Param_GenericObject DataParameter(int index)
        {
            var par = new Param_GenericObject();
            par.Name = "Data";
            par.NickName = "D" + (index-1).ToString("0");
            par.Access = GH_ParamAccess.tree;
            par.MutableNickName = false;
            return par;
        }
    }
}
