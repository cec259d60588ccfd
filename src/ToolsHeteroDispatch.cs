/*
 * Distributes the items of one input list among numbered output lists, sending item i to the
 * output named by pattern[i % pattern length]. Solving adds outputs until there are max(pattern)+1
 * of them. The purge menu removes outputs above that count, and the variable-parameter methods
 * only allow adding or removing at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
 using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Heteroptera.Properties;

namespace Heteroptera
{
	public class ToolsHeteroDispatch : GH_Component, IGH_VariableParameterComponent
	{
		public ToolsHeteroDispatch()
			: base(@"Dispatch / Unweave", "Dispatch", "Dispatch the items in a list into multiple target lists based on a pattern of indexes\nRight click on HeteroDispatch icon and Choose \"Purge Outputs\" option to remove useless Output parameters", Resources.HeteroTitle, Resources.ToolSub) {}
		public override GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }
		protected override Bitmap Icon { get { return Resources.Dispatch; } }
		public override Guid ComponentGuid {get { return new Guid("{eff025df-741d-4c6d-aa47-9e13f8113092}"); }}

		public bool CanInsertParameter(GH_ParameterSide side, int index) {
			if (side != GH_ParameterSide.Output) return false;
			int n_params = Params.Output.Count;
			// New outputs can only be appended, and only while there are at most 25, which gives
			// at most 26 outputs.
			return (index >= n_params) && (n_params <= 25);
		}
		public bool CanRemoveParameter(GH_ParameterSide side, int index) {
			// Only the last output may be removed, and the first three always stay.
			return side == GH_ParameterSide.Output && index > 2 && index == Params.Output.Count - 1;
		}

	    public IGH_Param CreateParameter(GH_ParameterSide side, int index) {
			var param = new Param_GenericObject { NickName = Params.Output.Count.ToString() };
			// A solution is scheduled because the new output has no data until the component runs
			// again.
			OnPingDocument()?.ScheduleSolution(1, d => ExpireSolution(false));
			return param;
		}

		public void VariableParameterMaintenance() {
			for (int i = 0; i < Params.Output.Count; i++) {
				var param = Params.Output[i];
				// Names come out as Out 00, Out 01 and so on, and nicknames as the plain index,
				// matching the pattern values.
				param.Name = i.ToString("Out 00");
				param.NickName = i.ToString();
				param.Access = GH_ParamAccess.list;
				param.MutableNickName = false;
			}
		}

		public bool DestroyParameter(GH_ParameterSide side, int index) { return true; }

		public override void AppendAdditionalMenuItems(ToolStripDropDown menu) {
			Menu_AppendSeparator(menu);
			Menu_AppendItem(menu, "Purge outputs", Menu_SynchOutputClicked)
			.ToolTipText = "Purge needless output parameters";
		}

		private void Menu_SynchOutputClicked(object sender, EventArgs e) {
			RecordUndoEvent("Synch output");
			var indexlist = Params.Input[1].VolatileData.AllData(true).ToList();
			var integerlist = new List<int>();
			foreach (var index in indexlist) {
				int val;
				index.CastTo(out val);
				integerlist.Add(val);
			}
			// Outputs above the highest pattern value are removed from the end; with pattern
			// {0,3}, four outputs remain.
			var max = integerlist.Max() + 1; if (max == Params.Output.Count) return;
			while (Params.Output.Count > max) {
				var param = Params.Output[Params.Output.Count - 1];
				Params.UnregisterOutputParameter(param);
			}
			Params.OnParametersChanged();
			ExpireSolution(true);
		}

		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager) {
			pManager.AddGenericParameter("Data", "D", "Data list", GH_ParamAccess.list);
			pManager.AddIntegerParameter("Pattern", "P", "Dispatching pattern", GH_ParamAccess.list, new[] {0, 1, 2});
			pManager[0].Optional = true;
		}

		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) {
		}

		protected override void SolveInstance(IGH_DataAccess da) {

			// Check of outputs
			var pattern = new List<int>();
			da.GetDataList(1, pattern);
			// One output is needed for each value from 0 to the largest pattern value.
			var length_patt = pattern.Max() + 1;
			if (Params.Output.Count < length_patt) {
				while (Params.Output.Count < length_patt)
					Params.RegisterOutputParam(CreateParameter(GH_ParameterSide.Output, Params.Output.Count));
				Params.OnParametersChanged();
				VariableParameterMaintenance();
			}

			// Input
			var datalist = new List<object>();
			if (!da.GetDataList(0, datalist)) return;
			var count_data = datalist.Count;
			var outputs = new List<List<object>>();
			for (int i = 0; i < length_patt; i++)
				outputs.Add(new List<object>());
			var count_patt = pattern.Count;
			// Pattern {0,1,0} with data a,b,c,d,e sends a, c and d to output 0, and b and e to
			// output 1.
			for (int i = 0; i < count_data; i++)
				outputs[pattern[i % count_patt]].Add(datalist[i]);

			// Output
			length_patt = Math.Min(outputs.Count, Params.Output.Count);
			// Outputs beyond the pattern's range receive no data.
			for (int i = 0; i < length_patt; i++)
				da.SetDataList(i, outputs[i]);
		}
	}
}
