using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Attributes;

using Rhino.Geometry;

namespace Heteroptera
{
    public class CubicMapAttributes : GH_ComponentAttributes
    {
        Pen arcPen = new Pen(Color.Maroon, 2);
        Brush arcBrush;
        const int GridSize = 50;
        readonly Color filler = Color.FromArgb(50,50,10,10);
        public CubicMapAttributes(CubicMapper owner)
            : base(owner)
        {
            arcPen = new Pen(Color.Maroon, 2);
            arcBrush = new SolidBrush(filler);
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);
            if (channel != GH_CanvasChannel.Wires)
                return;

            CubicMapper cubi = Owner as CubicMapper;
            if (cubi == null) return;

          int cx = (int) (Bounds.X + 0.5*Bounds.Width);
          int cy = (int)(Bounds.Y  - 60);

            Rectangle areac = new Rectangle(cx - GridSize, cy - GridSize, 100, 100);
            graphics.FillRectangle(Brushes.Gray, areac);
            GH_GraphicsUtil.Grid(graphics, areac, 10);
            float cxx = (float)areac.Left;
            float cyy = (float)areac.Bottom;
            float dmz = 100;
            foreach (double boost in cubi.Factors)
            {
                GraphicsPath graphicsPath = new GraphicsPath();
                graphicsPath.StartFigure();
               
                if (cubi.Bipolarity == false)
                {
                   Arc arco  = CubicMapper.CreateArc(2 * boost - 1 );
                   arco.Transform(Transform.Mirror(Plane.WorldZX));
                arco.Transform(Transform.Scale(Point3d.Origin, dmz));
                   arco.Transform(Transform.Translation(areac.Left,areac.Bottom,0));
                     GH_GraphicsUtil.AppendArc(arco.StartPoint, arco.EndPoint, arco.TangentAt(arco.StartAngle), graphicsPath);
                                                              graphics.DrawPath(arcPen, graphicsPath);
                    graphicsPath.AddLine(cxx + dmz, cyy - dmz, cxx + dmz, cyy);
                    graphics.FillPath(arcBrush, graphicsPath);
                }
                else if (cubi.Bipolarity == true)
                {
                   var graphicsPath2 = new GraphicsPath();
                   graphicsPath2.StartFigure();

                   var polypoints = new List<PointF>();
                   var polypoints2 = new List<PointF>();

                   float dmz25 = 0.22f;
                   float part = 0.12f;
                   float boost_half = (float)boost * dmz25;
                   float dif25 = (boost_half + part)*dmz;
                   
                   float difs = ((dmz25 - boost_half + part) * dmz);
                   float funnyplace = cyy - part / 4 - dif25;
                   polypoints2.Add(new PointF(cxx, funnyplace));
                   polypoints2.Add(new PointF(cxx + dmz / 2, cyy - difs - part / 4));
                   polypoints2.Add(new PointF(cxx + dmz, funnyplace));
                  polypoints.Add( new PointF(cxx, cyy));
                polypoints.Add(new PointF(cxx + dif25, cyy- difs));
                  polypoints.Add(new PointF(+cxx + dmz - dif25, cyy-dmz + difs));
                  polypoints.Add(new PointF(cxx + dmz, cyy - dmz));
                  graphicsPath.AddCurve(polypoints.ToArray(), 0.5f);
                    graphicsPath2.AddLine(cxx, cyy,
                        cxx, funnyplace);
                    graphicsPath2.AddCurve(polypoints2.ToArray(), 0.65f);
                    graphicsPath2.AddLine(cxx + dmz, funnyplace,
                        cxx + dmz, cyy);
                    graphics.FillPath(arcBrush, graphicsPath2);
                    graphicsPath2.Dispose();
                    graphics.DrawPath(arcPen, graphicsPath);
                }
                graphicsPath.Dispose();
            }
            graphics.DrawRectangle(arcPen, areac);
        }
    }
}
