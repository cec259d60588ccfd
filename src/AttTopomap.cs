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
        public static readonly SizeF size = new SizeF(40, 14);
        public static readonly float textLineGap = 20;
        private const float O = 10f;
        private readonly Topologymap comp;
        protected readonly float Mingrip;
        private readonly Pen _pen = new Pen(Brushes.Black, 2);
        private readonly StringFormat stringFormatIn = new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center };
        private readonly StringFormat stringFormatOut = new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center };

        private int _nn;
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
            Mingrip = O;
            comp = Owner as Topologymap;
        }


        protected override void Layout()
        {
            _nn = comp.Nn;

            float dia = (float)comp.Forsize;
            Bounds = new RectangleF(Pivot.X - dia / 2, Pivot.Y - dia / 2, dia, dia);

            float ya = Bounds.Top + Bounds.Height / 2;
            float iya = ya - Owner.Params.Input.Count * size.Height / 2;
            float oya = ya - Owner.Params.Output.Count * size.Height / 2;
            foreach (var ipara in Owner.Params.Input)
            {
                ipara.Attributes.Pivot = new PointF(Bounds.Left - 7 * 10, iya);
                ipara.Attributes.Bounds = new RectangleF(ipara.Attributes.Pivot, size);
                iya += textLineGap;
            }


            double ll;
            float cx;
            if (_nn < 2) return;
            ll = (2 * Math.PI) / _nn;
            cx = Bounds.Width / 2;
            _nodrects = new List<RectangleF>();
            _nodes = new List<PointF>();
            _offsets = new List<SizeF>();
            for (var ni = 0; ni < _nn; ni++)
            {
                var x = (float)Math.Cos(ni * ll);
                var y = (float)(-Math.Sin(ni * ll));
                _offsets.Add(new SizeF(x, y));
                PointF np = PointF.Add(Pivot, new SizeF(x * cx, y * cx));
                _nodes.Add(np);
                _nodrects.Add(new RectangleF(np.X - 5, np.Y - 5, O, O));
            }
            if (!comp.EO) return;
            foreach (var opara in Owner.Params.Output)
            {

                opara.Attributes.Pivot = new PointF(Bounds.Right + 20, oya);
                opara.Attributes.Bounds = new RectangleF(opara.Attributes.Pivot, size);
                oya += textLineGap;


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

            if (_nn >= 2)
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

                foreach (var gel in comp.Garclist)
                {
                    var rt = gel.Rect;
                    rt.Offset(Pivot);
                    graphics.DrawArc(Pens.DarkSlateGray, rt, gel.Start, gel.Sweep);

                }


                foreach (var connection in comp.Straits)
                    graphics.DrawLine(Pens.DarkSlateGray, _nodes[connection.A], _nodes[connection.B]);




                if ((GH_Canvas.ZoomFadeLow <= 0))
                {
                    foreach (var ipara in Owner.Params.Input)
                    {
                        RectangleF rec = ipara.Attributes.Bounds;
                        rec.Width = rec.Height;
                        graphics.FillEllipse(Brushes.Gray, rec);


                    }

                    if (!comp.EO) return;
                    foreach (var opara in Owner.Params.Output)
                    {
                        RectangleF rec = opara.Attributes.Bounds;
                        rec.Width = rec.Height;

                        rec.X = rec.X + size.Width;

                        graphics.FillEllipse(Brushes.Gray, rec);


                    }

                    return;
                }


                for (var srni = 0; srni < _nodrects.Count; srni++)
                {
                    RectangleF rect = _nodrects[srni];

                    graphics.FillEllipse(Brushes.Gainsboro, rect);

                    graphics.DrawEllipse(Pens.Black, rect);
                    SizeF os = _offsets[srni];

                    os = new SizeF(os.Width * (O + charactersize.Width) / 2 - charactersize.Width / 2,
                        os.Height * (O + charactersize.Width) / 2 - charactersize.Height / 2);

                    PointF opt = PointF.Add(_nodes[srni], os);

                    graphics.DrawString((idx++).ToString("00"), GH_FontServer.ConsoleSmall, Brushes.DimGray, opt);

                }
            }


            foreach (var ipara in Owner.Params.Input)
            {
                RectangleF rec = ipara.Attributes.Bounds;
                rec.X += 8;

                graphics.DrawString(ipara.Name, GH_FontServer.Standard, Brushes.Black, rec, stringFormatIn);

                rec.Width = rec.Height;
                rec.Inflate(-3, -3);
                rec.X -= 15;
                graphics.FillEllipse(Brushes.White, rec);
                graphics.DrawEllipse(_pen, rec);

            }

            if (!comp.EO) return;
            foreach (var opara in Owner.Params.Output)
            {
                RectangleF rec = opara.Attributes.Bounds;

                graphics.DrawString(opara.Name, GH_FontServer.Standard, Brushes.Black, rec, stringFormatOut);

                rec.Width = rec.Height;
                rec.Inflate(-3, -3);
                rec.X = rec.X + size.Width;
                graphics.FillEllipse(Brushes.White, rec);
                graphics.DrawEllipse(_pen, rec);
            }
        }
    }
}
