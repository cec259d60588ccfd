/*
 * Draws the owning Topologymap as a read-only circle diagram with no mouse handling. The owner
 * supplies the node count, the diagram size, the arcs and the straight connections. Layout puts
 * numbered node dots on the outline itself, stacks the input grips on the left and, only when the
 * owner enables outputs, the output grips on the right. Render draws the owner's arcs offset to
 * the component centre and its straight links between the cached node centres, then the node dots
 * and grips. Zoomed out, it reduces the grips to grey dots.
 */
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using static Heteroptera.netCore;
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Drawing.Drawing2D;

namespace Heteroptera
{
    internal class AttTopomap : GH_ComponentAttributes
    {
        /// <summary>
        /// Size of every input and output grip; its height also sets how far the stacks are shifted
        /// up to centre them.
        /// </summary>
        public static readonly SizeF size = new SizeF(40, 14);
        public static readonly float textLineGap = 20;
        private const float NodeSize = 10f;
        private readonly Topologymap comp;
        protected readonly float Mingrip;
        private readonly Pen _pen = new Pen(Brushes.Black, 2);
        private readonly StringFormat stringFormatIn = new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center };
        private readonly StringFormat stringFormatOut = new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center };

        private int _nodeCount;
        private List<PointF> _nodes;
        private List<RectangleF> _nodrects;
        // off set 
        private List<SizeF> _offsets;
        public bool FillBack;
        public bool ShowIcon;

        public AttTopomap(GH_Component owner)
            : base(owner)
        {
            ShowIcon = true;
            FillBack = true;
            Mingrip = NodeSize;
            comp = Owner as Topologymap;
        }


        protected override void Layout()
        {
            _nodeCount = comp.NodeCount;

            float dia = (float)comp.DiagramSize;
            Bounds = new RectangleF(Pivot.X - dia / 2, Pivot.Y - dia / 2, dia, dia);

            float middleY = Bounds.Top + Bounds.Height / 2;
            // Each stack is shifted up by half of count × 14 but advances 20 per item, so it is
            // not exactly centred. Three inputs sit at middle −21, −1 and +19.
            float inputY = middleY - Owner.Params.Input.Count * size.Height / 2;
            float outputY = middleY - Owner.Params.Output.Count * size.Height / 2;
            foreach (var ipara in Owner.Params.Input)
            {
                // Input grips start 70 px left of the bounds and are 40 px wide, so they end 30 px
                // before the circle's box.
                ipara.Attributes.Pivot = new PointF(Bounds.Left - 7 * 10, inputY);
                ipara.Attributes.Bounds = new RectangleF(ipara.Attributes.Pivot, size);
                inputY += textLineGap;
            }


            double angleStep;
            float radius;
            // With fewer than two nodes, nothing below runs, so the node lists and output grips
            // keep their previous layout.
            if (_nodeCount < 2) return;
            angleStep = (2 * Math.PI) / _nodeCount;
            // Nodes sit on the drawn outline, at half of DiagramSize from the centre.
            radius = Bounds.Width / 2;
            _nodrects = new List<RectangleF>();
            _nodes = new List<PointF>();
            _offsets = new List<SizeF>();
            for (var i = 0; i < _nodeCount; i++)
            {
                var x = (float)Math.Cos(i * angleStep);
                // The negated sine places indices counterclockwise on screen, starting at the
                // right.
                var y = (float)(-Math.Sin(i * angleStep));
                _offsets.Add(new SizeF(x, y));
                PointF node = PointF.Add(Pivot, new SizeF(x * radius, y * radius));
                _nodes.Add(node);
                // The 5 is half of NodeSize, which centres each 10 px square on its node.
                _nodrects.Add(new RectangleF(node.X - 5, node.Y - 5, NodeSize, NodeSize));
            }
            // Output grips are laid out only when the owner enables outputs; Render checks the
            // same flag before drawing them.
            if (!comp.EnableOutputs) return;
            foreach (var opara in Owner.Params.Output)
            {

                opara.Attributes.Pivot = new PointF(Bounds.Right + 20, outputY);
                opara.Attributes.Bounds = new RectangleF(opara.Attributes.Pivot, size);
                outputY += textLineGap;


            }

        }



        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            if (channel != GH_CanvasChannel.Objects)
            {
                base.Render(canvas, graphics, channel);
                return;
            }

            SizeF charactersize = graphics.MeasureString("00", GH_FontServer.ConsoleSmall);

            graphics.DrawEllipse(_pen, Bounds);

            // Node dots, arcs, connections and the hidden and locked marks need at least two
            // nodes; the grip names further down are drawn in any case.
            if (_nodeCount >= 2)
            {
                if (Owner.Hidden)
                {
                    RectangleF bounds = Bounds;
                    bounds.Inflate(15, 15);
                    canvas.Graphics.FillEllipse(new SolidBrush(Color.FromArgb(30, 0, 0, 0)), bounds);
                }

                if (Owner.Locked)
                {
                    graphics.DrawLine(new Pen(Color.DarkRed, 2), Bounds.Location,
                        new PointF(Bounds.X + Bounds.Width, Bounds.Y + Bounds.Height));
                }


                int idx = 0;

                foreach (var arc in comp.CanvasArcs)
                {
                    var arcRect = arc.Rect;
                    // Arc rectangles are given relative to the component centre, so they are
                    // shifted by the pivot.
                    arcRect.Offset(Pivot);
                    graphics.DrawArc(Pens.DarkSlateGray, arcRect, arc.Start, arc.Sweep);

                }


                // A and B index into _nodes.
                foreach (var connection in comp.Straights)
                    graphics.DrawLine(Pens.DarkSlateGray, _nodes[connection.A], _nodes[connection.B]);




                // Zoomed out, only grey dots are drawn at the grips, and the returns skip node
                // dots, labels and grip names.
                if ((GH_Canvas.ZoomFadeLow <= 0))
                {
                    foreach (var ipara in Owner.Params.Input)
                    {
                        RectangleF rec = ipara.Attributes.Bounds;
                        rec.Width = rec.Height;
                        graphics.FillEllipse(Brushes.Gray, rec);


                    }

                    if (!comp.EnableOutputs) return;
                    foreach (var opara in Owner.Params.Output)
                    {
                        RectangleF rec = opara.Attributes.Bounds;
                        rec.Width = rec.Height;

                        // Puts the dot just past the right end of the 40 px grip box, near where
                        // the full view draws the output circle.
                        rec.X = rec.X + size.Width;

                        graphics.FillEllipse(Brushes.Gray, rec);


                    }

                    return;
                }


                for (var i = 0; i < _nodrects.Count; i++)
                {
                    RectangleF rect = _nodrects[i];

                    graphics.FillEllipse(Brushes.Gainsboro, rect);

                    graphics.DrawEllipse(Pens.Black, rect);
                    SizeF offset = _offsets[i];

                    // Pushes the label out by half of NodeSize plus half the label width, then
                    // centres it. For node 0, the text starts 5 px right of the node centre.
                    offset = new SizeF(offset.Width * (NodeSize + charactersize.Width) / 2 - charactersize.Width / 2,
                        offset.Height * (NodeSize + charactersize.Width) / 2 - charactersize.Height / 2);

                    PointF textPoint = PointF.Add(_nodes[i], offset);

                    graphics.DrawString((idx++).ToString("00"), GH_FontServer.ConsoleSmall, Brushes.DimGray, textPoint);

                }
            }


            foreach (var ipara in Owner.Params.Input)
            {
                RectangleF rec = ipara.Attributes.Bounds;
                // The name starts 8 px inside the grip box, left-aligned and vertically centred.
                rec.X += 8;

                graphics.DrawString(ipara.Name, GH_FontServer.Standard, Brushes.Black, rec, stringFormatIn);

                rec.Width = rec.Height;
                // After shrinking by 3 px per side the circle is 8 px wide; moving it 15 px left
                // spans it from 4 px left of the grip box to 4 px inside it.
                rec.Inflate(-3, -3);
                rec.X -= 15;
                graphics.FillEllipse(Brushes.White, rec);
                graphics.DrawEllipse(_pen, rec);

            }

            if (!comp.EnableOutputs) return;
            foreach (var opara in Owner.Params.Output)
            {
                RectangleF rec = opara.Attributes.Bounds;

                graphics.DrawString(opara.Name, GH_FontServer.Standard, Brushes.Black, rec, stringFormatOut);

                rec.Width = rec.Height;
                rec.Inflate(-3, -3);
                // Places the 8 px circle starting 3 px past the right end of the grip box, after
                // the right-aligned name.
                rec.X = rec.X + size.Width;
                graphics.FillEllipse(Brushes.White, rec);
                graphics.DrawEllipse(_pen, rec);
            }
        }
    }
}
