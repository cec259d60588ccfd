/*
 * Shared drawing helper that writes a small "RS" label just below a component's pivot. The label
 * is dark green when the reset flag is set and grey otherwise.
 */
using System.Drawing;
using Grasshopper.Kernel.Attributes;
using Grasshopper.GUI.Canvas;

namespace Heteroptera
{
    internal class AttMethods
    {
        public static readonly Font FontRs = new Font(FontFamily.GenericMonospace, 4);
        public static void AddResetDisplay(GH_ComponentAttributes att, GH_CanvasChannel channel, Graphics graphics, bool reset)
        {
            // Only the wires channel draws, so the text is painted once rather than in every
            // render channel.
            if (channel != GH_CanvasChannel.Wires) return;
            PointF pivot = att.Pivot;
            pivot.Y += 7f;
            graphics.DrawString("RS", FontRs, reset ? Brushes.DarkGreen : Brushes.DimGray, pivot);
        }
    }
}
