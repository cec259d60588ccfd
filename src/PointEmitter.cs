/*
 * Scatters N random points around a source plane on each solve, using spherical coordinates: a
 * random azimuth, an elevation that is zero in planar mode, and a distance taken from the Radius
 * interval. Tendency bends the distance distribution toward the inner or outer end of the interval
 * by passing a uniform value through a circular arc; a Tendency of 0.5 leaves it uniform. On the
 * first solve the generator is seeded from the canvas position. After that it is seeded from the
 * Seed input when one is given, and otherwise from its own previous state, so each refresh yields
 * new points unless a seed fixes them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Geometry;
using Grasshopper.Kernel.Special;
using Heteroptera.Properties;
using Rhino;
using Rhino.Geometry;

namespace Heteroptera
{
    public class PointEmitter : GH_Component
    {
        /// <summary>
        /// A full turn in radians, used to scale a unit random value to an azimuth.
        /// </summary>
        private const double Circangle = Math.PI*2;
        private Random _rnd = new Random();
        private int _seed;
        private bool _first = true;

        public PointEmitter()
            : base("Point Emitter", "Emitter",
                "Emit a bunch of points from each source point (You can also use F5 key or Grasshopper Timer to refresh the component)\nYou can Right click on Point Emitter icon and use \"Planar\" mode to generate points in xy Plane, instead of 3dimensional space",
                Resources.HeteroTitle, Resources.RandomSub)
        {
            Message = " Put some points in E ";
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }

        /// <summary>
        /// Each read draws a new value, so every use in an expression advances the generator.
        /// </summary>
        private double Rand
        {
            get { return _rnd.NextDouble(); }
        }

        protected override Bitmap Icon
        {
            get { return Resources.c_Point_Emmiter; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{3eb90341-5bbe-455b-b67d-2ae61893d64c}"); }
        }

        public override void CreateAttributes()
        {
            m_attributes = new AttRefresh(this);
        }

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);
            // The checked state mirrors the stored "isflat" flag, which Menu_PlanarClicked toggles
            // and SolveInstance reads.
            var planar = Menu_AppendItem(menu, "Planar", Menu_PlanarClicked, true,GetValue("isflat",false));
            planar.ToolTipText = "Generate items on Phi Plane";
        }
        public void Menu_PlanarClicked(Object sender, EventArgs e)
        {
            RecordUndoEvent("Enabled Changed");
            SetValue("isflat", !GetValue("isflat", false));
            ExpireSolution(true);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPlaneParameter("Emitter", "E", "Emitter Source", GH_ParamAccess.item, Plane.WorldXY);
            pManager.AddIntervalParameter("Radius", "R", "The radius interval of scattering range", GH_ParamAccess.item, new Interval(2,10));
            pManager.AddIntegerParameter("Number",  "N"," The number of generated points per each source", GH_ParamAccess.item, 24);
            pManager.AddNumberParameter("Tendency", "T", "Tendency to source", GH_ParamAccess.item, 0.25);
            pManager.AddIntegerParameter("Seed (Optional)", "S", "Optional seed to generate random points, if omitted it uses random seed generator", GH_ParamAccess.item);

            pManager[4].Optional = true;

        }


        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Generated points", GH_ParamAccess.list);
        }


        protected override void SolveInstance(IGH_DataAccess da)
        {
            if (_first)
            {
                _first = false;
                var pivot = Attributes.Pivot;
                // The cast applies to each coordinate before scaling; a pivot at (120.7, 45.2)
                // gives 120045 plus a random offset below 10000.
                _seed = ((int) pivot.X * 1000 + (int) pivot.Y) + _rnd.Next(10000);
                _rnd = new Random(_seed);
            }
            var emitter = new Plane();
            var num = 0;
            var radius = new Interval();
            var tendency = 0.0;


            da.GetData(0, ref emitter);
            da.GetData(1, ref radius);
            da.GetData(2, ref num);
            da.GetData(3, ref tendency);

            // When present, the Seed input overwrites _seed and gives a repeatable sequence; when
            // absent, the new generator is seeded from the old one.
            var hasSeed = da.GetData(4, ref _seed);
            _rnd = hasSeed ? new Random(_seed) : new Random(_rnd.Next());

            Message = GetValue("isflat", false) ? "Planar" : "Three-Dimensional";


            var flat = GetValue("isflat", false);
            var points = new List<Point3d>();
            if (tendency == 0.5)
            {
                // Math.Asin of a uniform value with a random sign makes sin(b), and so the height
                // along the plane normal, uniform, which spreads 3D points evenly over each
                // sphere.
                for (var i = 0; i < num; i++)
                    points.Add(Pointer(Rand * Circangle, flat ? 0 : Math.Asin(Rand) * (Rand < 0.5 ? 1 : -1),radius.ParameterAt(Rand), emitter));

            }
            else
            {
                // The tangent turns from the X axis by tendency × 90°; at 0.5 it points straight
                // at (1,1), so it could not define an arc, and that case is handled by the branch
                // above.
                var tangent = Vector3d.XAxis;
                tangent.Rotate(tendency * Math.PI / 2, Vector3d.ZAxis);
                var arc = new Arc(Point3d.Origin, tangent, new Point3d(1, 1, 0));
                // The arc from the origin to (1,1) is converted into a Circle2 so that
                // TendencyParameter can intersect it with vertical lines.
                var circle = new Circle2(new Node2(arc.Center.X, arc.Center.Y), arc.Radius);
                for (var i = 0; i < num; i++)
                {
                    // The tendency-shaped value replaces the uniform one as the normalized
                    // parameter into Radius; with Radius (2,10), a value of 0.5 gives a distance
                    // of 6.
                    points.Add(Pointer(Rand*Circangle, flat ? 0 : Math.Asin(Rand)*(Rand < 0.5 ? 1 : -1), radius.ParameterAt(TendencyParameter(circle, Rand, tendency < 0.5)), emitter));
                }
            }

            da.SetDataList(0, points);
        }

        /// <summary>
        /// Intersects the circle with the vertical line at x and returns the first or second
        /// parameter reported by Circle2.Intersect, chosen by whether tendency is below 0.5.
        /// </summary>
        private static double TendencyParameter(Circle2 circle, double x, bool lower)
        {
            var line = new Line2(x, 0, x, 1);
            double t0 = 0, t1 = 0, a0 = 0, a1 = 0;
            circle.Intersect(line, ref t0, ref t1, ref a0, ref a1);
            return lower ? t0 : t1;

        }

        /// <summary>
        /// Converts azimuth a, elevation b and distance r into plane coordinates; a = 0, b = 0 and
        /// r = 5 give the point 5 units along the plane's X axis.
        /// </summary>
        private static Point3d Pointer(double a, double b, double r, Plane p) =>p.PointAt(Math.Cos(a) * Math.Cos(b) * r, Math.Sin(a) * Math.Cos(b) * r, Math.Sin(b) * r);
    }
}
