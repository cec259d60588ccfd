/*
 * Traces a path through a field from a start point and outputs it as one curve. The starting
 * position is repeatedly moved by the field's tensor at that point, scaled by a charge factor. The
 * visited points then become either a polyline or a smooth curve. The curve style is stored as a
 * "Curvy" flag through the right-click menu, and BeforeSolveInstance loads it into a field before
 * each solve.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Heteroptera
{
    public class Geometry_F_Traverse : GH_Component
    {
        public Geometry_F_Traverse() : base ("Field Traveler", "Traveler", "Creates the traverse path on a field from a source point", Properties.Resources.HeteroTitle, Properties.Resources.GeoSub) { }

        private bool IsCurvy;
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalMenuItems(menu);
            bool isCurvy = GetValue("Curvy", true);
            Menu_AppendItem(menu, "Polyline Curve", Menu_CurveTypeClicked, true, !isCurvy);
            Menu_AppendItem(menu, "Smooth Curve", Menu_CurveTypeClicked, true, isCurvy);
        }
        private void Menu_CurveTypeClicked(object sender, EventArgs e)
        {
            RecordUndoEvent("Curve/Polyline");
            // Only the "Smooth Curve" item's text starts with "S", so that item sets Curvy to true
            // and "Polyline Curve" sets it to false.
            SetValue("Curvy", sender.ToString().StartsWith("S"));
            ExpireSolution(true);
        }
        public override GH_Exposure Exposure { get { return HExposure.EXP_FieldUtility; } }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddFieldParameter("Field", "F", "Field as transformer", GH_ParamAccess.item);
            pManager.AddPointParameter("Point", "P", "Traverse starting point", GH_ParamAccess.item);
            pManager.AddNumberParameter("Charge", "C", "Effecting charge factor", GH_ParamAccess.item, 0.4);
            pManager.AddIntegerParameter("Iteration", "I", "Number of steps", GH_ParamAccess.item, 100);
            // Only the viewport preview of the start point input is hidden. The point is still
            // read normally.
            pManager.HideParameter(1);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_GeometryParam("Curve", "C", "", GH_ParamAccess.list);
        }

        protected override void BeforeSolveInstance()
        {
            IsCurvy = GetValue("Curvy", true);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int iterations = 0;
            double Charge = 0.5;
            Point3d startpoint = Point3d.Unset;
            GH_Field field = new GH_Field();
            DA.GetData("Charge", ref Charge);
            DA.GetData("Iteration", ref iterations);
            // Nothing is output when there are no steps or when the charge is zero. This check
            // runs before the field and point are read.
            if (iterations <= 0 || Charge == 0) return;
            DA.GetData("Point", ref startpoint);
            DA.GetData("Field", ref field);
            List<Point3d> points = new List<Point3d> { startpoint };
            for (int i = 0; i < iterations; i++)
            {
                // Each step is one explicit move along the field. With charge 0.4 and a tensor of
                // (1,0,0), the point advances 0.4 along X per step.
                startpoint += Charge * field.TensorAt(startpoint);
                // The list holds iterations + 1 points, because the start point is included. With
                // the default of 100 iterations, that is 101 points.
                points.Add(startpoint);
            }
            Polyline polyline = new Polyline(points);
            // Segments shorter than 0.001 are removed only from the polyline. The smooth curve
            // below is still built from the full, uncleaned point list.
            polyline.DeleteShortSegments(1e-3);
            // In smooth mode, the points become control points of a degree-3 curve. That curve
            // passes through the start point but generally not through the intermediate points.
            DA.SetData(0, IsCurvy ? Curve.CreateControlPointCurve(points, 3) : polyline.ToPolylineCurve());
        }
        protected override Bitmap Icon => global::Heteroptera.Properties.Resources.f_Traveler;

        public override Guid ComponentGuid => new Guid("dc3a2d9d-35cb-45e3-9e9d-40ff99aadb0c");
    }
}
