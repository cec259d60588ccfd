/*
 * Draws the owning TopologyEdit as a circle of numbered nodes and turns clicks into edits on that
 * owner. Layout caches the bounds, the input and output grip rectangles, each node's position and
 * hit square, and a central reset disc. Render and the mouse handlers only read those caches, so
 * Layout must have run with at least two nodes first. Two left clicks on nodes hand the owner a
 * pending connection from the first node to the second. A left double click on the reset disc
 * raises the owner's Reset flag. Both actions then expire the owner's solution so it recomputes
 * and the canvas redraws.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Heteroptera
{
    internal class AttTopoedit : GH_ComponentAttributes
    {
        /// <summary>
        /// Index of the node picked by the first click. It only matters while _waiting is true,
        /// when Render paints that node crimson and shades its branch.
        /// </summary>
        private int _clickIndex;
        private RectangleF _circlebound;
        private int _nodeCount;
        private List<PointF> _nodes;
        private List<RectangleF> _nodrects;
        /// <summary>
        /// Side of each square hit area, which shrinks as nodes are added: 8 nodes give 170/√16 =
        /// 42.5. Render draws every dot at NodeRadius whatever this is, so the clickable square is
        /// usually larger than the visible dot.
        /// </summary>
        private float _nodeSize;
        private List<SizeF> _offsets;
        private RectangleF _resetbound;
        /// <summary>
        /// True between the first and the second node click; each node click toggles it.
        /// </summary>
        private bool _waiting;
        private const float NodeRadius = 6;
        private readonly TopologyEdit _comp;
        protected readonly float Mingrip;
        private readonly Pen _pen = new Pen(Brushes.Black, 2);
        public bool FillBack;
        public bool ShowIcon;

        public AttTopoedit(GH_Component owner)
            : base(owner)
        {
            ShowIcon = true;
            FillBack = true;

            Mingrip = 10.0f;
            _comp = Owner as TopologyEdit;
        }

        protected override void Layout()
        {
            // TkComp.CreateAttributes()によって呼ばれるのではOutputの設定できてない
            // したがって、自分でCompのパラメーター.・Output＝...
            // するのが必要
            _nodeCount = _comp.NodeCount;
            // The 40 extra pixels are a 20 px margin on each side, so after the inset below the
            // drawn circle's diameter equals DiagramSize.
            float dia = _comp.DiagramSize + 40;
            Bounds = new RectangleF(Pivot.X - dia / 2, Pivot.Y - dia / 2, dia, dia);
            _circlebound = Bounds;
            _circlebound.Inflate(-20, -20);


            // Both grip stacks start 40 px above the vertical middle and step down 20 px per
            // parameter.
            float gripY = Bounds.Top + Bounds.Height / 2 - 40;
            var gap = 20;

            Size gripSize = new Size(6 * 10, 8);
            foreach (var ipara in Owner.Params.Input)
            {
                
                // Each pivot is 50 px left of the bounds and each grip is 60 px wide, so the input
                // grips end 10 px inside the bounds.
                ipara.Attributes.Pivot = new PointF(Bounds.Left -10*5, gripY);
                ipara.Attributes.Bounds = new RectangleF(ipara.Attributes.Pivot, gripSize);
                gripY += gap;
            }

            gripY = Bounds.Top + Bounds.Height / 2 - 40;
            foreach (var opara in Owner.Params.Output)
            {

                opara.Attributes.Pivot = new PointF(Bounds.Right, gripY);
                opara.Attributes.Bounds = new RectangleF(opara.Attributes.Pivot, gripSize);
                gripY += gap;
            }






            double angleStep;
            float radius;
            // With fewer than two nodes, the node lists and the reset disc are not rebuilt and
            // keep whatever the previous layout left.
            if (_nodeCount < 2) return;
            angleStep = (2 * Math.PI) / _nodeCount;
            radius = _circlebound.Width / 2;
            _nodrects = new List<RectangleF>();
            _nodes = new List<PointF>();
            _offsets = new List<SizeF>();
            _nodeSize = 170 / (float)Math.Sqrt(_nodeCount + 8);
            for (var i = 0; i < _nodeCount; i++)
            {
                var x = (float)Math.Cos(i * angleStep);
                // Negating the sine makes indices run counterclockwise on screen, where y grows
                // downward. With 4 nodes, node 0 is at the right, 1 at the top, 2 at the left and
                // 3 at the bottom.
                var y = (float)(-Math.Sin(i * angleStep));
                // Unit direction of each node from the centre; Render reuses it to push the node's
                // label outward.
                _offsets.Add(new SizeF(x, y));
                PointF node = PointF.Add(Pivot, new SizeF(x * radius, y * radius));
                _nodes.Add(node);
                _nodrects.Add(new RectangleF(node.X - _nodeSize / 2, node.Y - _nodeSize / 2, _nodeSize, _nodeSize));
            }

            // Reset disc centred on the pivot; RespondToMouseDoubleClick tests clicks against it.
            _resetbound = new RectangleF(Pivot.X - AttInterTopology.ResetSize / 2, Pivot.Y - AttInterTopology.ResetSize / 2, AttInterTopology.ResetSize, AttInterTopology.ResetSize);
        }



        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            // Only the Objects channel is custom drawn; every other channel is left to the base
            // class.
            if (channel != GH_CanvasChannel.Objects)
            {
                base.Render(canvas, graphics, channel);
                return;
            }

            // Measured width of a two-digit label, matching the "00" format used for node numbers
            // below.
            SizeF charactersize = graphics.MeasureString("00", GH_FontServer.ConsoleSmall);

            graphics.DrawEllipse(_pen, _circlebound);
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
            graphics.FillEllipse(AttInterTopology.Backbrush, _resetbound);
            graphics.DrawEllipse(Pens.DarkRed, _resetbound);
            // Each connection's A and B are used as node indices, so they must lie below the
            // current node count.
            foreach (var connection in _comp.Cons)
                graphics.DrawLine(Pens.DimGray, _nodes[connection.A], _nodes[connection.B]);

            // When zoomed out, only grey dots are drawn at the grips; nodes, labels and the reset
            // text are skipped.
            if ((GH_Canvas.ZoomFadeLow <= 0))
            {
                // draw input + outputs


                foreach (var ipara in Owner.Params.Input)
                {
                    RectangleF rec = ipara.Attributes.Bounds;
                    rec.Width = rec.Height;
                    rec.Inflate(3,3);
                    
                   
                    graphics.FillEllipse(Brushes.Gray, rec);
                }

                foreach (var opara in Owner.Params.Output)
                {
                    RectangleF rec = opara.Attributes.Bounds;
                    // Moves the square to the right end of the output grip, where the full-zoom
                    // render draws the output circle.
                    rec.Offset(rec.Width-rec.Height , 0);
                    rec.Width = rec.Height;
                    rec.Inflate(3, 3);
                    graphics.FillEllipse(Brushes.Gray, rec);
                }
                return;
            }
            
            
            // Inflating each hit square by this amount gives a dot of diameter 2 × NodeRadius =
            // 12, whatever _nodeSize is.
            float inflate = NodeRadius - _nodeSize / 2;
            for (var i = 0; i < _nodrects.Count; i++)
            {
                RectangleF rect = _nodrects[i];
                rect.Inflate(inflate, inflate);
                // While a first click is pending, nodes that the owner's PTopo.Branch returns for
                // the clicked index are shaded darker.
                graphics.FillEllipse((_waiting && _comp.PTopo.Branch(_clickIndex).Contains(i))
                        ? Brushes.SlateGray
                        : Brushes.Gainsboro,
                    rect);

                graphics.DrawEllipse(Pens.Black, rect);
                SizeF offset = _offsets[i];

                // Pushes the label outward by NodeRadius plus half its width, then shifts back by
                // half its size to centre it there. For node 0, with direction (1,0), the text
                // starts 6 px right of the node centre and is centred vertically.
                offset = new SizeF(offset.Width * (NodeRadius + charactersize.Width / 2) - charactersize.Width / 2,
                    offset.Height * (NodeRadius + charactersize.Width / 2) - charactersize.Height / 2);

                PointF textPoint = PointF.Add(_nodes[i], offset);
                graphics.DrawString((idx++).ToString("00"), GH_FontServer.ConsoleSmall, Brushes.DimGray, textPoint);
            }

            // One pixel less, so the selected node is drawn on top as a crimson dot of diameter
            // 10.
            inflate -= 1;
            if (_waiting)
            {
                RectangleF rect = _nodrects[_clickIndex];
                rect.Inflate(inflate, inflate);
                graphics.FillEllipse(Brushes.Crimson, rect);
                graphics.DrawEllipse(new Pen(Color.Black, 2), rect);
            }


            graphics.DrawString("RS", GH_FontServer.Small, Brushes.Brown, _resetbound,
                new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });


            foreach (var ipara in Owner.Params.Input)
            {
                RectangleF rec = ipara.Attributes.Bounds;
                rec.Width = rec.Height;
                graphics.FillEllipse(Brushes.White, rec);
                graphics.DrawEllipse(_pen, rec);

                // Places the name 10 px right of the circle's left edge and 3 px higher.
                rec.Offset(10, -3);
                graphics.DrawString(ipara.Name, GH_FontServer.Standard, Brushes.Black, rec.Location);
            }

            foreach (var opara in Owner.Params.Output)
            {
                RectangleF rec = opara.Attributes.Bounds;

                SizeF size = graphics.MeasureString(opara.Name, GH_FontServer.Standard);
                PointF pti = rec.Location;
                // Right-aligns the name so it ends 5 px before the output circle at the grip's
                // right end, and lifts it 5 px.
                pti.X += rec.Width - size.Width - rec.Height-5;
                pti.Y -= 5;

                graphics.DrawString(opara.Name, GH_FontServer.Standard, Brushes.Black, pti);


                rec.Offset(rec.Width - rec.Height, 0);
                rec.Width = rec.Height;
                graphics.FillEllipse(Brushes.White, rec);
                
                graphics.DrawEllipse(_pen, rec);
            }
        }

        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender,
            GH_CanvasMouseEvent e)
        {
            // When zoomed out, clicks are swallowed, so nodes cannot be picked while they are not
            // drawn.
            if (GH_Canvas.ZoomFadeLow <= 0)
                return GH_ObjectResponse.Handled;

            if (e.Button != MouseButtons.Left)
                return base.RespondToMouseDown(sender, e);

            // The hit test uses the larger squares from Layout, not the drawn dots.
            int hit = _nodrects.FindIndex(i => i.Contains(e.CanvasLocation));
            if (hit < 0)
                return base.RespondToMouseDown(sender, e);

            // A second click hands the owner the pair (first node, this node) as its pending
            // connection. Clicking the same node twice gives a pair with equal ends.
            if (_waiting)
            {
                _comp.Wait = new TopologyEdit.Con(_clickIndex, hit);
                _comp.Waiting = true;
            }

            _clickIndex = hit;
            // The first click enters waiting and the second leaves it, so clicks alternate between
            // a start node and an end node.
            _waiting = !_waiting;
            // Expiring the solution makes the owner recompute and the canvas redraw, showing the
            // new highlight or connection.
            _comp.ExpireSolution(true);

            return GH_ObjectResponse.Handled;
        }

        public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (GH_Canvas.ZoomFadeLow <= 0)
                return GH_ObjectResponse.Handled;

            if (e.Button != MouseButtons.Left || !_resetbound.Contains(e.CanvasLocation))
                return base.RespondToMouseDoubleClick(sender, e);

            // Reached only for a left double click inside the reset disc; it sets the owner's
            // Reset flag and then recomputes.
            _comp.Reset = true;
            _comp.ExpireSolution(true);
            return GH_ObjectResponse.Handled;
        }
    }
}
