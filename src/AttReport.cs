/*
 * During the overlay pass, prints beneath a component one line for each output parameter that
 * holds data, as "name: first value", in small maroon monospace text.
 */
using System.Drawing;
using System.Linq;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;

namespace Heteroptera
{
    internal class AttReport : GH_ComponentAttributes
    {
        public AttReport(IGH_Component component) : base(component) {}

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);
            if (channel != GH_CanvasChannel.Overlay) return;
            string res = string.Join("\n",
                Owner.Params.Output.Where(i =>
                {
                    var data = i.VolatileData;
                    // The first item can be null even when the data is not empty, so such outputs
                    // are left out rather than printed as blank.
                    return !data.IsEmpty && data.AllData(false).FirstOrDefault() != null;
                })
                    .Select(i => i.Name + ": " + i.VolatileData.AllData(false).First()));
            // The text starts 10 units below the bottom-left of the component's bounds.
            graphics.DrawString(res, new Font(FontFamily.GenericMonospace, 7), Brushes.Maroon, new PointF(Bounds.X, Bounds.Y + Bounds.Height + 10));
        }
    }
}
