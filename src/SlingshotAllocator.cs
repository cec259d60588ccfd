/*
 * Deals a list of items into N branches at random, in one of three modes chosen from the context
 * menu and stored as the integer value referenceAll. Mode 0 picks each item's branch
 * independently. Mode 1 shuffles the items and deals them round-robin, so branch sizes differ by
 * at most one. Mode 2 does the same after trimming the shuffled list to a multiple of N, so every
 * branch is equal. Without a Seed input the generator carries over between solves and results
 * vary; with one it is recreated and the result repeats.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Heteroptera
{
	
	public class SlingshotAllocator : GH_Component
	{
		/// <summary>
		/// Kept between solves; replaced only when a seed is supplied.
		/// </summary>
		private Random _rnd = new Random();
		
		public SlingshotAllocator():base("Slingshot Allocator","Slingshot", "Allocate each item of one list to random branches, it can make it by three different algorithm for distribution items. The number of branches is determined by N.\n" +
		                                                                   " -Arbitrary Distribution: with different branch size.\n" +
		                                                                   " -Homogeneous Distribution: with same branch size as far as possible.\n" +
		                                                                   " -Equal Distribution: with the exact same branch size, it culls overload items randomly.",
		                                 Heteroptera.Properties.Resources.HeteroTitle,
		                                 Heteroptera.Properties.Resources.RandomSub)
		{}

		public override GH_Exposure Exposure { get { return GH_Exposure.tertiary;}}

		protected override Bitmap Icon => Heteroptera.Properties.Resources.SlingShot;

		public override Guid ComponentGuid =>new Guid("{3febb59d-224c-4f37-b753-b236e9ab3214}");

	    protected override void RegisterInputParams(GH_InputParamManager pManager){
			pManager.AddGenericParameter("Data", "D", "Data items to get distributed", GH_ParamAccess.list);
			pManager.AddIntegerParameter("Number", "N", "The number of branches", GH_ParamAccess.item,5);        
            pManager.AddIntegerParameter("Seed", "S", "Optional seed number", GH_ParamAccess.item);
            pManager [2].Optional = true;
        }

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
		{
			base.AppendAdditionalMenuItems(menu);
			Menu_AppendSeparator(menu);
			// Each item shows as checked when the stored mode equals its number; the default mode
			// is 1.
			Menu_AppendItem(menu, "Arbitrary Distribution", Menu_Clicked, true, GetValue("referenceAll",1) == 0);
			Menu_AppendItem(menu, "Homogeneous Distribution", Menu_Clicked, true, GetValue("referenceAll",1) == 1);
			Menu_AppendItem(menu, "Equal Distribution", Menu_Clicked, true, GetValue("referenceAll",1) == 2);
		}

		private	void Menu_Clicked(object sender, EventArgs e) 
		{
			// Any text not matched by a case below leaves the mode at 1.
			var mode =1;
			switch ( sender.ToString()) {
				case "Arbitrary Distribution": mode = 0;break ;
				case "Homogenous Distribution":break;
				case "Equal Distribution": mode = 2;break;
			}
			RecordUndoEvent("reference mode");
			SetValue("referenceAll",mode);
			ExpireSolution(true);
		}
		
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_GenericParam("Data Tree", "D", "The tree of data", GH_ParamAccess.tree);
		}

		protected override void  SolveInstance (IGH_DataAccess da)
		{
			var outgoing = new GH_Structure<IGH_Goo>();
			var incoming = new List<IGH_Goo>();
        	var n = 0;
        	
			
            da.GetDataList(0, incoming);
            da.GetData(1, ref n);
            var seed = 0;
            var hasSeed = da.GetData(2, ref seed);
            if (hasSeed)  _rnd = new System.Random(seed) ;

            GH_Path path;
            var mode = GetValue("referenceAll",1);
            string[] modeNames = new string[]{"Arbitrary","Homogeneous","Equal Size"};
            // The mode value indexes this array directly, so it is expected to be 0, 1 or 2.
            Message = modeNames[GetValue("referenceAll",1)];

            if (mode == 0 )	{
	            foreach (var data in  incoming ) 	{
		            // Flooring a draw in [0, 1) times n gives a branch in 0..n-1. Example: n 5 and
		            // a draw of 0.73 give branch 3.
		            var branch = Math.Floor(_rnd.NextDouble() * n);
		            path = new GH_Path((int)branch);
		            outgoing.EnsurePath(path);
		            outgoing.Append(data, path);
	            }
            }else{
            // Ordering by a random key shuffles the items, so the dealing below and any trimming
            // are random.
            var shuffled = new List<IGH_Goo>(incoming.OrderBy(s=>_rnd.Next()));
		            // Integer division: 17 items with n 5 give branchSize 3, so mode 2 keeps 15
		            // shuffled items and drops 2 at random.
		            var branchSize = incoming.Count/n;
		            if (mode > 1 ) shuffled = shuffled.GetRange(0,branchSize*n);
		            var branch =0;
			            foreach (var data in shuffled ) 	{
				            path = new GH_Path(branch);
				            outgoing.EnsurePath(path);
				            outgoing.Append(data, path);
				            // Round-robin dealing: in mode 1, 17 items over 5 branches put 4 items
				            // in branches 0 and 1 and 3 in the rest.
				            branch = ( branch +1)%n;
			            }
		            }
			da.SetDataTree(0, outgoing);
		}
	}
}
