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
            var it0 = Menu_AppendItem(menu, "Planar", Lingoba, true,GetValue("isflat",false));
            it0.ToolTipText = "Generate items on Phi Plane";
        }
        public void Lingoba(Object sender, EventArgs e)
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
                _seed = ((int) pivot.X * 1000 + (int) pivot.Y) + _rnd.Next(10000);
                _rnd = new Random(_seed);
            }
            var pl = new Plane();
            var num = 0;
            var bound = new Interval();
            var tend = 0.0;


            da.GetData(0, ref pl);
            da.GetData(1, ref bound);
            da.GetData(2, ref num);
            var st = da.GetData(3, ref tend);

            var sod = da.GetData(4, ref _seed);
            _rnd = sod ? new Random(_seed) : new Random(_rnd.Next());

            Message = GetValue("isflat", false) ? "Planar" : "Three-Dimensional";


            var flat = GetValue("isflat", false);
            var rpo = new List<Point3d>();
            if (tend == 0.5)
            {
                for (var i = 0; i < num; i++)
                    rpo.Add(Pointer(Rand * Circangle, flat ? 0 : Math.Asin(Rand) * (Rand < 0.5 ? 1 : -1),bound.ParameterAt(Rand), pl));

            }
            else
            {
                var vc = Vector3d.XAxis;
                vc.Rotate(tend * Math.PI / 2, Vector3d.ZAxis);
                var ac = new Arc(Point3d.Origin, vc, new Point3d(1, 1, 0));
                var cc = new Circle2(new Node2(ac.Center.X, ac.Center.Y), ac.Radius);
                for (var i = 0; i < num; i++)
                {
                    var rq = Pointer(Rand*Circangle, flat ? 0 : Math.Asin(Rand)*(Rand < 0.5 ? 1 : -1), bound.ParameterAt(Tol(cc, Rand, tend < 0.5)), pl);
                    rpo.Add(rq);
                }
            }

            da.SetDataList(0, rpo);
        }

        private static double Tol(Circle2 cc, double rr, bool sw)
        {
            var ll = new Line2(rr, 0, rr, 1);
            double x0 = 0, y0 = 0, x1 = 0, y1 = 0;
            cc.Intersect(ll, ref x0, ref y0, ref x1, ref y1);
            return sw ? x0 : y0;

        }

        private static Point3d Pointer(double a, double b, double r, Plane p) =>p.PointAt(Math.Cos(a) * Math.Cos(b) * r, Math.Sin(a) * Math.Cos(b) * r, Math.Sin(b) * r);
    }
}
