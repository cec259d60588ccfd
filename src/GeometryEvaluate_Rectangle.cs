/*
 * Returns the point at normalized (u, v) on a rectangle. Each parameter is mapped through the
 * rectangle's X or Y interval into a local plane coordinate, and that coordinate is then evaluated
 * on the rectangle's plane.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Rhino.Geometry;
namespace Heteroptera
{
    public class GeometryEvaluateRect : GH_Component
    {
        public GeometryEvaluateRect() : base("Evaluate Rect", "EvalRect", "Evaluate a rectangle at normalized{uv} parameter", Properties.Resources.HeteroTitle, Properties.Resources.GeoSub)
        { }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.R_Eval;
        public override GH_Exposure Exposure => HExposure.EXP_ForStuff;
        public override Guid ComponentGuid => new Guid("{d1263d7a-dde0-45e0-a11a-01122cda5808}");

        public override void CreateAttributes()
        {
            m_attributes = new AttMagicStyleAttribute(this);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The default is a 10 by 6 rectangle on WorldXY, so an unconnected component still
            // produces a point.
            pManager.AddRectangleParameter("Rectangle", "R", "Domain of the grid", GH_ParamAccess.item, new Rectangle3d(Plane.WorldXY, 10, 6));
            pManager.AddNumberParameter("U", "U", "U Coordinate to evaluate", GH_ParamAccess.item, .5);
            pManager.AddNumberParameter("V", "V", "V Coordinate to evaluate", GH_ParamAccess.item, .5);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "Point at normalized{uv}", GH_ParamAccess.item);

        }

        protected override void SolveInstance(IGH_DataAccess da)
        {

            Rectangle3d rectangle = new Rectangle3d();

            double u = 0, v = 0;
            da.GetData(0, ref rectangle);
            da.GetData(1, ref u);
            da.GetData(2, ref v);


            Plane p = rectangle.Plane;


            // Interval.ParameterAt maps t to T0 + t·(T1 − T0). For the default 10 by 6 rectangle
            // with u = v = 0.5 this gives local (5, 3), which is world point (5, 3, 0). Values
            // outside 0..1 land outside the rectangle.
            da.SetData(0, p.PointAt(rectangle.X.ParameterAt(u), rectangle.Y.ParameterAt(v)));
        }
    }
}
