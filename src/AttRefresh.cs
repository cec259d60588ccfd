/*
 * Adds a manual refresh to a component: a small "RF" mark under its pivot, and a double-click
 * inside the body that expires the owner's solution and redraws the canvas.
 */
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;

namespace Heteroptera
{
    internal class AttRefresh : GH_ComponentAttributes
    {
        public AttRefresh(IGH_Component component) : base(component) {}

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);
            if (channel != GH_CanvasChannel.Objects) return;
            var position = Pivot;
            position.Y += 12f;
            graphics.DrawString("RF", AttMethods.FontRs, Brushes.DimGray, position);
        }

        public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            // Double-clicks outside the inner body, such as on the parameter grips, are passed to
            // the default handling.
            if (!m_innerBounds.Contains(e.CanvasLocation)) return base.RespondToMouseDoubleClick(sender, e);
            Owner.ExpireSolution(true);
            sender.Refresh();
            return GH_ObjectResponse.Handled;
        }
    }
}
