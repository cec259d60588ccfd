using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Size = System.Drawing.Size;

namespace Heteroptera
{
    internal class AttMagicStyleAttribute : GH_ComponentAttributes
    {
        private bool _ew;

        private int _fillet = 10;

        private string _imagefile = "";

        private int _offset = 10;

        private float _thickness = 1.5f;

        public AttMagicStyleAttribute(IGH_Component owner) : base(owner) {}

        protected override void Layout()
        {
            base.Layout();
            int dpath = 20;
            var pos = new Size(15, 10);
            string[] name = Owner.NickName.Split(',');
            switch (name.Length)
            {
                case 6:
                    float.TryParse(name[5], out _thickness);
                    goto case 5;
                case 5:
                    int.TryParse(name[4], out _offset);
                    goto case 4;
                case 4:
                    if (File.Exists(name[3])) _imagefile = name[3];
                    else int.TryParse(name[3], out _fillet);
                    goto case 3;
                case 3:
                    int nn1;
                    if (int.TryParse(name[2], out nn1)) dpath = nn1;
                    goto case 2;
                case 2:
                    _ew = true;
                    int ss;
                    if (int.TryParse(name[0], out nn1) && int.TryParse(name[1], out ss))
                    {
                        var pivot = new PointF(Pivot.X - nn1/2, Pivot.Y - ss/4);
                        Bounds = new RectangleF(pivot, new SizeF(nn1, ss));
                        float ni = Bounds.Top;
                        float no = Bounds.Top;
                        foreach (
                            IGH_Param attrs in Owner.Params)
                            if (attrs.Attributes.HasInputGrip)
                            {
                                ni += dpath;
                                attrs.Attributes.Pivot = new PointF(Bounds.Left, ni);
                                attrs.Attributes.Bounds =
                                    new RectangleF(attrs.Attributes.Pivot, pos);
                            }
                            else if (attrs.Attributes.HasOutputGrip)
                            {
                                no += dpath;
                                attrs.Attributes.Pivot = new PointF(Bounds.Right, no);
                                var dd = attrs.Attributes.Pivot;
                                dd.X -= pos.Width;
                                attrs.Attributes.Bounds = new RectangleF(dd, pos);
                            }
                    }
                    break;
            }
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);
            if (!_ew) return;
            if (channel == GH_CanvasChannel.Objects)
            {
                var bb = Bounds;
                if (_imagefile != "")
                {
                    Image theImage = Image.FromFile(_imagefile);
                    bb.Inflate(-_offset, -_offset);
                    float asp = theImage.Height/(float) theImage.Width;
                    float desheight = bb.Width*asp;
                    if (desheight < bb.Height) bb.Inflate(0, (desheight - bb.Height)/2);
                    else bb.Inflate((bb.Height/asp - bb.Width)/2, 0);
                    graphics.DrawImage(theImage, bb);
                }
            }
            if (channel == GH_CanvasChannel.Overlay)
                if (Selected)
                    graphics.DrawPath(new Pen(Color.DarkOliveGreen, _thickness) {DashStyle = DashStyle.Dash},
                        RoundedRect(Rectangle.Round(Bounds), _fillet, _offset));
        }

        public static GraphicsPath RoundedRect(Rectangle bounds, int radius, int offset)
        {
            bounds.Inflate(offset, offset);
            return RoundedRect(bounds, radius);
        }

        public static GraphicsPath RoundedRect(Rectangle bounds, int radius)
        {
            int diameter = radius*2;
            var vecv = new Size(diameter, diameter);
            var arc = new Rectangle(bounds.Location, vecv);
            var rpth = new GraphicsPath();
            if (radius == 0)
            {
                rpth.AddRectangle(bounds);
                return rpth;
            }

            rpth.AddArc(arc, 180, 90);
            arc.X = bounds.Right - diameter;
            rpth.AddArc(arc, 270, 90);
            arc.Y = bounds.Bottom - diameter;
            rpth.AddArc(arc, 0, 90);
            arc.X = bounds.Left;
            rpth.AddArc(arc, 90, 90);
            rpth.CloseFigure();
            return rpth;
        }
    }
}
