// Stand-in for Grasshopper, written for Heteroptera: what the network components use of Grasshopper: geometry goo
// wrapped with its kind, conversions of canvas coordinates and canvas drawing helpers.
using System.Drawing;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Types
{
    /// <summary>Any geometric goo, named by the kind it wraps: "{Mesh}", "{Brep}", ...</summary>
    public class GH_GeometricGooWrapper : GH_Goo<IGH_GeometricGoo>, IGH_GeometricGoo
    {
        public GH_GeometricGooWrapper() { }
        public GH_GeometricGooWrapper(IGH_GeometricGoo goo) : base(goo) { }
        public IGH_GeometricGoo InternalGoo => m_value;
        public override bool IsValid => m_value != null;
        public override string TypeName => "{" + (m_value?.TypeName ?? "Null") + "}";
        public override string TypeDescription => "Wrapped geometry";
        public override IGH_Goo Duplicate() => new GH_GeometricGooWrapper((IGH_GeometricGoo)m_value?.Duplicate());
        public Rhino.Geometry.BoundingBox Boundingbox => m_value?.Boundingbox ?? Rhino.Geometry.BoundingBox.Empty;
        public override bool CastFrom(object source)
        {
            if (!(source is IGH_GeometricGoo goo)) return false;
            m_value = goo;
            return true;
        }
    }
}

namespace Grasshopper.Kernel
{
    public static partial class GH_Convert
    {
        public static Point ToPoint(PointF point) => Point.Round(point);
        public static Rectangle ToRectangle(RectangleF rectangle) => Rectangle.Round(rectangle);
    }
}

namespace Grasshopper.GUI
{
    public static partial class GH_GraphicsUtil
    {
        public static Color ColourARGB(int r, int g, int b) => Color.FromArgb(r, g, b);

        /// <summary>A soft shadow inside the rectangle's edge.</summary>
        public static void ShadowRectangle(Graphics graphics, Rectangle rectangle, int radius, int alpha)
        {
            for (var i = 0; i < radius; i++)
                using (var pen = new Pen(Color.FromArgb(alpha * (radius - i) / radius, Color.Black)))
                    graphics.DrawRectangle(pen, rectangle.X + i, rectangle.Y + i, rectangle.Width - 2 * i, rectangle.Height - 2 * i);
        }
    }
}
