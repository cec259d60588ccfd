/*
 * Builds a plane from a line, with the line's start as origin and its direction as a chosen plane
 * axis (X, Y, Z or their negatives). A second direction is taken horizontally, perpendicular to
 * the line. The axis choice decides how the two directions map onto the plane.
 */
using System;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Heteroptera.Properties;
using Grasshopper.Kernel.Parameters;

namespace Heteroptera
{
    public class Geometry_PlaneLine : GH_Component
    {
        /// <summary>
        /// Indexed by the axis input, 0 to 5, and also shown as the component message.
        /// </summary>
        private string[] Names = new string[] { "X", "Y", "Z", "-X", "-Y", "-Z" };

        public Geometry_PlaneLine() : base("Plane By Line", "LinePlane", "Create a plane by a line az its axis",
            Resources.HeteroTitle, Resources.GeoSub)
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddLineParameter("Line", "L", "Line as axis", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Axis", "A", "The axis as which the Line is suposed to be.", GH_ParamAccess.item, 0);
            Param_Integer axisParam = (pManager[1] as Param_Integer);
            for (int i = 0; i < 6; i++) axisParam.AddNamedValue(Names[i], i);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_PlaneParam("Plane", "P", "Result Plane");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Line iLine = new Line();
            DA.GetData(0, ref iLine);
            int axis = 0;
            DA.GetData(1, ref axis);
            // Axis values outside 0 to 5 produce no output.
            if (axis < 0 || axis > 5) return;
            Message = Names[axis];
            Vector3d X = iLine.To - iLine.From;
            // World Z crossed with the line gives a horizontal perpendicular: a line along (1,0,0)
            // yields Y = (0,1,0). For a vertical line the cross product is tiny, so any
            // perpendicular is used instead.
            Vector3d Y = Vector3d.CrossProduct(Vector3d.ZAxis, X);
            if (Y.IsTiny()) Y.PerpendicularTo(X);
            Plane oPlane = new Plane();
            switch (axis)
            {
                case 0: oPlane = new Plane( iLine.From, X, Y); break;
                // Cases 1 and 4 make the line the plane's Y or −Y axis. Cases 2 and 5 pass it as
                // the normal, so it becomes Z or −Z.
                case 1: oPlane = new Plane(iLine.From, -Y, X); break;
                case 2: oPlane = new Plane( iLine.From, X); break;
                case 3: oPlane = new Plane( iLine.From, -X, -Y); break;
                case 4: oPlane = new Plane( iLine.From, Y, -X); break;
                case 5: oPlane = new Plane( iLine.From, -X); break;
            }
            DA.SetData(0, oPlane);
        }
        protected override System.Drawing.Bitmap Icon => Resources.LinePlane;
        public override Guid ComponentGuid => new Guid("64c15bf2-be0a-43b6-9798-b8e32a335d13");
    }
}
