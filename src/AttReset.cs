/*
 * Gives a component a double-click reset. The public Reset flag is raised for one solution and
 * then lowered for a second one, and AttMethods.AddResetDisplay is passed the flag on every render
 * pass.
 */
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;

namespace Heteroptera
{
    internal class AttReset : GH_ComponentAttributes
    {
        public bool Reset;

        public AttReset(IGH_Component component) : base(component) {}

        protected override void Render(GH_Canvas canvas, Graphics graphics, GH_CanvasChannel channel)
        {
            base.Render(canvas, graphics, channel);
            AttMethods.AddResetDisplay(this, channel, graphics, Reset);
        }

        public override GH_ObjectResponse RespondToMouseDoubleClick(GH_Canvas sender, GH_CanvasMouseEvent e)
        {
            if (!m_innerBounds.Contains(e.CanvasLocation)) return base.RespondToMouseDoubleClick(sender, e);
            // The flag is raised only across the first expiry, so a solution run by that call sees
            // it set. The second call, made after lowering it, lets the component solve again
            // normally.
            Reset = true;
            Owner.ExpireSolution(true);
            sender.Refresh();
            Reset = false;
            Owner.ExpireSolution(true);
            return GH_ObjectResponse.Handled;
        }
    }
}
