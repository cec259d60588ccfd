/*
 * Canvas attributes for ExternalGraphMapper. They draw a brown 100-pixel box above the component
 * and overlay up to nine normalised graphs from the owner's Curvestack. The constructor
 * precomputes a ten-step colour ramp, and Render picks each graph's colour from it by the graph's
 * position in the stack.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel.Attributes;




namespace Heteroptera
{
    public class HetraMapAttributes : GH_ComponentAttributes
    {
        private const int GridSize = 50;
        private readonly List<Color> _cols = new List<Color>();
        public HetraMapAttributes(ExternalGraphMapper owner)
            : base(owner)
        {
            // Ramp step i moves i/10 of the way from NavajoWhite toward Brown. Step 0 is
            // NavajoWhite and step 9 is 90% toward Brown, so no entry reaches full Brown and the
            // lines stay distinct from the background.
            var dr = Color.NavajoWhite.R - Color.Brown.R;
            var dg = Color.NavajoWhite.G - Color.Brown.G;
            var db = Color.NavajoWhite.B - Color.Brown.B;
            for (var i = 0; i < 10d; i++)
            {
                var r = Color.NavajoWhite.R - (int)((i / 10d) * dr);
                var g = Color.NavajoWhite.G - (int)((i / 10d) * dg);
                var b = Color.NavajoWhite.B - (int)((i / 10d) * db);
                _cols.Add(Color.FromArgb(r,g,b));
            }
        }
        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);
            if (channel != GH_CanvasChannel.Wires)
                return;

            ExternalGraphMapper mapper = Owner as ExternalGraphMapper;
            if (mapper == null) return;

            int cx = (int)(Bounds.X + 0.5 * Bounds.Width);
            int cy = (int)(Bounds.Y - 60);

            var area = new Rectangle(cx - GridSize, cy - GridSize, 100, 100);
            graphics.FillRectangle(Brushes.Brown, area);

            GH_GraphicsUtil.Grid(graphics, area, 10);
            var pen = new Pen(Color.NavajoWhite, 2);
            // Shrinking the area by 3 pixels at the top and bottom keeps lines at heights 0 and 1
            // off the frame. The area is restored before the frame is drawn.
            area.Inflate(0,-3);
            var count = Math.Min(mapper.Curvestack.Count, 9);
            // Trace with three graphs: shade 3 draws graph 0 in ramp colour 2 and shade 1 draws
            // graph 2 in colour 0. The last graph is therefore the lightest and is drawn on top.
            for (var shade = count; shade > 0; shade--)
            {
                var graph = mapper.Curvestack[count-shade];
                pen.Color = _cols[shade-1];
                var path = new GraphicsPath();
                // Empty graphs are skipped because a path needs at least one point.
                if (graph.Count <= 0) continue;
                // Y is subtracted from the bottom edge because canvas Y grows downward.
                var canvasPoints = graph.Select(i => new PointF((float)(area.Left + i.X * area.Width),
                                        (float)(area.Bottom - i.Y * area.Height))).ToArray();
                path.AddLines(canvasPoints);
                graphics.DrawPath(pen,path);
                path.Dispose();
            }

            pen = new Pen(Color.Maroon, 3);
            area.Inflate(0, 3);
            graphics.DrawRectangle(pen, area);
            pen.Dispose();
        }
    }
}
