using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace Heteroptera
{
    public class GeometryVariableSweep : GH_Component
    {
        private bool _fito;
        private bool _isdeg;

        public GeometryVariableSweep()
            : base("Variable Sweep", "VarSweep",
                "Quick variable single section sweep\nYou can Right click on the component's icon and impose \"RoadLike\" mode",
                Properties.Resources.HeteroTitle, Properties.Resources.GeoSub)
        {
            Message = "Put some curves in C";
        }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);
            Menu_AppendItem(menu, "Roadlike", Lingobid, true, _fito).ToolTipText =
                ("imposing Roadlike mode");
        }
        public void Lingobid(object sender, EventArgs e)
        {
            _fito = !_fito;
            RecordUndoEvent("Enabled Changed");
            ExpireSolution(true);
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Rail", "C", "Curve as a sweep rail", GH_ParamAccess.item);
            pManager.AddNumberParameter("X", "X",
                "if using a custom section,it control the horizontal normalized position of the section , otherwise define the width of the default rectangle profile",
                GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("Y", "Y",
                "if using a custom section,it control the vertical normalized position of the section , otherwise define the height of the default rectangle profile",
                GH_ParamAccess.item, 0.5);
            pManager.AddCurveParameter("Profiles (Optional)", "P", "Optional profile for sweep", GH_ParamAccess.list);
            pManager[3].Optional = true;
            pManager.AddNumberParameter("Scale", "S", " A set of numbers to control the scale of the profile",
                GH_ParamAccess.list, new[] {1d, 0.4});
            pManager.AddAngleParameter("Angle", "A", "Rotation angle of the profile", GH_ParamAccess.list, 0);
        }
        protected override void BeforeSolveInstance()
        {
            _isdeg = ((Grasshopper.Kernel.Parameters.Param_Number) Params.Input[5]).UseDegrees;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_BRepParam("Sweep", "S", "Created Sweep", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            var ic = new List<Grasshopper.Kernel.Types.GH_Curve>();
            double th = 0, dx = 0;
            var gc = new Grasshopper.Kernel.Types.GH_Curve();
            var s = new List<double>();
            var sc = new List<double>();

            da.GetData(0, ref gc);
            da.GetData(1, ref dx);
            da.GetData(2, ref th);
            var hasprofile = da.GetDataList(3, ic);
            da.GetDataList(4, sc);
            da.GetDataList(5, s);


            var c = Max(sc.Count, s.Count, ic.Count); //count of sections 

            var bicscale = new Interpolator(sc);
            var bicrotate = new Interpolator(s);

            var r = "Normal";

            var newSweep = new SweepOneRail
            {
                AngleToleranceRadians = RhinoDoc.ActiveDoc.ModelAngleToleranceRadians,
                ClosedSweep = gc.Value.IsClosed,
                MiterType = 1,
                SweepTolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance
            };
            if (_fito)
            {
                newSweep.SetToRoadlikeTop();
                r = "Roadlike";
            }

            var dt = c > 1 ? 1 / (c - 1.0) : 0;
            var dr = gc.Value.Domain.Length * dt;

            var futuretrims = new List<Curve>();

            double now = gc.Value.Domain.T0;
            Curve prf ;

           

            prf = new Rectangle3d(Plane.WorldXY, new Interval(-dx/2, dx/2), new Interval(-th/2, th/2)).ToNurbsCurve();

            var referencePlane = Plane.WorldXY;

            var refplanes = new List<Plane>();
            for (var j = 0; j < c; j++)
            {
                var tp = hasprofile ? ic[Math.Min(ic.Count - 1, j)].Value : prf;

                var baseBox = tp.GetBoundingBox(true);
                var target = baseBox.PointAt(hasprofile ? dx : 0.5, hasprofile ? th : 0.5, 0);

                referencePlane.Origin = target;

                Plane reff;


                var dn = j*dt;


                var ss = bicscale.InterpolateCatmullRom(dn * (sc.Count - 1));

                var tr = bicrotate.InterpolateCatmullRom(dn*(s.Count -1));
                if (_isdeg) tr = RhinoMath.ToRadians(tr);



                var otp = tp.DuplicateCurve();


                gc.Value.PerpendicularFrameAt(now, out reff);
                reff.Rotate(tr, reff.ZAxis);

                refplanes.Add(reff);

                var mp = Transform.PlaneToPlane(referencePlane, reff);


                var pln = Transform.Multiply(Transform.Scale(reff.Origin, ss), mp);

                otp.Transform(pln);



                futuretrims.Add(otp);


                now += dr;
            }
            

            var other = newSweep.PerformSweep(gc.Value, futuretrims);

            Message = r;
            da.SetData(0, other[0]);
        }

        private int Max(params int[] n)
        {
            var r = 0;
            n.ToList().ForEach(i => r = (r < i) ? i : r);
            return r;
        }

        protected override Bitmap Icon
        {
            get { return Properties.Resources.Varsweep; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("{2bd15524-9a91-4fc6-bbca-df254f94fd97}"); }
        }
    }
}
