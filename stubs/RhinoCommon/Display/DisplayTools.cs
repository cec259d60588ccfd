// Stand-in for RhinoCommon, written for Heteroptera: what the Rhino tools draw in the viewport (text dots, 3D and
// 2D text, shaded breps) recorded by the display pipeline, and the 3D text they draw.
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    public enum DepthMode { Neutral, AlwaysInFront, AlwaysInBack }

    /// <summary>A shading material: a colour and its transparency (0 opaque, 1 clear).</summary>
    public partial class DisplayMaterial
    {
        public DisplayMaterial(Color diffuse, double transparency) { Diffuse = diffuse; Transparency = transparency; }
        public double Transparency { get; set; }
    }

    /// <summary>A text drawn in the viewport on a plane, from the plane's origin along its x axis.</summary>
    public partial class Text3d
    {
        public Text3d(string text, Plane plane, double height) { Text = text; TextPlane = plane; Height = height; }
        public string Text { get; set; }
        public Plane TextPlane { get; set; }
        public double Height { get; set; }
        public string FontFace { get; set; }

        /// <summary>The world box of the text: as wide as its characters (0.6 of the height each), as high as its lines.</summary>
        public BoundingBox BoundingBox
        {
            get
            {
                TextEntity.Measure(Text, Height, out var w, out var h);
                var p = TextPlane;
                return new BoundingBox(new[] { p.PointAt(0, 0), p.PointAt(w, 0), p.PointAt(w, h), p.PointAt(0, h) });
            }
        }
    }

    public partial class DisplayPipeline
    {
        public DepthMode DepthMode { get; set; }

        public void DrawDot(Point3d worldPosition, string text, Color dotColor, Color textColor) =>
            Drawn.Add($"dot \"{text}\" {Name(dotColor)} text {Name(textColor)} {{{worldPosition}}}");
        public void Draw3dText(Text3d text, Color color) =>
            Drawn.Add($"text3d \"{text.Text}\" {Name(color)} h {RhinoMath.Format(text.Height)} at {{{text.TextPlane.Origin}}} box {text.BoundingBox}{InFront}");
        public void Draw2dText(string text, Color color, Point3d worldLocation, bool middleJustified) =>
            Drawn.Add($"text2d \"{text}\" {Name(color)} at {{{worldLocation}}}{InFront}");
        public void DrawBrepShaded(Brep brep, DisplayMaterial material) =>
            Drawn.Add($"brep shaded {Name(material.Diffuse)} transparency {RhinoMath.Format(material.Transparency)} box {brep.GetBoundingBox(true)}");

        private string InFront => DepthMode == DepthMode.AlwaysInFront ? " in front" : "";
    }
}
