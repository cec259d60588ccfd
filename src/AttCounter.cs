/*
 * Draws a round counter badge on the component. Layout reads the badge offset and size from the
 * owner's nick name and takes a number from the owner. Render paints the badge and centers the
 * label inside it.
 */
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

        RectangleF _box;
        /// <summary>
        /// Badge offset X, offset Y and diameter. Layout overwrites these entries from the nick
        /// name, and an entry keeps its last parsed value when a later part is not a number.
        /// </summary>
        public readonly float[] Cr= { 5, 20, 23 };
        private Font _font = new Font(FontFamily.GenericMonospace, 4);
        public string Label = "000";
        private float _radius;
        private float _ratio;

        public AttCounter(IGH_Component component) : base(component)
        {
        }
        protected override void Layout()
        {
            base.Layout();
            // A nick name such as "10,30,25" moves the badge to Pivot+(10,30) and sets its
            // diameter to 25. Parts beyond three are ignored.
            var parts = Owner.NickName.Split(',');
            for (var i = 0; i < parts.Length && i < Cr.Length; i++)
            {
                int value;
                if (int.TryParse(parts[i], out value))
                    Cr[i] = value;
            }
            var owner = Owner as AnimTapBuffer;
            var hold = owner.NumberHolder;
            // Shows one less than NumberHolder, but zero stays zero.
            if(hold>0)hold--;
            Label = hold.ToString("000");
            // The diameter grows 20% for each digit beyond three: "000" keeps 23, and "1234" gives
            // 23*1.2 = 27.6.
            _radius = Cr[2]*((Label.Length-3)*0.2f+1);
            _box = new RectangleF(
                PointF.Add(Pivot, new SizeF(Cr[0], Cr[1])),
                new SizeF(_radius, _radius));
            _ratio = Cr[2] / 25;
        }

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);
            if (channel != GH_CanvasChannel.Objects) return;
            Pen pen = new Pen(Color.DimGray, 1.2f*_ratio);
            graphics.FillEllipse(Brushes.LightGray,_box);
            graphics.DrawEllipse(pen, _box);


            var font = new Font(GH_FontServer.FamilyStandard, 8*_ratio, FontStyle.Regular);
            var sf = graphics.MeasureString(Label, font);
            var pd = _box.Location;
            pd.X += (_box.Width - sf.Width) / 2;
            pd.Y += (_box.Height - sf.Height) / 2;
            graphics.DrawString(Label, font, Brushes.Black, pd);
            font.Dispose();
            pen.Dispose();
        }
    }
}
