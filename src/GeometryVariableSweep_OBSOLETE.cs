/*
 * Builds one single-rail sweep Brep whose section changes along the rail. A profile (the first
 * input curves, or an X by Y rectangle) is copied to evenly spaced rail parameters, turned and
 * scaled by values interpolated with Catmull-Rom from the Scale and Angle lists, and then swept.
 * The right-click menu flips a roadlike flag that the next solution reads. BeforeSolveInstance
 * caches whether the angle input is in degrees so that SolveInstance can convert it. The number of
 * sections equals the length of the longest of the scale, angle and profile lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
namespace Heteroptera
{
    public class GeometryVariableSweep_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Flipped by Menu_Clicked; when set, SolveInstance switches the sweep to roadlike top
        /// orientation and shows "Roadlike" as the message.
        /// </summary>
        bool _roadlike = false;
        /// <summary>
        /// Read from the Angle input before each solve; when true, the interpolated angles are
        /// converted from degrees to radians.
        /// </summary>
        bool _useDegrees;
        public GeometryVariableSweep_OBSOLETE()
          : base("Variable Sweep",
                 "VarSweep",
                 "Quick variable single section sweep\nYou can Right click on the component's icon and impose \"RoadLike\" mode",
                 Heteroptera.Properties.Resources.HeteroTitle, Heteroptera.Properties.Resources.GeoSub)
        {
            // Shown until the first solve replaces it with the sweep mode name.
            Message = "Put some curves in C";
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Heteroptera.Properties.Resources.c_Profile_Sweeper2 ;
            }
        }
        public override System.Guid ComponentGuid
        {
            get { return new Guid("{2bd15524-9a91-4fc6-bbca-df254f94fd97}"); }
        }

        public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);
            // The check state mirrors _roadlike, so the menu shows the current mode each time it
            // opens.
            Menu_AppendItem(menu, "Roadlike", Menu_Clicked, true, _roadlike).ToolTipText = "imposing Roadlike mode";

        }
        public void Menu_Clicked(object sender, EventArgs e)
        {
            _roadlike = !_roadlike;
            RecordUndoEvent("Enabled Changed");
            // Expiring triggers a recompute, so the toggled mode takes effect at once.
            ExpireSolution(true);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Rail", "C", "Curve as a sweep rail", GH_ParamAccess.item);
            pManager.AddNumberParameter("X", "X", "if using a custom section,it control the horizontal normalized position of the section , " +
                "otherwise define the width of the default rectangle profile", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("Y", "Y", "if using a custom section,it control the vertical normalized position of the section , " +
                "otherwise define the height of the default rectangle profile", GH_ParamAccess.item, 0.5);
            pManager.AddCurveParameter("Profiles (Optional)",
                "P",
                "Optional profile for sweep",
                GH_ParamAccess.list);
            // With no profiles, X and Y become the width and height of a centred rectangle
            // instead.
            pManager[3].Optional = true;
            // The default {1, 0.4} gives two sections: full size at the rail start and 40% at the
            // end.
            pManager.AddNumberParameter("Scale",
                "S",
                " A set of numbers to control the scale of the profile",
                GH_ParamAccess.list, new double[] { 1, 0.4 });
            pManager.AddAngleParameter("Angle" ,"A","Factor angle of the profile",GH_ParamAccess.list,0);
        }
        protected override void BeforeSolveInstance()
        {

            // Index 5 is the Angle input, which AddAngleParameter registers as a number parameter,
            // so the cast matches.
            _useDegrees = (Params.Input[5] as Grasshopper.Kernel.Parameters.Param_Number).UseDegrees;
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {

            pManager.Register_BRepParam("Sweep", "S", "Created Sweep", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            
            List<GH_Curve> profiles = new List<GH_Curve>();
            var x = 0.0;
            var y = 0.0;
            GH_Curve rail = new GH_Curve();
            List<double> scales = new List<double>();
            List<double> angles = new List<double>();                                   



            da.GetData(0, ref rail);
            da.GetData(1, ref x);
            da.GetData(2, ref y);
            bool hasProfile = da.GetDataList(3, profiles);
            da.GetDataList(4, scales);
            da.GetDataList(5, angles);

            // With default inputs there is 1 angle, there are 2 scales and there are 0 profiles,
            // so count is 2.
            var count = Max(angles.Count, scales.Count, profiles.Count);
            var scaleInterpolator = new Rhino.Geometry.Interpolator(scales);
            var angleInterpolator = new Rhino.Geometry.Interpolator(angles);
            var mode = "Edge";

            var sweep = new SweepOneRail();
            sweep.AngleToleranceRadians = Rhino.RhinoDoc.ActiveDoc.ModelAngleToleranceRadians;
            sweep.ClosedSweep = rail.Value.IsClosed;
            sweep.MiterType = 1;
            sweep.SweepTolerance = Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            

            if (_roadlike)
            {
                sweep.SetToRoadlikeTop () ;
                 mode= "Roadlike";
            }

            // step is the normalized 0..1 spacing between sections; with one section it is 0, so
            // that section sits at the rail start, and with count 0 the loop never runs.
            var step = count > 1 ? 1.0 / (count - 1) : 0;

            // Sections are spaced evenly in curve parameter, not arc length, so on an unevenly
            // parametrized rail their distance along the curve varies.
            double railStep = rail.Value.Domain.Length * step;
            var sections = new List<Curve>();
            double t = rail.Value.Domain.T0;

            // The rectangle is centred on the world origin in the XY plane, so its bounding box
            // centre is the origin.
            var basecurve = hasProfile ? profiles[0].Value : new Rectangle3d(Plane.WorldXY, new Interval(-x / 2, x / 2), new Interval(-y / 2, y / 2)).ToNurbsCurve();
            Plane referencePlane = Plane.WorldXY;
            List<Plane> planes = new List<Plane>();

            for (int i = 0; i < count; i++)
            {
                // When there are fewer profiles than sections, the last profile repeats; for
                // example, 2 profiles and 4 sections use profiles 0, 1, 1, 1.
                var profile = hasProfile ? profiles[System.Math.Min (profiles.Count - 1,i)].Value : basecurve;
                // With profiles, X and Y pick the anchor in normalized bounding box coordinates
                // (0.5, 0.5 is the centre), and this anchor is the point placed on the rail.
                var centerpoint = profile.GetBoundingBox(true).PointAt(hasProfile ? x : 0.5, hasProfile ? y : 0.5, 0);
                referencePlane.Origin = centerpoint;
                Plane frame;

                var position = i * step;
                // Multiplying by Count - 1 maps 0..1 onto list indices; with 3 scales, position
                // 0.5 reads index 1 exactly, while 0.25 blends between indices 0 and 1.
                double scale = scaleInterpolator.InterpolateCatmullRom(position * (scales.Count - 1));
                double angle = angleInterpolator.InterpolateCatmullRom(position * (angles.Count - 1));
                if (_useDegrees) angle = Rhino.RhinoMath.ToRadians(angle);
                var crv = profile.DuplicateCurve();
                rail.Value.PerpendicularFrameAt(t, out frame);
                // The perpendicular frame's Z axis is the rail tangent, so this spins the section
                // about the rail.
                frame.Rotate(angle, frame.ZAxis);
                planes.Add(frame);
                var orient = Transform.PlaneToPlane(referencePlane, frame);
                var scaling = Transform.Scale(frame.Origin, scale);
                // Orient is applied first and scaling second, about the rail point, so scaling
                // keeps the section anchored on the rail.
                var xform = Transform.Multiply(scaling, orient);
                crv.Transform(xform);
                sections.Add(crv);

                // With count 2 the sections land at T0 and T0 + domain length, which is T1.
                t += railStep;

            }
            var breps = sweep.PerformSweep(rail.Value, sections);

            Message = mode;
            // Only the first Brep returned by the sweep is output.
            da.SetData(0, breps[0]);

        }
        int Max(params int[] n)
        {
            // Starting from 0 means an empty argument list yields 0.
            int max = 0;
            n.ToList().ForEach(i => { max = max < i ? i : max; });
            return max;
        }
    }
}
