/*
 * Produces random unit vectors, spread evenly over the sphere or, with the Planar menu toggle,
 * over the unit circle in the world XY plane. Each solve reseeds the shared generator from the
 * component's canvas position plus a draw from the previous generator, so the output changes on
 * every solve instead of repeating.
 */
using System;
using System.Collections.Generic;
using Grasshopper;
using Rhino.Geometry;
using Grasshopper.Kernel;
using System.Windows.Forms;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
namespace Heteroptera
{
	public class RandomDirection:GH_Component
	{
		/// <summary>
		/// Carried across solves; each new seed includes a draw from the previous generator.
		/// </summary>
		private System.Random _rnd = new System.Random();
		private readonly double _twoPi =  Math.PI*2;

        public RandomDirection():base(	"Random Direction", "RND Direction",
		                            "Create random unit vectors" + Heteroptera.Properties.Resources.s_refresh +" ",
		                            Heteroptera.Properties.Resources.HeteroTitle,
		                            Heteroptera.Properties.Resources.RandomSub)
		{
		}
		
        public override GH_Exposure Exposure => GH_Exposure.quinary;

        protected override  System.Drawing.Bitmap Icon => Heteroptera.Properties.Resources.random_vector_1;

        public override Guid ComponentGuid => new Guid("{c84cfe41-e531-47ff-968d-bd251669970a}");

        public override void CreateAttributes()
        {
            m_attributes = new AttRefresh(this);
        }
        
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
		{
			Menu_AppendSeparator(menu);
			Menu_AppendItem(menu,"Planar",Menu_PlanarClicked,true,GetValue("isflat",false)).ToolTipText = "Generate items in Phi Plane";
		}

		public void Menu_PlanarClicked(object sender, EventArgs e)
        {
            RecordUndoEvent("Enabled Changed");
            // The toggle is stored as a component value, so it is saved with the component;
            // expiring recomputes with the new mode.
            SetValue("isflat",!GetValue("isflat",false));
            ExpireSolution(true);
		}
		
        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddIntegerParameter("Number", "N", "The Number of directions", GH_ParamAccess.item,12);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.Register_VectorParam("Vectors", "V", "Generated Directions", GH_ParamAccess.list);
		}
		
       protected override void SolveInstance(IGH_DataAccess da)
        {
            var n = 0;
            da.GetData(0, ref n);
			var pivot = Attributes.Pivot;
			// Example: pivot (120.5, 40) gives 120540, plus a random offset below 10000 from the
			// old generator.
			var seed = (int)(pivot.X*1000+pivot.Y)+_rnd.Next(10000);

            _rnd = new System.Random(seed);
            Message = GetValue("isflat", false) ? "Planar" : "Three-Dimensional";

            var vects = new List<Vector3d>();
            double a;
            var b = 0.0;
			for (var i = 0;i<n;i ++) {
				// Azimuth is uniform over [0, 2π).
				a = Rnd(_twoPi) ;
			if (GetValue("isflat",false))  b = 0;
				else   b = Math.Asin(Rnd(1))*(Rnd(2)<1?1:-1);
				vects.Add(Pointer(a,b));
			}
            da.SetDataList(0,vects);
		}
		
		private double Rnd(double s)
		{
			return _rnd.NextDouble()*s;
		}
		
		/// <summary>
		/// Spherical to Cartesian. The length is always 1, since cos²b(cos²a + sin²a) + sin²b = 1,
		/// so no normalizing is needed.
		/// </summary>
		private Vector3d Pointer(double a,double b)
		{
			return new Vector3d(Math.Cos(a)*Math.Cos(b),Math.Sin(a)*Math.Cos(b),Math.Sin(b));
		}
	}
}
