/*
 * Delays a data tree by a number of solutions. Each solve stores the input in a first-in,
 * first-out history and outputs the oldest entry once the history is full. Example with C=3:
 * solves 1 to 3 store d1 to d3 and output nothing; solve 4 outputs d1, stores d4 and drops d1.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;

namespace Heteroptera
{
    public class AnimTimeShifter : GH_Component
    {
        int _capacity;
        readonly List<GH_Structure<IGH_Goo>> _history = new List<GH_Structure<IGH_Goo>>();
        public AnimTimeShifter() : base("TimeShifter", "TimeShift", "shift a list of changing data to n step before in its history", Properties.Resources.HeteroTitle, Properties.Resources.AnimSub)
        { }

        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.sand_clock; } }
        public override Guid ComponentGuid { get { return new Guid("{3ee1c8b9-fb6e-4eb8-b983-c8f61deb7f4a}"); } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Data", "D", "Data for buffering", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("Capacity", "C", "Capacity");
            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Data", "D", "buffered Data", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The output is taken before this solve's input is stored, and it uses the capacity
            // read on the previous solve.
            if (_history.Count == _capacity && _capacity > 0) DA.SetDataTree(0, _history[0]);
            GH_Structure<IGH_Goo> data;
            if (!DA.GetDataTree(0, out data)) return;
            DA.GetData(1, ref _capacity);
            // Each entry is a Duplicate of the input tree. The loop after it drops the oldest
            // entries until at most C remain, which also covers C being lowered.
            _history.Add(data.Duplicate());
            while (_history.Count > _capacity) _history.RemoveAt(0);
        }
    }
}
