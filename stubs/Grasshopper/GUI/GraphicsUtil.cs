// Stand-in for Grasshopper, written for Heteroptera: canvas drawing helpers and the undo record type.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Rhino.Geometry;

namespace Grasshopper.GUI
{
    public static partial class GH_GraphicsUtil
    {
        /// <summary>Draws a grid of lines every spacing pixels inside the area.</summary>
        public static void Grid(Graphics graphics, Rectangle area, int spacing)
        {
            using (var pen = new Pen(Color.FromArgb(60, Color.Black)))
            {
                for (var x = area.Left + spacing; x < area.Right; x += spacing) graphics.DrawLine(pen, x, area.Top, x, area.Bottom);
                for (var y = area.Top + spacing; y < area.Bottom; y += spacing) graphics.DrawLine(pen, area.Left, y, area.Right, y);
            }
        }

        /// <summary>Appends the arc from start, leaving along the tangent, to end.</summary>
        public static void AppendArc(PointF start, PointF end, SizeF tangent, GraphicsPath path) =>
            AppendArc(new Point3d(start.X, start.Y, 0), new Point3d(end.X, end.Y, 0), new Vector3d(tangent.Width, tangent.Height, 0), path);

        /// <summary>Appends the arc from start, leaving along the tangent, to end (canvas X and Y).</summary>
        public static void AppendArc(Point3d start, Point3d end, Vector3d tangent, GraphicsPath path)
        {
            var arc = new Arc(start, tangent, end);
            path.AddLines(Enumerable.Range(0, 33).Select(i => arc.PointAt(arc.AngleDomain.ParameterAt(i / 32.0)))
                .Select(p => new PointF((float)p.X, (float)p.Y)).ToArray());
        }
    }
}

namespace Grasshopper.Kernel.Undo
{
    /// <summary>A record of undo actions; the stand-in keeps no undo stack.</summary>
    public partial class GH_UndoRecord
    {
    }
}

namespace Grasshopper.Kernel
{
    /// <summary>The fonts of the canvas.</summary>
    public static partial class GH_FontServer
    {
        public static FontFamily FamilyStandard => FontFamily.GenericSansSerif;
        public static Font Standard { get; } = new Font(FamilyStandard, 8f);
        public static Font Small { get; } = new Font(FamilyStandard, 6f);
        public static Font ConsoleSmall { get; } = new Font(FontFamily.GenericMonospace, 6f);

        public static Size MeasureString(string text, Font font)
        {
            using (var bitmap = new Bitmap(1, 1))
            using (var g = Graphics.FromImage(bitmap))
                return Size.Ceiling(g.MeasureString(text, font));
        }
    }
}
