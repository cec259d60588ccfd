/*
 * Draws the owner component as a graph of nodes in columns, one column per level, and lets the
 * user edit its connections by clicking. Layout turns the component's per-level node counts into
 * node positions, hit squares and tags, and it places the grips. Render draws each Hcons entry
 * between the nodes that its indices select. Two clicks on different nodes hand a new TCon to the
 * component, and a double click on the "RS" circle sets its reset flag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using static Heteroptera.netCore;

namespace Heteroptera
{
    class AttInterTopology : GH_ComponentAttributes
    {
        public static readonly Brush Backbrush = new SolidBrush(Color.FromArgb(30, Color.DarkSlateGray));
        private readonly Pen _pen = new Pen(Brushes.Black, 2);
        private readonly Pen _wirepen = new Pen(Color.FromArgb(120, Color.DarkSlateGray), 2);
        private readonly Color back = Color.FromArgb(70, Color.DarkGray);
        private readonly InterTopologyComponent _comp;
        /// <summary>
        /// Horizontal spacing between levels. Layout also uses it as the vertical offset of the
        /// reset circle below the pivot.
        /// </summary>
        private const float Deltax = 50;
        public const float ResetSize = 20;
        private const int Deltay = 30;
        private readonly Brush _gripBrush = new SolidBrush(Color.FromArgb(180, Color.Gainsboro));
        private readonly StringFormat right = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center };
        private readonly StringFormat left = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center };
        protected readonly float Mingrip;
        public List<netCore.TCon> Acons = new List<netCore.TCon>();
        /// <summary>
        /// Index into _nodrects of the node under the last click, or -1 when the click missed every
        /// node.
        /// </summary>
        private int clickindex;
        private bool _linear;
        private List<PointF> _nodes = new List<PointF>();
        private List<Rectangle> _nodrects;
        private RectangleF _resetbound;
        /// <summary>
        /// Together with _waiting, this holds the first click of a two-click connection. _waiting
        /// is true between the two clicks.
        /// </summary>
        private int _prevIndex = -1;
        private bool _waiting;
        private StringFormat center = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
        private List<string> _taglist = new List<string>();
        private StringFormat stf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
        // ReSharper disable once InconsistentNaming
        private RectangleF _hiddenBound;
        public AttInterTopology(InterTopologyComponent owner) : base(owner)
                                                                {
                                                                    Mingrip = 10;
                                                                    _comp = owner;
                                                                }
        protected override void Layout()
        {
            var counts = _comp.NodeCounts.ToList();
            var levelCount = counts.Count;
            // With three levels the width is 2*50 + 30 + 80 = 210. With no levels it is 80.
            var w = (levelCount > 1 ? levelCount - 1 : 0) * Deltax + (levelCount> 0 ? Deltay : 0) + 80;
            // The height fits the tallest level at 30 per node but never drops below 140. For
            // example, six nodes give 180.
            var h = levelCount == 0 ? 140 : Math.Max(140, counts.Max()*Deltay);


            var frame = new RectangleF(Pivot.X, Pivot.Y - h / 2, w, h);
            _linear = _comp.Linear;
            // Bounds is set here so that the grip and node positions below use this height. The
            // taller frame replaces it at the end.
            Bounds = new RectangleF(Pivot.X, Pivot.Y - h / 2, w, h);
            // Grips start 40 above the vertical center and step down 20 each, inputs on the left
            // edge and outputs on the right.
            var y = Bounds.Top + Bounds.Height/2 - 40;
            // Layout input grips.
            Size gripSize = new Size(12, 16);
            Size inputOffset = new Size(3, gripSize.Height / 2);
            Size outputOffset = new Size(gripSize.Width-2, gripSize.Height / 2);
            foreach (IGH_Param param in Owner.Params.Input)
                           {
                               param.Attributes.Pivot = Point.Round(new PointF(Bounds.Left, y));
                               param.Attributes.Bounds = Rectangle.Round(new RectangleF(param.Attributes.Pivot-inputOffset,gripSize));
                y += ResetSize;
                           }
            y = Bounds.Top + Bounds.Height / 2 - 40;
            // Layout output grips.
            foreach (IGH_Param param in Owner.Params.Output)
                           {
                               param.Attributes.Pivot = Point.Round(new PointF(frame.Right, y));
                               param.Attributes.Bounds = Rectangle.Round(new RectangleF(param.Attributes.Pivot-outputOffset, gripSize));
                y += ResetSize;
                           }

            _nodes = new List<PointF>();
            _nodrects = new List<Rectangle>();
            _taglist.Clear();
            for (var j = 0; j < counts.Count; j++)
                           {
                               var count = counts[j];
                               // Centers a level vertically. With height 140 and three nodes,
                               // baseY = 70 - 30 = 40, which puts the nodes 40, 70 and 100 below
                               // the top.
                               var baseY = Bounds.Height / 2 - Deltay * (count-1) / 2;

                for (var k = 0; k < count; k++)
                               {
                                   // Level j sits 60 + 50*j from the left edge. Nodes are appended
                                   // level by level, and this order fixes the indices that Hcons
                                   // and TCon refer to.
                                   var node = PointF.Add(Bounds.Location, new SizeF(j * Deltax + 60, baseY + k * Deltay));
                    _nodes.Add(node);
                    _nodrects.Add(Rectangle.Round(new RectangleF(node.X - 15, node.Y - 15, 30, 30)));
                    _taglist.Add(k.ToString("00"));
                               }
                           }

            // Tags from the component replace the defaults, flattened in the same level order.
            // Render reads one tag per node, so the flattened list needs at least as many entries
            // as there are nodes.
            if (_comp.tags.Count>0)
                _taglist = _comp.tags.SelectMany(i => i).ToList();
            // Adds 15 above and below and shifts the frame down 4, so the drawn body extends past
            // the node area.
            frame.Inflate(0, 15);
            frame.Y += 4;

            Bounds = frame;
            _resetbound = 
                Rectangle.Round(
                new RectangleF(
                    Pivot.X + 10,
                    Pivot.Y + Deltax,
                    ResetSize,
                    ResetSize));

            // The shading rectangle is recomputed only while the owner is locked or hidden.
            // Otherwise it keeps its previous value.
            if(!(Owner.Locked || Owner.Hidden))return;
            _hiddenBound = Bounds;
            _hiddenBound.Inflate(15,15);
        }

        /// <summary>
        /// Builds a tab shape that is square on the left and closed by an arc from the top-right to
        /// the bottom-right corner. Render uses it for input parameters.
        /// </summary>
        private GraphicsPath PickleLeft(RectangleF r)
        {
            var arr = new[]
                          {
                              new PointF(r.Left, r.Top),
                              new PointF(r.Right, r.Top),
                              new PointF(r.Right, r.Bottom),
                              new PointF(r.Left, r.Bottom)
                          };
            var graphicsPath = new GraphicsPath();
            graphicsPath.AddLine(arr[0],arr[1]);
            GH_GraphicsUtil.AppendArc(arr[1], arr[2], new SizeF(1, 0), graphicsPath);
            graphicsPath.AddLine(arr[2], arr[3]);
            graphicsPath.AddLine(arr[3], arr[0]);
            return graphicsPath;
        }
        
        /// <summary>
        /// Mirror of PickleLeft: square on the right, with the arc on the left edge. Render uses it
        /// for output parameters.
        /// </summary>
        private GraphicsPath PickleRight(RectangleF r)
        {
            var arr = new[]
                          {
                              new PointF(r.Left, r.Top),
                              new PointF(r.Right, r.Top),
                              new PointF(r.Right, r.Bottom),
                              new PointF(r.Left, r.Bottom)
                          };
            var graphicsPath = new GraphicsPath();
            graphicsPath.AddLine(arr[1], arr[0]);
            GH_GraphicsUtil.AppendArc(arr[0], arr[3],new SizeF(-1,0), graphicsPath);
            graphicsPath.AddLine(arr[3], arr[2]);
            graphicsPath.AddLine(arr[2], arr[1]);
            return graphicsPath;
        }
        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            // Channels other than Objects are drawn by the base class.
            if (channel != GH_CanvasChannel.Objects)
            {
                base.Render(canvas, graphics, channel);
                return;
            }
            var capsule = GH_Capsule.CreateCapsule(Rectangle.Round(Bounds), GH_Palette.Black, 5, 3);
            foreach (IGH_Param param in Owner.Params.Input) capsule.AddInputGrip(param.Attributes.Pivot);
            foreach (IGH_Param param in Owner.Params.Output) capsule.AddOutputGrip(param.Attributes.Pivot);
            capsule.Render(graphics, back);
            capsule.Dispose();

            // Below 40% zoom only the body and the grips are drawn.
            if (canvas.Viewport.Zoom < .4) return;

            var inset = -10;
            foreach (var hycon in _comp.Hcons)
            {
                var f = _nodes[hycon.Tc.A];
                var t = _nodes[hycon.Tc.B];

                var midX = (f.X + t.X) / 2;
                // A connection within one level is drawn as a half circle that bulges to the
                // right. For a node t at distance d below f, the arc box is d wide, centered on
                // f.X, and sweeps from -90 to 90 degrees.
                if (hycon.SameLevel)
                {
                    var d = t.Y - f.Y;
                    var arcRect = new RectangleF(f.X - d / 2, f.Y, d, d);
                    graphics.DrawArc(_wirepen, arcRect, -90, 180);
                }
                else
                {
                    // Across levels the wire is straight when Linear is set. Otherwise it is a
                    // curve whose control points share the midpoint X, so it leaves and enters
                    // each node horizontally.
                    if (_linear)
                        graphics.DrawLine(_wirepen, f, t);
                    else graphics.DrawBezier(_wirepen, f, new PointF(midX, f.Y), new PointF(midX, t.Y), t);
                }
            }
            for (var i = 0; i < _nodrects.Count; i++)
            {
                var r = _nodrects[i];
                r.Inflate(inset,inset);
                graphics.FillEllipse(Brushes.Gainsboro, r);
                graphics.DrawEllipse(Pens.Black, r);
                // The -10 inset turned the 30-unit hit square into a 10-unit circle. This widens
                // the box to 50 and moves it 12 down, so the tag is centered under the node.
                r.Inflate(r.Width*2, 0);
                r.Y += (int) (1.2*r.Height);
                graphics.DrawString(_taglist[i], GH_FontServer.ConsoleSmall, Brushes.DimGray, r,stf);
            }


            graphics.FillEllipse(Backbrush,_resetbound);
            graphics.DrawEllipse(Pens.DarkRed, _resetbound);
            if (Owner.Hidden || Owner.Locked)
                canvas.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(30,0,0,0)), _hiddenBound);
            if (Owner.Locked)
                graphics.DrawLine(new Pen(Color.DarkRed, 2),
                    Bounds.Location,
                    new PointF(Bounds.X + Bounds.Width, Bounds.Y + Bounds.Height));
            foreach (var parameter in Owner.Params)
            {
                var isInput = parameter.Attributes.HasInputGrip;
                RectangleF rx = parameter.Attributes.Bounds;
                // Shifts each label tab 4 units toward the body: right for inputs, left for
                // outputs.
                rx.X += 4 * (isInput ? 1 : -1); 
                graphics.FillPath(_gripBrush, parameter.Kind == GH_ParamKind.input ? PickleLeft(rx) : PickleRight(rx));
                graphics.DrawString(parameter.NickName, GH_FontServer.Standard, Brushes.Black, rx, isInput ? left : right);
            }

            graphics.DrawString("RS", GH_FontServer.Small, Brushes.Brown, _resetbound, 
                new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });

            // While a first click waits for its partner, that node is redrawn in crimson with an
            // inset of -11, which gives an 8-unit circle.
            if (!_waiting) return;
            inset--;

            var clicked = _nodrects[clickindex];
            clicked.Inflate(inset, inset);
            graphics.FillEllipse(Brushes.Crimson, clicked);
            graphics.DrawEllipse(new Pen(Color.Black, 2), clicked);
        }
        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {

            // Clicks below 30% zoom, clicks with another button and clicks off every node all fall
            // through to the base handler.
            if (sender.Viewport.Zoom < .3 || e.Button != MouseButtons.Left)
                return base.RespondToMouseDown(sender, e);

            clickindex = _nodrects.FindIndex(i => i.Contains(Point.Round(e.CanvasLocation)));

            if (clickindex < 0)
                return base.RespondToMouseDown(sender, e);

            // On the second click, a different node creates TCon(-1, first, second) on the
            // component. Clicking the same node again only cancels the pending click, because
            // _waiting toggles off.
            if (_waiting)
            {
                if(_prevIndex!=clickindex)
                    _comp.tcon = new netCore.TCon(-1, _prevIndex, clickindex);
            }
            _prevIndex = clickindex;
            _waiting = !_waiting;
            _comp.ExpireSolution(true);
            return GH_ObjectResponse.Release;
        }
        public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            // Only a left double click inside the reset circle counts. The flag is set before the
            // expiry and is not cleared in this method.
            if (e.Button != MouseButtons.Left || !_resetbound.Contains(e.CanvasLocation))
                return base.RespondToMouseDoubleClick(sender, e);
            _comp._Reset = true;
            _comp.ExpireSolution(true);
            return GH_ObjectResponse.Release;
        }
    }
}
