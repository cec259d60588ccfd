using System.Drawing;
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

namespace Heteroptera
{
    /// <summary>
    /// as title
    /// </summary>
    class AttCounter : AttReset
    {

        RectangleF _boxi;
        public readonly float[] Cr= { 5, 20, 23 };
        private Font _font = new Font(FontFamily.GenericMonospace, 4);
        public string Folen = "000";
        private float _radius;
        private float _rati;

        public AttCounter(IGH_Component component) : base(component)
        {
        }
        protected override void Layout()
        {
            base.Layout();
            var ss = Owner.NickName.Split(',');
            for (var i = 0; i < ss.Length && i < Cr.Length; i++)
            {
                int ia;
                if (int.TryParse(ss[i], out ia))
                    Cr[i] = ia;
            }
            var owner = Owner as AnimTapBuffer;
            var hold = owner.NumberHolder;
            if(hold>0)hold--;
            Folen = hold.ToString("000");
            _radius = Cr[2]*((Folen.Length-3)*0.2f+1);
            _boxi = new RectangleF(
                PointF.Add(Pivot, new SizeF(Cr[0], Cr[1])),
                new SizeF(_radius, _radius));
            _rati = Cr[2] / 25;
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);
            if (channel != GH_CanvasChannel.Objects) return;
            Pen pen = new Pen(Color.DimGray, 1.2f*_rati);
            graphics.FillEllipse(Brushes.LightGray,_boxi);
            graphics.DrawEllipse(pen, _boxi);


            var font = new Font(GH_FontServer.FamilyStandard, 8*_rati, FontStyle.Regular);
            var sf = graphics.MeasureString(Folen, font);
            var pd = _boxi.Location;
            pd.X += (_boxi.Width - sf.Width) / 2;
            pd.Y += (_boxi.Height - sf.Height) / 2;
            graphics.DrawString(Folen, font, Brushes.Black, pd);
            font.Dispose();
            pen.Dispose();
        }
    }
}
