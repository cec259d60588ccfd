/*
 * Sweeps a required section curve along a rail and outputs every Brep the sweep returns. The base
 * point, together with the world XY axes, defines where the section attaches. That point and those
 * axes are mapped onto the rail's start frame. As in the quick sweep, "Roadlike" and "Horizontal"
 * menu flags are stored in the component's value table and read during the solve. They select the
 * sweep mode and how the start frame is built.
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
    public class HetrosweepP : GH_Component
    {
        public HetrosweepP() : base("Sweep (Anchor)", "SweepA", "Quick section sweep with anchor\nYou can Right click on the component's icon and either impose \"RoadLike\" mode, or use \"Horizontal\" balancing", Properties.Resources.HeteroTitle, Properties.Resources.GeoSub) { Message = "Put some curves in C"; }
        public override GH_Exposure Exposure { get { return HExposure.EXP_sweeps; } }
        protected override Bitmap Icon => global::Heteroptera.Properties.Resources.c_Profile_Sweeper2;
        public override Guid ComponentGuid => new Guid("{A99D89CD-3491-4468-BED6-E2097C4B82D2}");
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
            pManager.AddCurveParameter("Section", "S", "Optional profile for sweep", GH_ParamAccess.item);
            pManager.AddPointParameter("Point", "P", "Base Point", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_BRepParam("Sweep", "S", "Created Sweep",GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            GH_Curve section = new GH_Curve();
            GH_Curve railInput = new GH_Curve();
            Point3d aPoint = new Point3d();
            da.GetData(0, ref railInput);
            da.GetData(2, ref aPoint);
            da.GetData(1, ref section);
            // The section and the rail are both duplicated, so the transform and the seam change
            // never modify the inputs.
            Curve Custom = section.Value.DuplicateCurve();
            Curve Rail = railInput.Value.DuplicateCurve();
            // Closed polyline rails get their seam moved to parameter 0.5, and the start frame
            // below is taken there.
            if (Rail.IsClosed && Rail.IsPolyline()) Rail.ChangeClosedCurveSeam(0.5);
            Plane frame;
            if (!GetValue("hb", false))
            {
                Rail.PerpendicularFrameAt(Rail.Domain.T0, out frame);
            }
            else
            {
                Vector3d tangent = Rail.TangentAtStart;
                // The side axis is the tangent crossed with world Z, so it stays horizontal, and
                // up lies in the vertical plane through the tangent. For a tangent of (1,0,0),
                // this gives side (0,-1,0) and up (0,0,1).
                Vector3d side = Vector3d.CrossProduct(tangent, Vector3d.ZAxis);
                Vector3d up = Vector3d.CrossProduct(side, tangent);
                Point3d origin = Rail.PointAtStart;
                frame = new Plane(origin, side, up);
            }
            // A section is always supplied here, so the message always begins with "External".
            string sectionType = "External";
            string sweepType = "Edge";
            SweepOneRail sweeper = new SweepOneRail();
            sweeper.AngleToleranceRadians = RhinoDoc.ActiveDoc.ModelAngleToleranceRadians;
            sweeper.ClosedSweep = Rail.IsClosed;
            sweeper.MiterType = 1;
            sweeper.SweepTolerance = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            if (GetValue("fito", false))
            {
                sweeper.SetToRoadlikeTop();
                sweepType = "Roadlike";
            }
            Plane nplane = Plane.WorldXY;
            // The base point becomes the origin of a world-aligned plane. After the transform,
            // that point sits on the rail's start, and the section's world X and Y follow the
            // frame's axes.
            nplane.Origin = aPoint;
            Transform move = Transform.PlaneToPlane(nplane, frame);
            Custom.Transform(move);
            Brep[] brep = sweeper.PerformSweep(Rail, Custom);
            Message = $"{sectionType}-{sweepType}";
            // Unlike the quick sweep, every Brep from the sweep is output as a list.
            da.SetDataList(0,brep);
        }
    }
}
