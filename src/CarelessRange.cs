/*
 * Splits a domain into a given number of uneven steps. Each step length is a random value between
 * 1 - Errancy and 1. The running totals are then scaled so the last one lands on the domain end,
 * and the result is returned both as step boundaries and as the intervals between neighboring
 * boundaries. The Seed makes the split repeatable.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace Heteroptera
{
	
	public class CarelessRange : GH_Component
	{
        public CarelessRange():base(	"Careless Range", "CRange",
		                            "Divide a domain into careless equivalent parts and return the numbers",
		                            Heteroptera.Properties.Resources.HeteroTitle,
		                            Heteroptera.Properties.Resources.RandomSub)
		{
		}
		
        protected override System.Drawing.Bitmap Icon => Heteroptera.Properties.Resources.random_range;

		public override Guid ComponentGuid =>new Guid("{5d492c6f-0a6f-440b-a35b-78d9f8aef4d7}");
		 
		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			pManager.AddIntervalParameter("Domain","D","Domain of numeric range",GH_ParamAccess.item,new Interval(0,1.0));
			pManager.AddIntegerParameter("Steps","N","Number of steps",GH_ParamAccess.item,10);
			pManager.AddNumberParameter("Errancy","E","Errancy of numbers,it must be between 0~1",GH_ParamAccess.item,0.6);
			pManager.AddIntegerParameter("Seed","S","Seed number for randomization",GH_ParamAccess.item,18);
		}
		
		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			pManager.Register_DoubleParam("Range","R","Uneven range",GH_ParamAccess.list);
			pManager.Register_IntervalParam("Interval","I","Uneven divided intervals",GH_ParamAccess.list);
		}

		protected override void SolveInstance(IGH_DataAccess da)
		{
			double errancy = 0;
			Interval domain = new Interval();
			int seed = 0;
			int steps = 1;
			da.GetData(0,ref domain);
			da.GetData(1,ref steps);
			da.GetData(2,ref errancy);
			da.GetData(3,ref seed);
			
			var rnd = new Random(seed);
			
			// Clamping keeps step lengths within [1 - errancy, 1]: errancy 0 gives even steps, and
			// errancy 1 allows steps near zero.
			if (errancy < 0 ) errancy=0;
			if (errancy > 1 ) errancy=1;
			
			var	range  = new Interval(1 - errancy,1);
			var numbers = new List<double>();
			var intervals = new List<Interval>();
			numbers.Add(0);
			// numbers ends up with steps + 1 running totals, starting at 0.
			for (var i = 0 ; i < steps ;i++ ) 	{
				numbers.Add( numbers[i] +  range.ParameterAt(rnd.NextDouble())); 
			}
			
			// Example: 2 steps of lengths 0.8 and 0.5 give totals 0, 0.8, 1.3. Dividing by 1.3 and
			// mapping onto domain 0..10 gives 0, 6.15, 10.
			var total = numbers[steps]; 
			for (int j = 0; j <= steps; j++) 	{
				numbers[j] = domain.ParameterAt(numbers[j]/total);
				
				// numbers[j-1] was already rescaled in the previous pass, so each interval joins
				// two boundaries in domain units.
				if ( j > 0 ) intervals.Add(new Interval(numbers[j-1],numbers[j]));
			}
			
			da.SetDataList(0,numbers);
			da.SetDataList(1,intervals);
		}
	}
}
