// Stand-in for RhinoCommon, written for Heteroptera: the point drawing the geometry components do in the viewport.
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    public partial class DisplayPipeline
    {
        public void DrawPoint(Point3d point, PointStyle style, int radius, Color color) =>
            Drawn.Add($"point {Name(color)} {{{point}}}");
    }
}
