using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;
using Heteroptera;
 using Heteroptera.Properties;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Grasshopper.Kernel.Parameters;

namespace Heteroptera
{
	public class SelectionKmp : GH_Param<GH_ObjectWrapper>
	{

		public List<BRnch> Structure { get; private set; } = new List<BRnch>();

		public class BRnch
		{
			public BRnch(string name, int count) { Name = name; Count = count; }
			public int Count;
			public string Name;
		}

		const string Ensurepath_s = "EnsurePath";
		public GH_Structure<GH_ObjectWrapper> data;
		public int[] ListSizes;
		private readonly List<string> _items = new List<string> {"Check-List", "List-Item", "Tree-Item"};
		private Dictionary<int, List<int>> CheckedBank = new Dictionary<int, List<int>>();
		public int Hot = -1;
		public List<ITem> ItemsAddress = new List<ITem>();
		public List<ITem> Items { get; set;}
		public List<int> Selectednodes = new List<int>();
		public string Title = "";

		public class ITem
		{
			public ITem(int branch, int item) { Branch = branch; Item = item; }
			public ITem(int branch, int item, string name) { Branch = branch; Item = item; Name = name; }
			public int Branch { get; }
			public int Item { get; }
			public bool Selected { get; set; }
			public string Name { get; set; }
		}

		public SelectionKmp()
			: base(new GH_InstanceDescription("Item Picker", "PickItem", "Select Items in Data-Tree a checklist by a checklist form", "Heteroptera", "Utilities")) { }

		public override Guid ComponentGuid => new Guid("{60A0769D-5B5F-469E-8367-B58CD123455B}");

		protected override Bitmap Icon => Resources._17;

		public override GH_Exposure Exposure { get { return GH_Exposure.quarternary; } }

		public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
		{
			var ii = -1;
			Menu_AppendSeparator(menu);
			Menu_AppendItem(menu, _items[++ii], Mod, true, GetValue("MODE", 0) == ii).ToolTipText = "Global Select items within branches";
			Menu_AppendItem(menu, _items[++ii], Mod, true, GetValue("MODE", 0) == ii).ToolTipText = "Enable to pick one item per each branch";
			Menu_AppendItem(menu, _items[++ii], Mod, true, GetValue("MODE", 0) == ii).ToolTipText = "Utmost item within the data-tree";
			Menu_AppendSeparator(menu);
			Menu_AppendItem(menu, "Ignore picking order", ordercheckHandler, GetValue("MODE", 0) == 0, GetValue("order", false)).ToolTipText = "Sorted itemes based on input";
			Menu_AppendSeparator(menu);
			Menu_AppendItem(menu, "Preserve empty-branches", ChangePreserve, true, GetValue(Ensurepath_s, false));
			Menu_AppendSeparator(menu);
			Menu_AppendItem(menu, "Clear !", ClearHandler, true, false).ToolTipText = "Clear all selected items";
		}

		private void ChangePreserve(object sender, EventArgs e) {
			RecordUndoEvent("Mode");
			SetValue(Ensurepath_s, !GetValue(Ensurepath_s, false));
			ExpireSolution(true);
		}

		private void ClearHandler(object sender, EventArgs e) {
			CheckedBank.Clear(); ExpireSolution(true);
		}

		private void ordercheckHandler(object sender, EventArgs e) {
			RecordUndoEvent("Mode");
			SetValue("order", !GetValue("order", false));
			ExpireSolution(true);
		}

		private void Mod(object sender, EventArgs e) {
			RecordUndoEvent("Mode");
			var i = _items.IndexOf(sender.ToString());
			SetValue("MODE", i);
			switch (i) {
				case 1:
					foreach (var list in CheckedBank.Values.Where(i1 => i1.Count > 1)) list.RemoveRange(1, list.Count - 1);
					break;
				case 2:
					var keypair = CheckedBank.FirstOrDefault(i1 => i1.Value.Count > 0);
					if (keypair.Value == null) break;
					var pack = new KeyedItem<int, int>(keypair.Key, keypair.Value.First());
					foreach (var list in CheckedBank.Values) list.Clear();
					CheckedBank[pack.Key].Add(pack.Item);
					break;
			}
			ExpireSolution(true);
		}

		public override void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text) { return; }

		protected override void OnVolatileDataCollected() {

			// -~-~-~- Fetch Data -~-~-~-
			data = m_data.ShallowDuplicate();
			ListSizes = data.Branches.Select(i => i.Count).ToArray();
			Items = new List<ITem>();
			Structure = data.Paths.Zip(data.StructureProxy.Select(i => i.Count),(p, n) => new BRnch(p.ToString(), n)).ToList();
			for (int i = 0; i < data.Branches.Count; i++) {
				for (int ii = 0; ii < data.Branches[i].Count; ii++)
					Items.Add(new ITem(i, ii, data.Branches[i][ii].ToString()));
			}
			if (data.IsEmpty) return;

			// -~-~-~- Checkbank Update -~-~-~-
			if (Hot >= 0) {
				RecordUndoEvent("Selective");
				var kit = Items[Hot];
				switch (GetValue("MODE", 0)) {
					case 2: foreach (var list in CheckedBank.Values) list.Clear();
						break;
					case 1: if (CheckedBank.ContainsKey(kit.Branch)) CheckedBank[kit.Branch].Clear();
						break;
				}
				if (!CheckedBank.ContainsKey(kit.Branch)) CheckedBank.Add(kit.Branch, new List<int>()); // ensure it's there
				if (CheckedBank[kit.Branch].Contains(kit.Item)) CheckedBank[kit.Branch].Remove(kit.Item);
				else if (!Selectednodes.Contains(Hot)) CheckedBank[kit.Branch].Add(kit.Item);
				Hot = -1;
			}

			// -~-~-~- Pack -~-~-~-
			var datapack = new GH_Structure<GH_ObjectWrapper>();
			if (GetValue(Ensurepath_s, false)) foreach (var path in data.Paths) datapack.EnsurePath(path);
			var order = GetValue("order", false);
			foreach (var key in CheckedBank.Keys) {
				var list = CheckedBank[key];
				if (key >= data.PathCount) { list.Clear(); continue; }
				var ee = data.Branches[key].Count;
				list.RemoveAll(i => i >= ee);
				var path = data.Paths[key];
				var data_r = data.Branches[key];
				if (list.Count > 0 && order) list.Sort();
				if (list.Count > 0) datapack.AppendRange(list.Select(i => data_r[i]), path);
			}

			// -~-~-~- Final -~-~-~-
			Selectednodes = Slecupdate();
			foreach (var tem in Selectednodes) Items[tem].Selected = true;
			Title = _items[GetValue("MODE", 0)];
			m_data = datapack; //collect & deploy to volatile data
		}

		public override void CreateAttributes() { m_attributes = new AttParamSelect(this); }

		private List<int> Slecupdate() {
			int port = 0; var csln = new List<int>();
			for (int i = 0; i < ListSizes.Length; i++) {
				if (CheckedBank.ContainsKey(i)) csln.AddRange(CheckedBank[i].Select(p => port + p));
				port += ListSizes[i];
			}
			return csln;
		}

		public override bool Read(GH_IReader reader) {
			// treeindices
			var wide = reader.ItemExists("nodes32");
			var data = reader.GetByteArray(wide ? "nodes32" : "nodes");
			var p = 0;
			Func<int> next = () => wide ? BitConverter.ToInt32(data, (p += 4) - 4) : data[p++];
			CheckedBank = new Dictionary<int, List<int>>();
			while (p < data.Length) {
				var g = next();
				var nl = new List<int>();
				var len = next();
				for (var i = 0; i < len; i++) nl.Add(next());
				CheckedBank.Add(g, nl);
			}
			var flag = base.Read(reader);
			return flag;
		}

		public override bool Write(GH_IWriter writer) {
			var list = new List<int>();
			foreach (var kvp in CheckedBank.Where(k => k.Value.Count > 0)) {
				list.Add(kvp.Key);
				list.Add(kvp.Value.Count);
				list.AddRange(kvp.Value);
			}
			writer.SetByteArray("nodes32", list.SelectMany(BitConverter.GetBytes).ToArray());
			var flag = base.Write(writer);
			return flag;
		}

		public ITem FindITem(int i, List<BRnch> bank, List<string> Names) {
			int pp = -1;
			while (i >= 0) i -= bank[++pp].Count;
			return new ITem(pp, i + bank[pp].Count);
		}
	}
}
