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
        private int _cindex;
        private RectangleF _circlebound;
        private int _nn;
        private List<PointF> _nodes;
        private List<RectangleF> _nodrects;
        private float _o;
        private List<SizeF> _offsets;
        private RectangleF _resetbound;
        private bool _waiting;
        private const float W = 6;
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
            _nn = _comp.Nn;
            float dia = _comp.Forsize + 40;
            Bounds = new RectangleF(Pivot.X - dia / 2, Pivot.Y - dia / 2, dia, dia);
            _circlebound = Bounds;
            _circlebound.Inflate(-20, -20);


            float ya = Bounds.Top + Bounds.Height / 2 - 40;
            var gap = 20;

            Size sight = new Size(6 * 10, 8);
            GH_Canvas icanvas = Instances.ActiveCanvas;
            foreach (var ipara in Owner.Params.Input)
            {
                
                ipara.Attributes.Pivot = new PointF(Bounds.Left -10*5, ya);
                ipara.Attributes.Bounds = new RectangleF(ipara.Attributes.Pivot, sight);
                ya += gap;
            }

            ya = Bounds.Top + Bounds.Height / 2 - 40;
            foreach (var opara in Owner.Params.Output)
            {

                opara.Attributes.Pivot = new PointF(Bounds.Right, ya);
                opara.Attributes.Bounds = new RectangleF(opara.Attributes.Pivot, sight);
                ya += gap;
            }






            double ll;
            float cx;
            float cy;
            if (_nn < 2) return;
            ll = (2 * Math.PI) / _nn;
            cx = _circlebound.Width / 2;
            _nodrects = new List<RectangleF>();
            _nodes = new List<PointF>();
            _offsets = new List<SizeF>();
            _o = 170 / (float)Math.Sqrt(_nn + 8);
            for (var ni = 0; ni < _nn; ni++)
            {
                var x = (float)Math.Cos(ni * ll);
                var y = (float)(-Math.Sin(ni * ll));
                _offsets.Add(new SizeF(x, y));
                PointF np = PointF.Add(Pivot, new SizeF(x * cx, y * cx));
                _nodes.Add(np);
                _nodrects.Add(new RectangleF(np.X - _o / 2, np.Y - _o / 2, _o, _o));
            }

            cy = 20;
            _resetbound = new RectangleF(Pivot.X - cy / 2, Pivot.Y - cy / 2, cy, cy);
        }



        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            if (channel != GH_CanvasChannel.Objects)
            {
                base.Render(canvas, graphics, channel);
                return;
            }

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
            foreach (var connection in _comp.Cons)
                graphics.DrawLine(Pens.DimGray, _nodes[connection.A], _nodes[connection.B]);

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
                    rec.Offset(rec.Width-rec.Height , 0);
                    rec.Width = rec.Height;
                    rec.Inflate(3, 3);
                    graphics.FillEllipse(Brushes.Gray, rec);
                }
                return;
            }
            
            
            float inf = W - _o / 2;
            for (var srni = 0; srni < _nodrects.Count; srni++)
            {
                RectangleF rect = _nodrects[srni];
                rect.Inflate(inf, inf);
                graphics.FillEllipse((_waiting && _comp.PTopo.Branch(_cindex).Contains(srni))
                        ? Brushes.SlateGray
                        : Brushes.Gainsboro,
                    rect);

                graphics.DrawEllipse(Pens.Black, rect);
                SizeF os = _offsets[srni];

                os = new SizeF(os.Width * (W + charactersize.Width / 2) - charactersize.Width / 2,
                    os.Height * (W + charactersize.Width / 2) - charactersize.Height / 2);

                PointF opt = PointF.Add(_nodes[srni], os);
                graphics.DrawString((idx++).ToString("00"), GH_FontServer.ConsoleSmall, Brushes.DimGray, opt);
            }

            inf -= 1;
            if (_waiting)
            {
                RectangleF rect = _nodrects[_cindex];
                rect.Inflate(inf, inf);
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

                rec.Offset(10, -3);
                graphics.DrawString(ipara.Name, GH_FontServer.Standard, Brushes.Black, rec.Location);
            }

            foreach (var opara in Owner.Params.Output)
            {
                RectangleF rec = opara.Attributes.Bounds;

                SizeF size = graphics.MeasureString(opara.Name, GH_FontServer.Standard);
                PointF pti = rec.Location;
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
            if (GH_Canvas.ZoomFadeLow <= 0)
                return GH_ObjectResponse.Handled;

            if (e.Button != MouseButtons.Left)
                return base.RespondToMouseDown(sender, e);

            int it = _nodrects.FindIndex(i => i.Contains(e.CanvasLocation));
            if (it < 0)
                return base.RespondToMouseDown(sender, e);

            if (_waiting)
            {
                _comp.Wait = new TopologyEdit.Con(_cindex, it);
                _comp.Waiting = true;
            }

            _cindex = it;
            _waiting = !_waiting;
            _comp.ExpireSolution(true);

            return GH_ObjectResponse.Handled;
        }

        public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (GH_Canvas.ZoomFadeLow <= 0)
                return GH_ObjectResponse.Handled;

            if (e.Button != MouseButtons.Left || !_resetbound.Contains(e.CanvasLocation))
                return base.RespondToMouseDoubleClick(sender, e);

            _comp.Reset = true;
            _comp.ExpireSolution(true);
            return GH_ObjectResponse.Handled;
        }
    }
}
