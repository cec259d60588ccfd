// Stand-in for RhinoCommon, written for Heteroptera: what the topology display draws and bakes: curves at the
// pipeline's curve thickness, 3D text, texts added from display text, and arcs measured in degrees.
using System;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    /// <summary>The settings the pipeline draws with.</summary>
    public class DisplayPipelineAttributes
    {
        public int CurveThickness { get; set; } = 1;
    }

    public partial class DisplayPipeline
    {
        public DisplayPipelineAttributes DisplayPipelineAttributes { get; } = new DisplayPipelineAttributes();
        public void DrawCurve(Curve curve, Color color) => DrawCurve(curve, color, DisplayPipelineAttributes.CurveThickness);
        public void Draw3dText(string text, Color color, Plane plane, double height, string fontface) =>
            Draw3dText(new Text3d(text, plane, height) { FontFace = fontface }, color);
    }
}

namespace Rhino.DocObjects
{
    public partial class ObjectAttributes : IDisposable
    {
        public void Dispose() { }
    }
}

namespace Rhino.DocObjects.Tables
{
    public partial class ObjectTable
    {
        /// <summary>Adds the display text as a text object.</summary>
        public Guid AddText(Rhino.Display.Text3d text, ObjectAttributes attributes) =>
            AddText(new TextEntity { PlainText = text.Text, Plane = text.TextPlane, TextHeight = text.Height }, attributes);
    }
}

namespace Rhino.Geometry
{
    public partial struct Arc
    {
        public double AngleDegrees => RhinoMath.ToDegrees(Angle);
    }

    public partial struct Circle
    {
        /// <summary>The circle an arc lies on.</summary>
        public Circle(Arc arc) : this(arc.Plane, arc.Radius) { }
    }
}
