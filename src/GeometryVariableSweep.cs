/*
 * Builds a Grasshopper component that sweeps a cross-section along one rail curve. Each section is
 * either a supplied profile or an X-by-Y rectangle. SolveInstance places one section at each of
 * several evenly spaced rail parameters. Each section is anchored on the rail's perpendicular
 * frame, turned by an interpolated angle and scaled by an interpolated factor, and then
 * SweepOneRail joins them into a Brep. BeforeSolveInstance caches the angle input's unit setting
 * before each solve. The right-click menu toggles Roadlike mode and forces a recompute.
 */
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
        /// <summary>
        /// Set by the menu toggle; when true, SolveInstance switches the sweep to roadlike-top
        /// orientation.
        /// </summary>
        private bool _roadlike;
        /// <summary>
        /// Refreshed before every solve so angles typed in degrees are converted to radians.
        /// </summary>
        private bool _useDegrees;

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
            Menu_AppendItem(menu, "Roadlike", Menu_Clicked, true, _roadlike).ToolTipText =
                ("imposing Roadlike mode");
        }
        /// <summary>
        /// Flips the mode, records an undo entry, then expires the solution so the sweep is rebuilt
        /// with the new setting.
        /// </summary>
        public void Menu_Clicked(object sender, EventArgs e)
        {
            _roadlike = !_roadlike;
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
            // Input 5 is the Angle parameter registered last in RegisterInputParams.
            _useDegrees = ((Grasshopper.Kernel.Parameters.Param_Number) Params.Input[5]).UseDegrees;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_BRepParam("Sweep", "S", "Created Sweep", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            var profiles = new List<Grasshopper.Kernel.Types.GH_Curve>();
            double y = 0, x = 0;
            var rail = new Grasshopper.Kernel.Types.GH_Curve();
            var angles = new List<double>();
            var scales = new List<double>();

            da.GetData(0, ref rail);
            da.GetData(1, ref x);
            da.GetData(2, ref y);
            var hasprofile = da.GetDataList(3, profiles);
            da.GetDataList(4, scales);
            da.GetDataList(5, angles);


            // The largest input list sets the section count. With the default scales {1, 0.4},
            // angle {0} and no profiles, the count is 2.
            var count = Max(scales.Count, angles.Count, profiles.Count); //count of sections 

            var scaleInterpolator = new Interpolator(scales);
            var angleInterpolator = new Interpolator(angles);

            var mode = "Normal";

            var newSweep = new SweepOneRail
            {
                AngleToleranceRadians = RhinoDoc.ActiveDoc.ModelAngleToleranceRadians,
                ClosedSweep = rail.Value.IsClosed,
                MiterType = 1,
                SweepTolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance
            };
            if (_roadlike)
            {
                newSweep.SetToRoadlikeTop();
                mode = "Roadlike";
            }

            // Normalised spacing between sections. For a count of 2 the step is 1; for a single
            // section it is 0, so that section sits at T0.
            var step = count > 1 ? 1 / (count - 1.0) : 0;
            // Spacing is in curve parameter, not arc length. For a domain of 0..10 and 3 sections,
            // t takes the values 0, 5 and 10.
            var railStep = rail.Value.Domain.Length * step;

            var sections = new List<Curve>();

            double t = rail.Value.Domain.T0;
            Curve rectangle ;

           

            // Centred on the world origin, so its bounding-box midpoint is the origin itself.
            rectangle = new Rectangle3d(Plane.WorldXY, new Interval(-x/2, x/2), new Interval(-y/2, y/2)).ToNurbsCurve();

            var referencePlane = Plane.WorldXY;

            var refplanes = new List<Plane>();
            for (var j = 0; j < count; j++)
            {
                // When there are more sections than profiles, the last profile is reused.
                var profile = hasprofile ? profiles[Math.Min(profiles.Count - 1, j)].Value : rectangle;

                var baseBox = profile.GetBoundingBox(true);
                // For custom profiles, X and Y pick a normalised anchor inside the bounding box;
                // the rectangle is always anchored at its centre.
                var target = baseBox.PointAt(hasprofile ? x : 0.5, hasprofile ? y : 0.5, 0);

                // Moving the origin makes PlaneToPlane carry the anchor point exactly onto the
                // rail point.
                referencePlane.Origin = target;

                Plane frame;


                var position = j*step;


                // Maps position 0..1 onto the index range of the scale list. With two scales, the
                // last section reads index 1.0, the second value.
                var scale = scaleInterpolator.InterpolateCatmullRom(position * (scales.Count - 1));

                var angle = angleInterpolator.InterpolateCatmullRom(position*(angles.Count -1));
                if (_useDegrees) angle = RhinoMath.ToRadians(angle);



                var section = profile.DuplicateCurve();


                rail.Value.PerpendicularFrameAt(t, out frame);
                // Rotating about the frame's Z axis turns the section around the rail tangent.
                frame.Rotate(angle, frame.ZAxis);

                refplanes.Add(frame);

                var orient = Transform.PlaneToPlane(referencePlane, frame);


                // Orientation is applied first, then scaling about the rail point, so the anchor
                // stays on the rail.
                var xform = Transform.Multiply(Transform.Scale(frame.Origin, scale), orient);

                section.Transform(xform);



                sections.Add(section);


                t += railStep;
            }
            

            // Only the first Brep returned by the sweep is output.
            var breps = newSweep.PerformSweep(rail.Value, sections);

            Message = mode;
            da.SetData(0, breps[0]);
        }

        private int Max(params int[] n)
        {
            var max = 0;
            n.ToList().ForEach(i => max = (max < i) ? i : max);
            return max;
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
