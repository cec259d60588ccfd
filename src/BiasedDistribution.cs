/*
 * Sorts a list of points into the branches of a point tree, one candidate branch per source
 * branch. Each point's branch is drawn at random, with weights that grow as the point nears that
 * branch's closest source point. A further weight from the squared Ambient input can send a point
 * to the ambient list instead, and its index is then recorded as -1. BeforeSolveInstance clears
 * the preview tree and list, and SolveInstance adds to them on every iteration. DrawViewportWires
 * paints each branch with a color drawn from a generator reseeded from _colorSeed, so colors stay
 * the same between redraws until that seed changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Rhino.Display;
using System.Drawing;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
namespace Heteroptera
{
	public  class  BiasedDistribution: GH_Component
	{
       /// <summary>
       /// Reseeded from the Seed input in every SolveInstance; BiasedIndex draws from it.
       /// </summary>
       private System.Random _rnd = new System.Random() ;
		/// <summary>
		/// Seed for the preview colors, picked once at construction. It is raised by one before a
		/// solve whenever the attributes report Reset, which changes every branch color.
		/// </summary>
		int _colorSeed;
		Random _colorRandom;
		/// <summary>
		/// Each read advances _colorRandom, so the three reads in one Color.FromArgb call give
		/// three separate channel values in 0..254.
		/// </summary>
		private int ColorChannel => _colorRandom.Next(255);
		/// <summary>
		/// Preview data gathered over all solve iterations since the last BeforeSolveInstance;
		/// DrawViewportWires reads both fields.
		/// </summary>
		private DataTree<Point3d>_biasedPoints;
		List<Point3d> _ambientPoints;
		public BiasedDistribution()
			:base("Biased Distributer" ,
			      "Distributer", "Distributing a set of input points to different branches of a Point-Tree as an output, based on some attractor. This way, the points tend to belong to the branch related to the nearest attractor. "+
			      "If Ambient value is greater than zero, it may take place with Ambient attribute\nDouble click on component to change the preview colors",
			      Heteroptera.Properties.Resources.HeteroTitle,
			      Heteroptera.Properties.Resources.RandomSub)
		{
			_colorSeed = new Random().Next();
		}

		public override GH_Exposure Exposure { get { return GH_Exposure.quarternary;}}

		protected override Bitmap Icon => Heteroptera.Properties.Resources.r_Distribution;

		public override Guid ComponentGuid =>new Guid("{7ef90b26-7c4a-4ae6-a9f4-b5ab41959458}");

		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			pManager.AddPointParameter("Points","P","List of points by which probability will be calculated",GH_ParamAccess.list);
			pManager.AddPointParameter("Source","S","Source Objects",GH_ParamAccess.tree);
			pManager.AddIntegerParameter("Seed","S","Seed Number for randomization",GH_ParamAccess.item,19);
			pManager.AddNumberParameter("Bias","B","Bias number for distribution ",GH_ParamAccess.item,0.5);
			pManager.AddNumberParameter("Ambient","A","Ambient force efficiency. Ambient is the probability which the point belongs to none of the sources.  ",GH_ParamAccess.item);
			// Ambient is the only optional input; when it is absent ambientInf stays 0, so the
			// ambient slot gets zero weight.
			pManager[4].Optional = true;
			pManager[0].DataMapping = GH_DataMapping.Flatten;
			// Grafting gives each incoming source item its own branch, so each source point
			// becomes its own candidate path.
			pManager[1].DataMapping = GH_DataMapping.Graft;
		}
		
		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			pManager.Register_PointParam("Biased Points","B","Allocated points based on each attractor-point",GH_ParamAccess.tree);
			pManager.Register_PointParam("Ambient Points","A","Points which belong to none of the sources",GH_ParamAccess.list);
			pManager.Register_IntegerParam("Index","I","set number of listed points",GH_ParamAccess.list);
			pManager.HideParameter(0);
		}
		/// <summary>
		/// Reset Component
		/// </summary>
		public override void CreateAttributes()
		{
			m_attributes = new AttReset(this);
		}
		protected override void BeforeSolveInstance()
		{
			_biasedPoints = new DataTree<Point3d>();
			_ambientPoints= new List<Point3d>();
			
			// Bumping the seed here, before any iteration, gives the whole solution one new color
			// set.
			if (((AttReset)m_attributes).Reset) _colorSeed++;
		}
		protected override void SolveInstance(IGH_DataAccess da)
		{

			int	 seed = 0;
			double bias = 0;
			var list = new List<Point3d>();
			GH_Structure<GH_Point> sources;
			da.GetDataList(0,list);
			da.GetDataTree(1,out sources);
			da.GetData(2,ref seed);
			da.GetData(3,ref bias);
			var ambientInf = 0.0;
			da.GetData(4, ref ambientInf);
			
			// Recreating the generator from the seed on each iteration makes equal inputs give
			// equal allocations.
			_rnd = new System.Random(seed);
			var result = new DataTree<Point3d>() ;
			var indexes = new List<int>() ;
			
			var paths = sources.Paths;
			// The weight list holds one entry per source path plus the ambient weight appended
			// last, so any index above this one is the ambient slot.
			var lastSource = paths.Count -1;
			var ambients = new List<Point3d>();
			
			// Squaring means Ambient 0.5 adds weight 0.25, measured against source weights that
			// lie in 0..1.
			var ambientChance =Math.Pow(ambientInf, 2);

			foreach (var pt  in list) 	{
				var  probs = Evaluate(pt,sources,bias).ToList();
				probs.Add(ambientChance);
				// Example with bias 1 and nearest distances 2 and 6: sum 8, weights 0.75 and 0.25,
				// plus ambient 0.25. Index 2 exceeds lastSource 1 and goes to ambients.
				var index = BiasedIndex(probs);
				if (  index > lastSource )	{
					ambients.Add(pt);
					index = -1;
				}else result.Add(pt,paths[index]);
				indexes.Add(index);
			}
			
			da.SetDataTree(0,result);
			da.SetDataList(1,ambients);
			da.SetDataList(2,indexes);
			_ambientPoints.AddRange( ambients  );
			// MergeTree adds this iteration's branches to the preview tree instead of replacing
			// it.
			_biasedPoints.MergeTree(result);
		}

		/// <summary>
		/// Builds running totals of the weights and returns the first index whose total reaches a
		/// uniform pick in [0, last total). For weights 0.75, 0.25, 0.25 the totals are 0.75, 1.0,
		/// 1.25, so a pick of 1.1 returns 2. ToList evaluates the Select once, so the captured sum
		/// is added up only one time.
		/// </summary>
		public int BiasedIndex(IEnumerable<double> chances)
		{
			var sum = 0.0;
			var cum = chances.Select(i => sum +=  i).ToList();
			var pick = _rnd.NextDouble() * cum.Last();
			return  cum.FindIndex(i => pick <= i);
		}

		/// <summary>
		/// For each source branch, takes the distance from pt to its nearest point and returns (1 -
		/// d/sum)^bias, so nearer branches get larger weights. Bias 0 makes every weight 1, and a
		/// larger bias favors the nearest branch more strongly.
		/// </summary>
		private static List<double> Evaluate(Point3d pt,GH_Structure<GH_Point> sources, double bias)
		{
				var mins = sources.Branches.Select(source => source.Select(i=>i.Value.DistanceTo(pt)).Min()).ToList();
			
			var sum = mins.Sum();
			return  mins.Select(i=>Math.Pow(1-(i/sum),bias)).ToList();
		}
		
		 public override void DrawViewportWires(IGH_PreviewArgs args)
		 {
			 if (Locked) return;
			 // Rebuilding the color generator from the same seed on every redraw repeats the
			 // branch colors in branch order.
			 _colorRandom = new Random(_colorSeed);
			 foreach (var branch in _biasedPoints.Branches) 	{
				 var c = Color.FromArgb(ColorChannel, ColorChannel, ColorChannel);
				args.Display.DrawPoints(branch, PointStyle.RoundControlPoint, 3, c);
				 
			 }
			// Ambient points are drawn smaller and in a fixed gray, apart from the branch colors.
			args.Display.DrawPoints(_ambientPoints, PointStyle.RoundControlPoint, 2, Color.DimGray);
		 }
		
	}
}
