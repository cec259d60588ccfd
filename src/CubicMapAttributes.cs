/*
 * Draws a 100-pixel preview box above a CubicMapper component on the canvas, with one curve per
 * value in the owner's Factors. It draws only on the Wires channel, after the base component has
 * rendered. When Bipolarity is false, each factor becomes an arc from CubicMapper.CreateArc that
 * is mirrored, scaled and moved into the box. When it is true, an S-shaped spline is built from
 * four hand-placed points instead. Each curve gets a translucent fill and a maroon stroke, and the
 * box outline is drawn last so it sits on top.
 */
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
        /// <summary>
        /// Alpha 50 of 255 keeps the fill translucent, so the grid and overlapping curves stay
        /// visible through it.
        /// </summary>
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

            CubicMapper mapper = Owner as CubicMapper;
            if (mapper == null) return;

          // cx is the component's horizontal centre. cy sits 60 pixels above its top edge, so the
          // box spanning cy-50 to cy+50 ends 10 pixels above the component.
          int cx = (int) (Bounds.X + 0.5*Bounds.Width);
          int cy = (int)(Bounds.Y  - 60);

            Rectangle area = new Rectangle(cx - GridSize, cy - GridSize, 100, 100);
            graphics.FillRectangle(Brushes.Gray, area);
            GH_GraphicsUtil.Grid(graphics, area, 10);
            float left = area.Left;
            float bottom = area.Bottom;
            float side = 100;
            foreach (double factor in mapper.Factors)
            {
                GraphicsPath graphicsPath = new GraphicsPath();
                graphicsPath.StartFigure();
               
                if (mapper.Bipolarity == false)
                {
                   // 2*factor-1 sends factor 0 to -1, 0.5 to 0 and 1 to 1 before the arc is built.
                   Arc arc  = CubicMapper.CreateArc(2 * factor - 1 );
                   // Mirroring in the world ZX plane negates Y, because canvas Y grows downward;
                   // without it the arc would open toward the bottom of the box.
                   arc.Transform(Transform.Mirror(Plane.WorldZX));
                arc.Transform(Transform.Scale(Point3d.Origin, side));
                   arc.Transform(Transform.Translation(area.Left,area.Bottom,0));
                     // The arc is rebuilt in the path from its start point, end point and start
                     // tangent, after the three transforms have placed it in pixel space.
                     GH_GraphicsUtil.AppendArc(arc.StartPoint, arc.EndPoint, arc.TangentAt(arc.StartAngle), graphicsPath);
                                                              graphics.DrawPath(arcPen, graphicsPath);
                    // The line down the right edge is added after the stroke, so it is not
                    // outlined; it only lets the fill close the region between the curve and that
                    // edge.
                    graphicsPath.AddLine(left + side, bottom - side, left + side, bottom);
                    graphics.FillPath(arcBrush, graphicsPath);
                }
                else if (mapper.Bipolarity == true)
                {
                   var fillPath = new GraphicsPath();
                   fillPath.StartFigure();

                   var curvePoints = new List<PointF>();
                   var fillPoints = new List<PointF>();

                   // run and rise always sum to 46 pixels. Factor 0 gives run 12 and rise 34,
                   // factor 0.5 gives 23 and 23, and factor 1 gives 34 and 12.
                   float factorScale = 0.22f;
                   float margin = 0.12f;
                   float scaledFactor = (float)factor * factorScale;
                   float run = (scaledFactor + margin)*side;
                   
                   float rise = ((factorScale - scaledFactor + margin) * side);
                   // margin/4 is a fraction of a pixel, so fillEdgeY is effectively run pixels
                   // above the bottom edge.
                   float fillEdgeY = bottom - margin / 4 - run;
                   fillPoints.Add(new PointF(left, fillEdgeY));
                   fillPoints.Add(new PointF(left + side / 2, bottom - rise - margin / 4));
                   fillPoints.Add(new PointF(left + side, fillEdgeY));
                  // The four points run from the bottom-left to the top-right corner, and the two
                  // inner points mirror each other through the box centre. A tension of 0.5 yields
                  // a symmetric S.
                  curvePoints.Add( new PointF(left, bottom));
                curvePoints.Add(new PointF(left + run, bottom- rise));
                  curvePoints.Add(new PointF(left + side - run, bottom-side + rise));
                  curvePoints.Add(new PointF(left + side, bottom - side));
                  graphicsPath.AddCurve(curvePoints.ToArray(), 0.5f);
                    // The fill region goes up the left edge to fillEdgeY, follows a softer curve
                    // through the box's middle column and comes down the right edge. It is built
                    // in a separate path so it does not disturb the stroked curve.
                    fillPath.AddLine(left, bottom,
                        left, fillEdgeY);
                    fillPath.AddCurve(fillPoints.ToArray(), 0.65f);
                    fillPath.AddLine(left + side, fillEdgeY,
                        left + side, bottom);
                    graphics.FillPath(arcBrush, fillPath);
                    fillPath.Dispose();
                    graphics.DrawPath(arcPen, graphicsPath);
                }
                graphicsPath.Dispose();
            }
            graphics.DrawRectangle(arcPen, area);
        }
    }
}
