/*
 * Sweeps one profile along one rail curve into a Brep. The profile is either a given section,
 * placed by a normalized anchor, or a rectangle sized by X and Y. The start frame comes from the
 * rail: either its perpendicular frame or, in "Horizontal" mode, a frame whose side axis is kept
 * level. "Roadlike" mode switches the sweep to roadlike behaviour. Both mode flags are toggled
 * from the menu and read directly during the solve. The component message reports which section
 * and sweep type were used.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace Heteroptera
{
    public class Hetrosweep : GH_Component
    {
        public Hetrosweep() : base("Sweep (Quick)", "SweepQ", "Quick single section sweep\nYou can Right click on the component's icon and either impose \"RoadLike\" mode, or use \"Horizontal\" balancing", Properties.Resources.HeteroTitle, Properties.Resources.GeoSub) { Message = "Put some curves in C"; }
        public override GH_Exposure Exposure { get { return HExposure.EXP_sweeps; } }
        protected override Bitmap Icon => global::Heteroptera.Properties.Resources.c_Profile_Sweeper;
        public override Guid ComponentGuid => new Guid("{22c98f27-af52-438d-a71a-033cf4899a64}");

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);
            Menu_AppendItem(menu, "Roadlike", Menu_Clicked, true, GetValue("fito", false)).ToolTipText = "imposing Roadlike mode";
            Menu_AppendItem(menu, "Horizontal", Menu_Clicked, true, GetValue("hb", false)).ToolTipText = "Horizontal Balancing";
        }
        public void Menu_Clicked(object sender, EventArgs e)
        {
            RecordUndoEvent("Enabled Changed");
            // Items are told apart by their text. Any item not named "Roadlike" toggles the
            // horizontal flag.
            if (sender.ToString() == "Roadlike") SetValue("fito", !GetValue("fito", false));
            else SetValue("hb", !GetValue("hb", false));
            ExpireSolution(true);
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Rail", "C", "Curve as a sweep rail", GH_ParamAccess.item);
            pManager.AddNumberParameter("X", "X", "if using a custom section,it control the horizontal normalized position of the section , otherwise define the width of the default rectangle profile", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("Y", "Y", "if using a custom section,it control the vertical normalized position of the section , otherwise define the height of the default rectangle profile", GH_ParamAccess.item, 0.5);
            pManager.AddCurveParameter("Section", "S", "Optional profile for sweep", GH_ParamAccess.item);
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_BRepParam("Sweep", "S", "Created Sweep", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            GH_Curve section = new GH_Curve();
            double y = 0.0;
            double x = 0.0;
            GH_Curve railInput = new GH_Curve();
            da.GetData(0, ref railInput);
            da.GetData(1, ref x);
            da.GetData(2, ref y);
            bool hasSection = da.GetData(3, ref section);
            // The rail is duplicated so that the seam change and the sweep never alter the input
            // curve.
            Curve Rail = railInput.Value.DuplicateCurve();
            // Closed polyline rails get their seam moved to parameter 0.5. The start frame
            // computed next sits at that new seam.
            if (Rail.IsClosed && Rail.IsPolyline()) Rail.ChangeClosedCurveSeam(0.5);
            Brep[] brep = null;
            Plane frame;
            if (!GetValue("hb",false))
            {
                Rail.PerpendicularFrameAt(Rail.Domain.T0, out frame);
            }
            else
            {
                Vector3d tangent = Rail.TangentAtStart;
                // The side axis is the tangent crossed with world Z, so it is always horizontal.
                // The up axis lies in the vertical plane through the tangent. For a tangent of
                // (1,0,0), side is (0,-1,0) and up is (0,0,1).
                Vector3d side = Vector3d.CrossProduct(tangent, Vector3d.ZAxis);
                Vector3d up = Vector3d.CrossProduct(side, tangent);
                Point3d origin = Rail.PointAtStart;
                frame = new Plane(origin, side, up);
            }
            string sectionType = "External";
            string sweepType = "Edge";
            SweepOneRail sweeper = new SweepOneRail();
            // Both sweep tolerances are taken from the active Rhino document.
            sweeper.AngleToleranceRadians = RhinoDoc.ActiveDoc.ModelAngleToleranceRadians;
            // Closed rails are swept as closed sweeps, and open rails as open sweeps.
            sweeper.ClosedSweep = Rail.IsClosed;
            sweeper.MiterType = 1;
            sweeper.SweepTolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            if (GetValue("fito", false))
            {
                sweeper.SetToRoadlikeTop();
                sweepType = "Roadlike";
            }
            Curve Profile;
            if (hasSection)
            {
                Plane nplane = Plane.WorldXY;
                // Bounding-box PointAt takes normalized coordinates. X = 0.5 and Y = 0.5 pick the
                // centre of the section's footprint at its lowest Z, and this point is then
                // carried onto the rail's start.
                Point3d anchor = section.ClippingBox.PointAt(x, y, 0);
                nplane.Origin = anchor;
                // The world XY plane, moved to the anchor, is mapped onto the rail frame. The
                // section's XY orientation therefore becomes the frame's X and Y axes.
                Transform move = Transform.PlaneToPlane(nplane, frame);
                Profile = section.Value.DuplicateCurve();
                Profile.Transform(move);
            }
            else
            {
                sectionType = "Rectangle";
                // Without a section, X and Y are the full width and height of a rectangle centred
                // on the frame. The 0.5 defaults give a 0.5 × 0.5 square.
                Rectangle3d rectangle = new Rectangle3d(frame, new Interval(-x / 2.0, x / 2.0), new Interval(-y / 2.0, y / 2.0));
                Profile = rectangle.ToNurbsCurve();
            }
            brep = sweeper.PerformSweep(Rail, Profile);
            // Only the first Brep returned by the sweep is output.
            GH_Brep cbrep = new GH_Brep(brep[0]);
            Message = $"{sectionType}-{sweepType}";
            da.SetData(0,cbrep);
        }
    }
}
