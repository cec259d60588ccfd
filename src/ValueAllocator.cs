/*
 * Splits the range of the Value numbers into N equal intervals and sends each item of one or more
 * data trees to the branch of the interval its matching value falls in. Outputs 0 and 1 carry the
 * intervals and the per-value interval indices. Each data input's result goes to the output at its
 * own position. With "addbranch" off, all values share one subdivision and items are regrouped
 * under single-element index paths. With it on, the index is appended to each item's branch path,
 * and "bybranch" chooses between one subdivision of all values and one per value branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Grasshopper.Kernel.Parameters;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Base;
using Rhino.Geometry;

namespace Heteroptera
{
    public class ValueAllocator : GH_Component, IGH_VariableParameterComponent
    {
        public ValueAllocator() : base("Domain Allocator", "Domain-Allocator"," Allocate each item to specific branches by the position of its value within the range\nRight click on branch allocator icon and choose \"Preserve Structure\" if you want to maintain data's structure and just add Sub Branches to the main Branches", Properties.Resources.HeteroTitle, Properties.Resources.ToolSub){}
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary; }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.val_Alocator;
            }
        }
        public override Guid ComponentGuid
        {
            get {return new Guid("{5E07694F-8501-4EE5-B942-F57C6AC44CF4}"); }
        }
        /// <summary>
        /// Only appending is allowed, up to 13 inputs: N, V and at most eleven data inputs.
        /// </summary>
        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            if (side != GH_ParameterSide.Input) return false;
            var inputCount = Params.Input.Count;
            return index == inputCount && inputCount<13;
        }
        
        /// <summary>
        /// Even the only data input may be removed; BeforeSolveInstance then adds one back because
        /// fewer than three outputs remain.
        /// </summary>
        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            return side == GH_ParameterSide.Input && index > 1 && index == Params.Input.Count - 1;
        }
        
        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
           // Shifting the index by one names the input at position 2 D0; the output registered at
           // the same index receives its result.
           var par = BranchAllocator.DataParameter(index - 1);
           Params.RegisterOutputParam(BranchAllocator.DataParameter(index - 1), index);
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
            GH_DocumentObject.Menu_AppendItem(menu, "Preserve Structure", Menu_Clicked, true, GetValue("addbranch", false)).ToolTipText = "Add sub branches to current branches, if not Data will be restructured";
            // Branch Evaluation is enabled only while Preserve Structure is on, and its flag
            // defaults to true.
            GH_DocumentObject.Menu_AppendItem(menu, "Branch Evaluation", Menu_Clicked, GetValue("addbranch", false), GetValue("bybranch", true)).ToolTipText = "Values will be subdivided within their own branches separately";
        }
        void Menu_Clicked(object sender, EventArgs e)
        {
            RecordUndoEvent("Enabled Changed");
            // The clicked item is told apart by its text, so each flag is bound to its menu item's
            // label.
            if(sender.ToString()=="Preserve Structure")
                SetValue("addbranch", !GetValue("addbranch", false));
            else
                SetValue("bybranch", !GetValue("bybranch", true));
            ExpireSolution(true);
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Number", "N", "The number of branches, data must be allocated to", GH_ParamAccess.item, 4);
            pManager.AddNumberParameter("Value", "V", "The values, data must be allocated based on", GH_ParamAccess.tree);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.Register_IntervalParam("Intervals", "I", "Divided intervals", GH_ParamAccess.list);
            pManager.Register_IntegerParam("Index Tree", "i", "The allocating index structure of data", GH_ParamAccess.list);
        }
        /// <summary>
        /// Holds the last computed subdivision; SolveInstance overwrites it per branch when
        /// evaluating separately.
        /// </summary>
        List<Interval> doms;
        /// <summary>
        /// Example: n=4, a=0, b=10 gives step 2.5 and [0,2.5], [2.5,5], [5,7.5], [7.5,10]; the last
        /// end is set to b so rounding cannot leave the maximum outside. n must be at least 1, and
        /// a equal to b collapses every interval to [a,a].
        /// </summary>
        static List<Interval> Subdiv(int n, double a, double b)
        {
            var factor = (b - a) / n;
            var intervals = new Interval[n];
            for (var i = 0; i < n; i++)
            {
                var start = factor * i+a;
                intervals[i] = new Interval(start, start + factor);
            }
            intervals[n - 1].T1 = b;
            return intervals.ToList();
        }
        /// <summary>
        /// FindIndex returns the first interval containing the value, so a value shared by two
        /// intervals gets the lower index; -1 means none contains it.
        /// </summary>
        static int DomFind(List<Interval> doms, double value)
        {
            return doms.FindIndex(i => i.IncludesParameter(value));
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var dataCount = Params.Input.Count-2;
            var data= new GH_Structure<IGH_Goo>[dataCount];
            var indexTree = new DataTree<int>();
            GH_Structure<GH_Number>values;
            da.GetDataTree(1, out values);
            int n = 4;
            da.GetData(0,ref n);
            var addBr = GetValue("addbranch", false);
            var evalBr = GetValue("bybranch", true);
            
            if (addBr)Message = "SubBranching\n" + (evalBr?"Separately":"Overall");
            else Message = "ReStructuring";

            for (int i =0;i<dataCount;i++)
                da.GetDataTree(i+2, out data[i]);

            bool match = false;
            try
            {
                // Distinct().Single() throws when data inputs differ in item count; that count
                // must also equal the number of values, or solving stops.
                match = data.Select(i => i.DataCount).Distinct().Single() == values.DataCount;
            }
            catch (Exception)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Use the same number of data !!");
                return;
            }
            if (match == false)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Couldn't match data with the places because the number of data items and the number of places are different");
                return;
            }

            var vals = values.FlattenData().Select(u => u.Value).ToList();
            // The global subdivision and indices are computed first; restructuring uses them
            // directly, and preserve mode keeps them unless each branch is evaluated on its own.
            doms=Subdiv(n,vals.Min(),vals.Max());
            
            var indices= vals.Select(i => DomFind(doms, i)).ToArray();
            
            var intervalTree = new DataTree<Interval>();
            if(addBr)
                for(int i=0;i<values.Branches.Count;i++)
                {
                    GH_Path current = values.Paths[i];
                    // Without bybranch, doms stays global, so the same intervals repeat for every
                    // path while the indices follow this branch's values.
                    vals = values.Branches[i].Select(u => u.Value).ToList();
                    if(evalBr)
                    {
                        doms = Subdiv(n,vals.Min(),vals.Max());
                        indices = vals.Select(v => DomFind(doms, v)).ToArray();
                    }
                    
                    intervalTree.AddRange(doms,current);
                    indexTree.AddRange(vals.Select(v => DomFind(doms, v)), current);
                }
            else
            {
                intervalTree.AddRange(doms);
                indexTree.AddRange(indices);
            }

            for (int i = 0; i < dataCount; i++)
            {
                var newTree = new GH_Structure<IGH_Goo>();
                int offset = 0;
                if (addBr)
                    for (int j = 0; j < values.Branches.Count; j++)
                    {
                        // Data branches are read by the value tree's branch position, so data
                        // trees need the value tree's branch layout.
                        var branch = data[i].Branches[j];
                        if (evalBr)
                        {
                            // Separate evaluation takes this branch's indices and restarts offset;
                            // otherwise offset runs on through the global indices across branches.
                            indices = indexTree.Branches[j].ToArray();
                            offset = 0;
                        }
                        var path = data[i].get_Path(j);
                        for (var k = 0; k < branch.Count; k++)
                            newTree.Append(branch[k], path.AppendElement(indices[offset + k]));
                        offset += branch.Count;
                    }
                else
                {
                    var items = data[i].FlattenData();
                    // Item j of the flattened data goes to path {indices[j]}, so items with equal
                    // indices share a branch in input order.
                    for (int j = 0; j < indices.Length; j++)
                        newTree.Append(items[j], new GH_Path(indices[j]));
                }
                da.SetDataTree(i + 2, newTree);
            }
            da.SetDataTree(1, indexTree);
            da.SetDataTree(0, intervalTree);
        }
        protected override void BeforeSolveInstance()
        {
            // Until a data output exists beside Intervals and Index Tree, one data input and its
            // output are added before solving.
            if (Params.Output.Count < 3)
            {
                Params.RegisterInputParam(CreateParameter(GH_ParameterSide.Input, Params.Input.Count));
                Params.OnParametersChanged();
                VariableParameterMaintenance();
            }
            base.BeforeSolveInstance();
        }
    }
}
