/*
 * Acts as a Grasshopper parameter that lets the user pick items from its incoming data tree and
 * passes on only the picked items. When volatile data is collected, it copies the input and
 * flattens every branch into TreeItem entries. It then applies the pending click held in Hot to
 * CheckedBank, rebuilds the output tree from CheckedBank and replaces the parameter's own data
 * with it. CheckedBank is the state kept between solutions and written to the file. The context
 * menu switches pick mode, sorting and empty-branch preservation, and each change expires the
 * solution.
 */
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

		/// <summary>
		/// Holds one entry per branch with its path text and item count. FindTreeItem walks these
		/// counts to turn a flat index into a branch and an item.
		/// </summary>
		public List<BranchInfo> Structure { get; private set; } = new List<BranchInfo>();

		public class BranchInfo
		{
			public BranchInfo(string name, int count) { Name = name; Count = count; }
			public int Count;
			public string Name;
		}

		const string EnsurePathKey = "EnsurePath";
		public GH_Structure<GH_ObjectWrapper> data;
		public int[] ListSizes;
		private readonly List<string> _modeNames = new List<string> {"Check-List", "List-Item", "Tree-Item"};
		/// <summary>
		/// Maps a branch index to the picked item indices within that branch, kept in click order
		/// unless sorting is on. Entries can outlive the input and are trimmed when packing.
		/// </summary>
		private Dictionary<int, List<int>> CheckedBank = new Dictionary<int, List<int>>();
		/// <summary>
		/// Flat index of a clicked item that waits to be applied on the next data collection, or -1
		/// when there is none; it is reset after use.
		/// </summary>
		public int Hot = -1;
		public List<TreeItem> ItemsAddress = new List<TreeItem>();
		public List<TreeItem> Items { get; set;}
		/// <summary>
		/// Flat indices that were selected after the previous solution, used to decide whether a
		/// click turns an item off.
		/// </summary>
		public List<int> Selectednodes = new List<int>();
		public string Title = "";

		public class TreeItem
		{
			public TreeItem(int branch, int item) { Branch = branch; Item = item; }
			public TreeItem(int branch, int item, string name) { Branch = branch; Item = item; Name = name; }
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
			var mode = -1;
			Menu_AppendSeparator(menu);
			Menu_AppendItem(menu, _modeNames[++mode], Menu_ModeClicked, true, GetValue("MODE", 0) == mode).ToolTipText = "Global Select items within branches";
			Menu_AppendItem(menu, _modeNames[++mode], Menu_ModeClicked, true, GetValue("MODE", 0) == mode).ToolTipText = "Enable to pick one item per each branch";
			Menu_AppendItem(menu, _modeNames[++mode], Menu_ModeClicked, true, GetValue("MODE", 0) == mode).ToolTipText = "Utmost item within the data-tree";
			Menu_AppendSeparator(menu);
			// Sorting is only offered in Check-List mode, so the menu item is disabled in the
			// other modes.
			Menu_AppendItem(menu, "Ignore picking order", Menu_IgnoreOrderClicked, GetValue("MODE", 0) == 0, GetValue("order", false)).ToolTipText = "Sorted itemes based on input";
			Menu_AppendSeparator(menu);
			Menu_AppendItem(menu, "Preserve empty-branches", ChangePreserve, true, GetValue(EnsurePathKey, false));
			Menu_AppendSeparator(menu);
			Menu_AppendItem(menu, "Clear !", ClearHandler, true, false).ToolTipText = "Clear all selected items";
		}

		private void ChangePreserve(object sender, EventArgs e) {
			RecordUndoEvent("Mode");
			SetValue(EnsurePathKey, !GetValue(EnsurePathKey, false));
			ExpireSolution(true);
		}

		private void ClearHandler(object sender, EventArgs e) {
			CheckedBank.Clear(); ExpireSolution(true);
		}

		private void Menu_IgnoreOrderClicked(object sender, EventArgs e) {
			RecordUndoEvent("Mode");
			SetValue("order", !GetValue("order", false));
			ExpireSolution(true);
		}

		private void Menu_ModeClicked(object sender, EventArgs e) {
			RecordUndoEvent("Mode");
			// The mode number is the clicked entry's position in _modeNames, found from its menu
			// text. List-Item trims each branch to its first pick. Tree-Item keeps only the first
			// pick of the first non-empty entry, so {2:[5,1], 4:[0]} becomes {2:[5], 4:[]}.
			var i = _modeNames.IndexOf(sender.ToString());
			SetValue("MODE", i);
			switch (i) {
				case 1:
					foreach (var list in CheckedBank.Values.Where(items => items.Count > 1)) list.RemoveRange(1, list.Count - 1);
					break;
				case 2:
					var first = CheckedBank.FirstOrDefault(entry => entry.Value.Count > 0);
					if (first.Value == null) break;
					var pack = new KeyedItem<int, int>(first.Key, first.Value.First());
					foreach (var list in CheckedBank.Values) list.Clear();
					CheckedBank[pack.Key].Add(pack.Item);
					break;
			}
			ExpireSolution(true);
		}

		/// <summary>
		/// Runtime messages are dropped, so none appear on this parameter.
		/// </summary>
		public override void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text) { return; }

		protected override void OnVolatileDataCollected() {

			// -~-~-~- Fetch Data -~-~-~-
			data = m_data.ShallowDuplicate();
			ListSizes = data.Branches.Select(i => i.Count).ToArray();
			Items = new List<TreeItem>();
			Structure = data.Paths.Zip(data.StructureProxy.Select(i => i.Count),(p, n) => new BranchInfo(p.ToString(), n)).ToList();
			for (int i = 0; i < data.Branches.Count; i++) {
				for (int j = 0; j < data.Branches[i].Count; j++)
					Items.Add(new TreeItem(i, j, data.Branches[i][j].ToString()));
			}
			if (data.IsEmpty) return;

			// -~-~-~- Checkbank Update -~-~-~-
			if (Hot >= 0) {
				RecordUndoEvent("Selective");
				var clicked = Items[Hot];
				switch (GetValue("MODE", 0)) {
					case 2: foreach (var list in CheckedBank.Values) list.Clear();
						break;
					case 1: if (CheckedBank.ContainsKey(clicked.Branch)) CheckedBank[clicked.Branch].Clear();
						break;
				}
				if (!CheckedBank.ContainsKey(clicked.Branch)) CheckedBank.Add(clicked.Branch, new List<int>()); // ensure it's there
				// In List-Item and Tree-Item modes the lists were just cleared, so Contains fails.
				// The Selectednodes check then stops a click on an already selected item from
				// re-adding it, which turns that click into a deselect. For example, branch 0
				// holds [2]; clicking flat index 2 clears the list and leaves it empty.
				if (CheckedBank[clicked.Branch].Contains(clicked.Item)) CheckedBank[clicked.Branch].Remove(clicked.Item);
				else if (!Selectednodes.Contains(Hot)) CheckedBank[clicked.Branch].Add(clicked.Item);
				Hot = -1;
			}

			// -~-~-~- Pack -~-~-~-
			var picked = new GH_Structure<GH_ObjectWrapper>();
			if (GetValue(EnsurePathKey, false)) foreach (var path in data.Paths) picked.EnsurePath(path);
			var order = GetValue("order", false);
			foreach (var key in CheckedBank.Keys) {
				var list = CheckedBank[key];
				// Picks that point past the current input's branches or items are removed, so a
				// shrinking input also shrinks the stored selection.
				if (key >= data.PathCount) { list.Clear(); continue; }
				var count = data.Branches[key].Count;
				list.RemoveAll(i => i >= count);
				var path = data.Paths[key];
				var branch = data.Branches[key];
				// Without sorting, items come out in the order they were clicked.
				if (list.Count > 0 && order) list.Sort();
				if (list.Count > 0) picked.AppendRange(list.Select(i => branch[i]), path);
			}

			// -~-~-~- Final -~-~-~-
			Selectednodes = SelectedIndices();
			foreach (var index in Selectednodes) Items[index].Selected = true;
			Title = _modeNames[GetValue("MODE", 0)];
			// The picked tree replaces the collected data, so downstream objects see only the
			// picked items.
			m_data = picked; //collect & deploy to volatile data
		}

		public override void CreateAttributes() { m_attributes = new AttParamSelect(this); }

		/// <summary>
		/// Turns CheckedBank into flat indices by adding each branch's item offset. With ListSizes
		/// [3,2] and {1:[0]}, the result is [3].
		/// </summary>
		private List<int> SelectedIndices() {
			int offset = 0; var selected = new List<int>();
			for (int i = 0; i < ListSizes.Length; i++) {
				if (CheckedBank.ContainsKey(i)) selected.AddRange(CheckedBank[i].Select(p => offset + p));
				offset += ListSizes[i];
			}
			return selected;
		}

		public override bool Read(GH_IReader reader) {
			// treeindices
			var wide = reader.ItemExists("nodes32");
			var bytes = reader.GetByteArray(wide ? "nodes32" : "nodes");
			var position = 0;
			// Each value is a 4-byte integer under nodes32, or a single byte under the nodes key.
			// The stream repeats branch, count, then that many item indices.
			Func<int> next = () => wide ? BitConverter.ToInt32(bytes, (position += 4) - 4) : bytes[position++];
			CheckedBank = new Dictionary<int, List<int>>();
			while (position < bytes.Length) {
				var branch = next();
				var items = new List<int>();
				var count = next();
				for (var i = 0; i < count; i++) items.Add(next());
				CheckedBank.Add(branch, items);
			}
			return base.Read(reader);
		}

		public override bool Write(GH_IWriter writer) {
			var list = new List<int>();
			foreach (var kvp in CheckedBank.Where(k => k.Value.Count > 0)) {
				list.Add(kvp.Key);
				list.Add(kvp.Value.Count);
				list.AddRange(kvp.Value);
			}
			// Values are always written in the 4-byte form, and empty lists are skipped. {1:[0,4]}
			// becomes the ints 1, 2, 0, 4, which is 16 bytes.
			writer.SetByteArray("nodes32", list.SelectMany(BitConverter.GetBytes).ToArray());
			return base.Write(writer);
		}

		/// <summary>
		/// Subtracts branch counts until the index goes negative, then adds the last count back.
		/// With counts [3,2] and i = 4: 4-3=1, then 1-2=-1, giving branch 1, item 1.
		/// </summary>
		public TreeItem FindTreeItem(int i, List<BranchInfo> bank, List<string> Names) {
			int branch = -1;
			while (i >= 0) i -= bank[++branch].Count;
			return new TreeItem(branch, i + bank[branch].Count);
		}
	}
}
