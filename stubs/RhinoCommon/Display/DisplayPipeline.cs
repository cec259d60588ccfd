// Stand-in for RhinoCommon, written for Heteroptera: the viewport's display pipeline. A renderer is not
// rebuilt: the pipeline records what components draw, so the host can print it.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.Display
{
    public enum PointStyle { Simple, RoundSimple, ControlPoint, RoundControlPoint, ActivePoint, RoundActivePoint, X }

    public partial class DisplayPipeline
    {
        /// <summary>One line of text for each thing drawn, in order.</summary>
        public List<string> Drawn { get; } = new List<string>();

        private static string Points(IEnumerable<Point3d> points) => string.Join(" ", points.Select(p => "{" + p + "}"));
        private static string Name(Color c) => c.IsNamedColor ? c.Name : $"{c.R},{c.G},{c.B}";

        public void DrawPolygon(IEnumerable<Point3d> points, Color color, bool filled) =>
            Drawn.Add($"polygon{(filled ? " filled" : "")} {Name(color)} {Points(points)}");
        public void DrawPoints(IEnumerable<Point3d> points, PointStyle style, int radius, Color color) =>
            Drawn.Add($"points {Name(color)} {Points(points)}");
        public void DrawLines(IEnumerable<Line> lines, Color color)
        {
            foreach (var l in lines) Drawn.Add($"line {Name(color)} {{{l.From}}} {{{l.To}}}");
        }
    }
}
