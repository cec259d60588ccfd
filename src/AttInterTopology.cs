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
        private const float Deltax = 50;
        public const float ResetSize = 20;
        private const int Deltay = 30;
        private readonly Brush ppp = new SolidBrush(Color.FromArgb(180, Color.Gainsboro));
        private readonly StringFormat right = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center };
        private readonly StringFormat left = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center };
        protected readonly float Mingrip;
        public List<netCore.TCon> Acons = new List<netCore.TCon>();
        private int clickindex;
        private bool _linear;
        private List<PointF> _nodes = new List<PointF>();
        private List<Rectangle> _nodrects;
        private RectangleF _resetbound;
        private int _prevIndex = -1;
        private bool _waiting;
        private StringFormat center = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
        private List<string> _taglist = new List<string>();
        private StringFormat stf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
        // ReSharper disable once InconsistentNaming
        private RectangleF _hidenbound;
        public AttInterTopology(InterTopologyComponent owner) : base(owner)
                                                                {
                                                                    Mingrip = 10;
                                                                    _comp = owner;
                                                                }
        protected override void Layout()
        {
            var nodes = _comp.NodeCounts.ToList();
            var mx = nodes.Count;
            var w = (mx > 1 ? mx - 1 : 0) * Deltax + (mx> 0 ? Deltay : 0) + 80;
            var h = mx == 0 ? 140 : Math.Max(140, nodes.Max()*Deltay);


            var o = new RectangleF(Pivot.X, Pivot.Y - h / 2, w, h);
            _linear = _comp.Linear;
            Bounds = new RectangleF(Pivot.X, Pivot.Y - h / 2, w, h);
            var mu = Bounds.Top + Bounds.Height/2 - 40;
            // Layout input grips.
            Size face = new Size(12, 16);
            Size sinn = new Size(3, face.Height / 2);
            Size sout = new Size(face.Width-2, face.Height / 2);
            foreach (IGH_Param param in Owner.Params.Input)
                           {
                               param.Attributes.Pivot = Point.Round(new PointF(Bounds.Left, mu));
                               param.Attributes.Bounds = Rectangle.Round(new RectangleF(param.Attributes.Pivot-sinn,face));
                mu += ResetSize;
                           }
            mu = Bounds.Top + Bounds.Height / 2 - 40;
            // Layout output grips.
            foreach (IGH_Param param in Owner.Params.Output)
                           {
                               param.Attributes.Pivot = Point.Round(new PointF(o.Right, mu));
                               param.Attributes.Bounds = Rectangle.Round(new RectangleF(param.Attributes.Pivot-sout, face));
                mu += ResetSize;
                           }

            _nodes = new List<PointF>();
            _nodrects = new List<Rectangle>();
            _taglist.Clear();
            for (var j = 0; j < nodes.Count; j++)
                           {
                               var i = nodes[j];
                               var baseY = Bounds.Height / 2 - Deltay * (i-1) / 2;

                for (var k = 0; k < i; k++)
                               {
                                   var tpoint = PointF.Add(Bounds.Location, new SizeF(j * Deltax + 60, baseY + k * Deltay));
                    _nodes.Add(tpoint);
                    _nodrects.Add(Rectangle.Round(new RectangleF(tpoint.X - 15, tpoint.Y - 15, 30, 30)));
                    _taglist.Add(k.ToString("00"));
                               }
                           }

            if (_comp.tags.Count>0)
                _taglist = _comp.tags.SelectMany(i => i).ToList();
            o.Inflate(0, 15);
            o.Y += 4;

            Bounds = o;
            _resetbound = 
                Rectangle.Round(
                new RectangleF(
                    Pivot.X + 10,
                    Pivot.Y + Deltax,
                    ResetSize,
                    ResetSize));

            if(!(Owner.Locked || Owner.Hidden))return;
            _hidenbound = Bounds;
            _hidenbound.Inflate(15,15);
        }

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
            if (channel != GH_CanvasChannel.Objects)
            {
                base.Render(canvas, graphics, channel);
                return;
            }
            var gH_Capsule = GH_Capsule.CreateCapsule(Rectangle.Round(Bounds), GH_Palette.Black, 5, 3);
            foreach (IGH_Param param in Owner.Params.Input) gH_Capsule.AddInputGrip(param.Attributes.Pivot);
            foreach (IGH_Param param in Owner.Params.Output) gH_Capsule.AddOutputGrip(param.Attributes.Pivot);
            gH_Capsule.Render(graphics, back);
            gH_Capsule.Dispose();

            if (canvas.Viewport.Zoom < .4) return;

            var sz = graphics.MeasureString("00", GH_FontServer.ConsoleSmall);
            var vv = -10;
            foreach (var hycon in _comp.Hcons)
            {
                var f = _nodes[hycon.Tc.A];
                var t = _nodes[hycon.Tc.B];

                var mn = (f.X + t.X) / 2;
                if (hycon.SameLevel)
                {
                    var d = t.Y - f.Y;
                    var rs = new RectangleF(f.X - d / 2, f.Y, d, d);
                    graphics.DrawArc(_wirepen, rs, -90, 180);
                }
                else
                {
                    if (_linear)
                        graphics.DrawLine(_wirepen, f, t);
                    else graphics.DrawBezier(_wirepen, f, new PointF(mn, f.Y), new PointF(mn, t.Y), t);
                }
            }
            for (var i = 0; i < _nodrects.Count; i++)
            {
                var r = _nodrects[i];
                r.Inflate(vv,vv);
                graphics.FillEllipse(Brushes.Gainsboro, r);
                graphics.DrawEllipse(Pens.Black, r);
                r.Inflate(r.Width*2, 0);
                r.Y += (int) (1.2*r.Height);
                graphics.DrawString(_taglist[i], GH_FontServer.ConsoleSmall, Brushes.DimGray, r,stf);
            }


            graphics.FillEllipse(Backbrush,_resetbound);
            graphics.DrawEllipse(Pens.DarkRed, _resetbound);
            if (Owner.Hidden || Owner.Locked)
                canvas.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(30,0,0,0)), _hidenbound);
            if (Owner.Locked)
                graphics.DrawLine(new Pen(Color.DarkRed, 2),
                    Bounds.Location,
                    new PointF(Bounds.X + Bounds.Width, Bounds.Y + Bounds.Height));
            foreach (var parameter in Owner.Params)
            {
                var flag = parameter.Attributes.HasInputGrip;
                RectangleF rx = parameter.Attributes.Bounds;
                rx.X += 4 * (flag ? 1 : -1); 
                graphics.FillPath(ppp, parameter.Kind == GH_ParamKind.input ? PickleLeft(rx) : PickleRight(rx));
                graphics.DrawString(parameter.NickName, GH_FontServer.Standard, Brushes.Black, rx, flag ? left : right);
            }

            graphics.DrawString("RS", GH_FontServer.Small, Brushes.Brown, _resetbound, 
                new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });

            if (!_waiting) return;
            vv--;

            var cc = _nodrects[clickindex];
            cc.Inflate(vv, vv);
            graphics.FillEllipse(Brushes.Crimson, cc);
            graphics.DrawEllipse(new Pen(Color.Black, 2), cc);
        }
        public override GH_ObjectResponse RespondToMouseDown(GH_Canvas sender, GH_CanvasMouseEvent e)
        {

            if (sender.Viewport.Zoom < .3 || e.Button != MouseButtons.Left)
                return base.RespondToMouseDown(sender, e);

            clickindex = _nodrects.FindIndex(i => i.Contains(Point.Round(e.CanvasLocation)));

            if (clickindex < 0)
                return base.RespondToMouseDown(sender, e);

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
            if (e.Button != MouseButtons.Left || !_resetbound.Contains(e.CanvasLocation))
                return base.RespondToMouseDoubleClick(sender, e);
            _comp._Reset = true;
            _comp.ExpireSolution(true);
            return GH_ObjectResponse.Release;
        }
    }
}
