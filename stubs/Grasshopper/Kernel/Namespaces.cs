// Stand-in for Grasshopper, written for Heteroptera: types of Grasshopper namespaces (and of its bundled
// XMorphs library) that the plug-in imports.
using System;
using Grasshopper.Kernel.Types;
using Rhino.Collections;

namespace Grasshopper.Kernel.Types.Transforms
{
    /// <summary>A transformation that Grasshopper's transform goo can hold.</summary>
    public interface ITransform { }
}

namespace Grasshopper.Kernel.Geometry
{
    /// <summary>A 2D node of Grasshopper's planar geometry kernel.</summary>
    public partial class Node2
    {
        public Node2(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public enum LineCircleX { None, Tangent, Secant }

    /// <summary>A 2D line from A (parameter 0) to B (parameter 1).</summary>
    public partial class Line2
    {
        public Line2(double ax, double ay, double bx, double by) { A = new Node2(ax, ay); B = new Node2(bx, by); }
        public Node2 A { get; }
        public Node2 B { get; }
        public Node2 PointAt(double t) => new Node2(A.X + t * (B.X - A.X), A.Y + t * (B.Y - A.Y));
    }

    public partial class Circle2
    {
        public Circle2(Node2 center, double radius) { Center = center; Radius = radius; }
        public Node2 Center { get; }
        public double Radius { get; }

        /// <summary>
        /// Where the infinite line meets the circle: the line parameters t0 &lt;= t1, then the angles of those
        /// points on the circle. With no intersection nothing is set.
        /// </summary>
        public LineCircleX Intersect(Line2 line, ref double t0, ref double t1, ref double a0, ref double a1)
        {
            double dx = line.B.X - line.A.X, dy = line.B.Y - line.A.Y;
            double fx = line.A.X - Center.X, fy = line.A.Y - Center.Y;
            double a = dx * dx + dy * dy, b = 2 * (fx * dx + fy * dy), c = fx * fx + fy * fy - Radius * Radius;
            var disc = b * b - 4 * a * c;
            if (a == 0 || disc < 0) return LineCircleX.None;
            var root = Math.Sqrt(disc);
            t0 = (-b - root) / (2 * a);
            t1 = (-b + root) / (2 * a);
            var p0 = line.PointAt(t0);
            var p1 = line.PointAt(t1);
            a0 = Math.Atan2(p0.Y - Center.Y, p0.X - Center.X);
            a1 = Math.Atan2(p1.Y - Center.Y, p1.X - Center.X);
            return disc == 0 ? LineCircleX.Tangent : LineCircleX.Secant;
        }
    }
}

namespace SquishyXMorphs
{
    /// <summary>XMorphs' twisted box: its eight corners.</summary>
    public partial class GH_TwistedBox : GH_Goo<Point3dList>
    {
        public GH_TwistedBox() { }
        public GH_TwistedBox(Point3dList corners) : base(corners) { }
        public override bool IsValid => m_value != null;
        public override string TypeName => "Twisted Box";
        public override string TypeDescription => "A box with eight free corners";
        public override IGH_Goo Duplicate() => new GH_TwistedBox(new Point3dList(m_value));
    }
}

namespace Grasshopper.Kernel.Special
{
    /// <summary>Grasshopper's special objects (sliders, panels, gene pools); none is called yet.</summary>
    internal static class SpecialObjects { }
}

namespace Grasshopper.Plugin
{
    /// <summary>Grasshopper's scripting interface for Rhino; nothing of it is called.</summary>
    internal static class Placeholder { }
}

namespace Grasshopper.GUI.Base
{
    /// <summary>Grasshopper's base GUI controls; nothing of them is called.</summary>
    internal static class Placeholder { }
}

namespace Grasshopper.Kernel.Parameters.Hints
{
    /// <summary>Grasshopper's type hints of script parameters; nothing of them is called.</summary>
    internal static class Placeholder { }
}
