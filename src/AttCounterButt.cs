/*
 * Adds a wider body to the button attributes and draws the owner's count as a two-digit number.
 * The text sits at an offset from the pivot that the constructor sets and the nick name can
 * replace.
 */
using System.Drawing;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;

namespace Heteroptera
{
internal class AttCounterButt : AttButt
    {
        private readonly Font _font = new Font(GH_FontServer.FamilyStandard, 7);
        private Size _size;
        public AttCounterButt(GH_Component owner, string name, float ww,int x,int y) : base(owner, name, ww)
                                                                                        {
                                                                                            _size = new Size(x, y);
                                                                                        }
        protected override void Layout()
        {
            base.Layout();
            var bounds = Bounds;
            // Widens the bounds by 80 on each side, 160 in total, after the base layout has added
            // the button strip.
            bounds.Inflate(80,0);
            Bounds = bounds;

            var parts = Owner.NickName.Split(',');
            // Needs at least two parts, both integers, such as "12,40". Otherwise the last offset
            // stays.
            if (parts.Length > 1)
            {
                int x, y;
                if (int.TryParse(parts[0], out x) && int.TryParse(parts[1], out y))
                    _size = new Size(x, y);
            }
        }
        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);
            if (channel != GH_CanvasChannel.Objects) return;
            // The owner must implement ICounter. The format "00" pads 7 to "07" and leaves 123 as
            // "123".
            var count =
                          ((ICounter) Owner).Count;
  
            graphics.DrawString(count.ToString("00"), _font, Brushes.Black, PointF.Add(Pivot, _size));
        }
    }

}
