// Stand-in for RhinoCommon, written for Heteroptera: what the field components and their elements draw, recorded
// by the pipeline as text, and the viewport's scale and near plane that their previews size themselves by.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.Display
{
    public partial class DisplayPipeline
    {
        private static string Point(Point3d p) => "{" + p + "}";

        public void DrawPoint(Point3d point, PointStyle style, int radius, Color color) =>
            Drawn.Add($"point {style} {Name(color)} {Point(point)}");
        public void DrawActivePoint(Point3d point) => Drawn.Add($"active point {Point(point)}");
        /// <summary>
        /// The record leaves out the thickness, as DrawPoint leaves out the radius and DrawMarker
        /// the size and rotation, while RhinoCommon draws with them.
        /// </summary>
        public void DrawLine(Point3d from, Point3d to, Color color, int thickness) =>
            Drawn.Add($"line {Name(color)} {Point(from)} {Point(to)}");
        public void DrawLines(IEnumerable<Line> lines, Color color, int thickness) => DrawLines(lines, color);
        public void DrawCircle(Circle circle, Color color, int thickness) =>
            Drawn.Add($"circle {Name(color)} {Point(circle.Center)} r={RhinoMath.Format(circle.Radius)}");
        public void DrawMarker(Point3d tip, Vector3d direction, Color color, int thickness, double size) =>
            DrawMarker(tip, direction, color, thickness, size, 0);
        public void DrawMarker(Point3d tip, Vector3d direction, Color color, int thickness, double size, double rotation) =>
            Drawn.Add($"marker {Name(color)} {Point(tip)} direction {{{direction}}}");
        public void DrawArrow(Line line, Color color) => Drawn.Add($"arrow {Name(color)} {Point(line.From)} {Point(line.To)}");
        public void DrawArrows(Line[] lines, Color color)
        {
            foreach (var l in lines) DrawArrow(l, color);
        }
        public void DrawLineArrow(Line line, Color color, int thickness, double arrowSize) => DrawArrow(line, color);
        public void DrawCurve(Curve curve, Color color, int thickness) =>
            Drawn.Add($"curve {Name(color)} {Point(curve.PointAtStart)} .. {Point(curve.PointAtEnd)}");
        public void DrawMeshWires(Mesh mesh, Color color) =>
            Drawn.Add($"mesh wires {Name(color)} {mesh.GetBoundingBox(true)}");
        public void DrawMeshShaded(Mesh mesh, DisplayMaterial material) =>
            Drawn.Add($"mesh shaded {Name(material.Diffuse)} {mesh.GetBoundingBox(true)}");
        public void DrawSurface(Surface surface, Color wireColor, int wireDensity) =>
            Drawn.Add($"surface {Name(wireColor)} {surface.GetBoundingBox(true)}");
    }

    public partial class DisplayMaterial
    {
        public DisplayMaterial(Color diffuse) { Diffuse = diffuse; }
        public Color Diffuse { get; set; }
    }

    /// <summary>The stand-in viewport looks down on the world XY plane in parallel projection, 100 units across.</summary>
    public partial class RhinoViewport
    {
        /// <summary>
        /// This stub gives a fixed Size.Width / 100 pixels per unit for any point, e.g. 8 for the
        /// default 800-wide view, while RhinoCommon works the scale out from the viewport's frustum
        /// at that point.
        /// </summary>
        public bool GetWorldToScreenScale(Point3d pointInFrustum, out double pixelsPerUnit)
        {
            pixelsPerUnit = Size.Width / 100.0;
            return true;
        }
        public bool GetFrustumNearPlane(out Plane nearPlane)
        {
            nearPlane = new Plane(new Point3d(0, 0, 1000), Vector3d.XAxis, Vector3d.YAxis);
            return true;
        }
    }
}
