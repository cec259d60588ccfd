/*
 * Draws a component as a fixed 125×100 panel with a small built-in network picture: ten preset
 * node points joined by ten preset edges. Layout snaps the pivot, sizes the panel, places the
 * parameters around it and shifts the preset points into canvas space. Render uses those shifted
 * points during the Objects pass and defers all other channels to the base class.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;

namespace Heteroptera
{
    public class TopoAnaAtt : GH_ComponentAttributes
    {
        /// <summary>
        /// Diameter of each drawn node dot.
        /// </summary>
        private readonly float dia = 5;
        private readonly Pen pen = new Pen(GH_GraphicsUtil.ColourARGB(30, 30, 30), 1.3f);
        private Pen penr = new Pen(Color.Black, 3) { LineJoin = LineJoin.Round };
        private List<PointF> placedNodes = new List<PointF>();

        /// <summary>
        /// Node positions relative to the panel's top-left corner. Layout adds the panel origin to
        /// each one.
        /// </summary>
        private readonly PointF[] nodes =
        {
            new PointF(53, 14),
            new PointF(53, 47),
            new PointF(60, 52),
            new PointF(79, 64),
            new PointF(73, 47),
            new PointF(109, 34),
            new PointF(16, 37),
            new PointF(31, 62),
            new PointF(60, 75),
            new PointF(79, 85)
        };

        /// <summary>
        /// Read as consecutive index pairs into the nodes array, so twenty entries give ten edges,
        /// such as 0–1 and 1–2. Every index must stay below the node count.
        /// </summary>
        private readonly int[] edges =
        {
            0, 1, 1, 2, 2,
            3, 2, 4, 3, 4,
            4, 5, 1, 6, 1,
            7, 7, 8, 3, 9
        };

        public TopoAnaAtt(NetworkAnalyzeTopology owner) : base(owner) {}

        protected override void Layout()
        {
            // Rounds the pivot to whole units so the panel and its lines line up with the pixel
            // grid.
            Pivot = (PointF)GH_Convert.ToPoint(Pivot);
            var x = Pivot.X;
            var y = Pivot.Y;
            var w = 125;
            int h = 100;
            m_innerBounds = new RectangleF(x, y, w, h);
            LayoutInputParams(Owner, m_innerBounds);
            LayoutOutputParams(Owner, m_innerBounds);
            Bounds = LayoutBounds(Owner, m_innerBounds);
            var offset = new SizeF(m_innerBounds.X, m_innerBounds.Y);
            // Rebuilt on every layout, so the picture follows the component when it moves.
            placedNodes = new List<PointF>();
            foreach (var i in nodes) placedNodes.Add(PointF.Add(i, offset));
        }

        private RectangleF box(PointF p) { return new RectangleF(p.X - dia/2, p.Y - dia/2, dia, dia); }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            if (channel != GH_CanvasChannel.Objects) { base.Render(canvas, graphics, channel); return; }
            RenderComponentCapsule(canvas, graphics, true, false, false, true, true, true);
            var bbox = GH_Convert.ToRectangle(m_innerBounds);
            graphics.FillRectangle(Brushes.WhiteSmoke, bbox);
            // The network and shadow are drawn only when the zoom fade value is above 0. A white
            // wash with alpha 255 minus that value then fades them out as the canvas zooms away,
            // and at 255 no wash is drawn.
            if (GH_Canvas.ZoomFadeLow > 0)
            {
                for (int i = 0; i < edges.Length; i+=2) graphics.DrawLine(pen, placedNodes[edges[i]], placedNodes[edges[i + 1]]);
                for (int i = 0; i < placedNodes.Count; i++)
                {
                    var p = placedNodes[i];
                    var dot = box(p);
                    graphics.FillEllipse(Brushes.White, dot);
                    graphics.DrawEllipse(pen, dot);
                }
                GH_GraphicsUtil.ShadowRectangle(graphics, bbox, 7, 40);
            }
            if (GH_Canvas.ZoomFadeLow < 255)
            {
                var b = new SolidBrush(Color.FromArgb(255 - GH_Canvas.ZoomFadeLow, Color.White));
                graphics.FillRectangle(b, bbox);
                b.Dispose();
            }
            graphics.DrawRectangle(Pens.Black, bbox);
        }
    }
}
