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
        private readonly float dia = 5;
        private readonly Pen pen = new Pen(GH_GraphicsUtil.ColourARGB(30, 30, 30), 1.3f);
        private Pen penr = new Pen(Color.Black, 3) { LineJoin = LineJoin.Round };
        private List<PointF> ps = new List<PointF>();

        private readonly PointF[] pset =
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

        private readonly int[] tn =
        {
            0, 1, 1, 2, 2,
            3, 2, 4, 3, 4,
            4, 5, 1, 6, 1,
            7, 7, 8, 3, 9
        };

        public TopoAnaAtt(NetworkAnalyzeTopology owner) : base(owner) {}

        protected override void Layout()
        {
            Pivot = (PointF)GH_Convert.ToPoint(Pivot);
            var x = ((double) Pivot.X);
            var y = ((double) Pivot.Y);
            var w = 125;
            int h = 100;
            m_innerBounds = new RectangleF((float) x, (float) y, (float) w, (float) h);
            LayoutInputParams(Owner, m_innerBounds);
            LayoutOutputParams(Owner, m_innerBounds);
            Bounds = LayoutBounds(Owner, m_innerBounds);
            var op = new SizeF(m_innerBounds.X, m_innerBounds.Y);
            ps = new List<PointF>();
            foreach (var i in pset) ps.Add(PointF.Add(i, op));
        }

        private RectangleF box(PointF p) { return new RectangleF(p.X - dia/2, p.Y - dia/2, dia, dia); }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            if (channel != GH_CanvasChannel.Objects) { base.Render(canvas, graphics, channel); return; }
            RenderComponentCapsule(canvas, graphics, true, false, false, true, true, true);
            var bbox = GH_Convert.ToRectangle(m_innerBounds);
            graphics.FillRectangle(Brushes.WhiteSmoke, bbox);
            if (GH_Canvas.ZoomFadeLow > 0)
            {
                for (int i = 0; i < tn.Length; i+=2) graphics.DrawLine(pen, ps[tn[i]], ps[tn[i + 1]]);
                for (int i = 0; i < ps.Count; i++)
                {
                    var p = ps[i];
                    var domain = box(p);
                    graphics.FillEllipse(Brushes.White, domain);
                    graphics.DrawEllipse(pen, domain);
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
