/*
 * Scatters points around a curve. Each point takes a random position by length along the curve,
 * the curve frame there, and a radius drawn from the Radius interval, and is then placed by
 * spherical angles in that frame. Two menu toggles stored as component values change the angles:
 * OnFrame keeps points in the frame's XY plane, and Perpendicular fixes the azimuth so points lie
 * in the frame's YZ plane. Without a Seed input the generator chains from its own previous state,
 * so each solve gives new points; with a Seed the output repeats.
 */
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Heteroptera
{
	public class RandomCurveEmiiter:GH_Component
	{
	    /// <summary>
	    /// Set from the canvas position on the first solve, and overwritten by the Seed input
	    /// whenever one is supplied.
	    /// </summary>
	    private int _seed;
        /// <summary>
        /// Makes the position-based seeding happen once per component instance.
        /// </summary>
        private bool _first = true;
        private System.Random _rnd = new System.Random();

        public RandomCurveEmiiter(): base("Curve Emitter", "C-Emitter",
                                          "Emit a bunch of point from each curve source   " + Heteroptera.Properties.Resources.s_refresh,
                                          Heteroptera.Properties.Resources.HeteroTitle,
                                          Heteroptera.Properties.Resources.RandomSub) { }

        public override GH_Exposure Exposure => GH_Exposure.quinary;

        protected override System.Drawing.Bitmap Icon => Heteroptera.Properties.Resources.C_emitter;

        public override Guid ComponentGuid => new Guid("{a7f40860-95ed-4980-b144-551209c73c6d}");

        public override void  CreateAttributes()
		{
			m_attributes = new AttReset(this);
		}
		
        public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);
            Menu_AppendItem(menu, "OnFrame", Menu_OptionClicked, true, GetValue("onframe", false)).ToolTipText = "Generated points on the curve frames";
            Menu_AppendItem(menu, "Perpendicular", Menu_OptionClicked, true, GetValue("perp", false)).ToolTipText = "Perpendicular Derive form  the curve";
        }

        public void Menu_OptionClicked(object sender, EventArgs e)
        {
            RecordUndoEvent("Enabled Changed");
            // sender.ToString() gives the menu item text; any item other than OnFrame toggles the
            // perp value.
            if (sender.ToString() == "OnFrame") SetValue("onframe",!GetValue("onframe", false));
            else SetValue("perp", !GetValue("perp", false));
            
            // Expiring recomputes the points and refreshes the Message label for the new mode.
            ExpireSolution(true);
		}
		
        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddCurveParameter("Curve", "C", "Curve as Emitter Source", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Radius", "R", "The radius interval of scattering range", GH_ParamAccess.item, new Interval(2, 10));
            pManager.AddIntegerParameter("Number", "N", "The number of generated point per each source", GH_ParamAccess.item, 24);
            pManager.AddIntegerParameter("Seed (Optional)", "S", "Optional seed to generate random points, if omitted it uses random seed generator", GH_ParamAccess.item);
            pManager[3].Optional = true;
        }
		
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Generated points", GH_ParamAccess.list);
		}
		
        protected override void SolveInstance(IGH_DataAccess da)
		{
		    if (_first) {
		        _first = false;
		        var pivot = Attributes.Pivot;
		        // Mixing the canvas position with a random offset gives separate copies different
		        // starting seeds. Example: pivot (120.5, 40) gives 120540 plus a value below
		        // 10000.
		        _seed = (int) (pivot.X * 1000 + pivot.Y) + _rnd.Next(10000);
		        _rnd = new Random(_seed);
		    }
			
			var pts = new List<Point3d>();
			Curve curve = null;
			var num = 0;
			Interval rad = new Interval();
			da.GetData(0, ref curve);
			da.GetData(1,ref rad);
			da.GetData(2, ref num);
			// GetData writes into _seed only when Seed has data, and it returns whether it did.
			var hasSeed = 	da.GetData(3,ref _seed);
			// Without a seed, the next generator is seeded from the current one, so every solve
			// moves to new values.
			_rnd = hasSeed ? new Random(_seed) : new Random(_rnd.Next());

            Message = (GetValue("perp",false) ? "Perp-" : "") + (GetValue("onframe", false) ? "OnFrame" : "Spatial");
			
			for (var i = 0 ; i < num ;i++ ){

			    // Asin of a uniform value makes the sine of the elevation uniform, which spreads
			    // points evenly in height over a sphere; the random sign covers both hemispheres.
			    var theta = GetValue("onframe", false) ? 0 : Math.Asin(_rnd.NextDouble()) *  (_rnd.NextDouble() < 0.5? 1 : -1);
			    var r = rad.ParameterAt(_rnd.NextDouble());
                var position = _rnd.NextDouble();
			    double param=0;
			    // The normalized length parameter spaces positions by arc length, not by curve
			    // parameter, so uneven parameterization does not cluster the points.
			    curve.NormalizedLengthParameter(position, out param);
			    Plane frame;
			    curve.FrameAt(param, out frame);
			    
                // Adding π half the time turns the [0, π) azimuth into a full circle; with
                // Perpendicular, phi is π/2 or 3π/2.
                double side= _rnd.NextDouble()<0.5? 0 : Math.PI;
                var phi = (GetValue("perp", false) ? Math.PI/2 : _rnd.NextDouble() * Math.PI) +side;

			    pts.Add(Polar(phi,theta, r, frame));
			}
			da.SetDataList(0, pts);
		}

		/// <summary>
		/// Converts azimuth a, elevation b and radius r to a point in plane p. Example: a = π/2, b
		/// = 0, r = 5 gives the plane point (0, 5, 0).
		/// </summary>
		Point3d Polar(double a,double b,double r, Plane p)
		{
			return p.PointAt(Math.Cos(a)*Math.Cos(b)*r,
			                 Math.Sin(a)*Math.Cos(b)*r,
			                 Math.Sin(b)*r);
		}
	}
}
