/*
 * Places each input item into a branch chosen at random, with the chance list deciding how likely
 * each branch index is. The chance list goes once to Heterotools.Sumerdoms. For each item, a
 * uniform draw in [0, 1) goes with that result to Heterotools.Domfinder, and the integer it
 * returns becomes a single-index branch path. Reseeding from the Seed input on each solve makes
 * the allocation repeat for equal inputs.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using System.Linq;
namespace Heteroptera
{
	
	public class RandomChancyAllocator : GH_Component
	{

		public RandomChancyAllocator():base("Weighted Allocator","Chance",
		                             "Randomly Allocates Items to different branches by defining the chance of each branch. so each item tends to belong to the branch with higher chance",
		                                    Heteroptera.Properties.Resources.HeteroTitle,
		                                   	Heteroptera.Properties.Resources.RandomSub)
		{
		}
		
		public override GH_Exposure Exposure { get { return GH_Exposure.tertiary;}}

		protected override Bitmap Icon => Heteroptera.Properties.Resources.Random_Aloocator;

		public override Guid ComponentGuid =>new Guid("{1c651cc5-ba61-45c5-98a0-85bf33f046df}");
		
        protected override void RegisterInputParams(GH_InputParamManager pManager){
			pManager.AddGenericParameter("Data", "D", "Data items to get distributed", GH_ParamAccess.list);
			// Without connected data, three branches are weighted 1, 7 and 2.5.
			pManager.AddNumberParameter("Chance List", "C", "List of numbers that define the chance of each branch", GH_ParamAccess.list,new List<double>(){1,7,2.5});
            pManager.AddIntegerParameter("Seed", "S", "Seed of the chance",GH_ParamAccess.item,19);
        }

		
        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.Register_GenericParam("Data Tree", "D", "The tree of data", GH_ParamAccess.tree);
		}
		
		protected override void SolveInstance(IGH_DataAccess da)
		{

			var outgoing = new GH_Structure<IGH_Goo>();
            var items = new List<IGH_Goo>();
            var chances = new List<double>();
          
            int seed=0;
            
            da.GetDataList(0, items);
            da.GetDataList(1, chances);
            da.GetData(2,ref seed);
           
            // A fresh generator per solve means the same seed and items always land in the same
            // branches.
            var  rnd  = new System.Random(seed);
          
	        GH_Path  path;

            // Computed once before the loop, since the chances are the same for every item.
            var doms = Heterotools.Sumerdoms(chances);
            foreach (var data in items) {
	          // One draw per item, taken in item order, so reordering the input changes which item
	          // gets which draw.
	          var branch	= Heterotools.Domfinder(doms , rnd.NextDouble());
	            path = new GH_Path(branch);
		        // Paths are created only when an item lands in them, so a branch that gets no
		        // items is missing from the output.
		        outgoing.EnsurePath(path);
                outgoing.Append(data, path);
            }
               
            da.SetDataTree(0, outgoing);
		}
	}
}
