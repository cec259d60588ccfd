// Stand-in for Grasshopper, written for Heteroptera: types of Grasshopper namespaces (and of its bundled
// XMorphs library) that the plug-in imports.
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
    public class Node2
    {
        public Node2(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }
}

namespace SquishyXMorphs
{
    /// <summary>XMorphs' twisted box: its eight corners.</summary>
    public class GH_TwistedBox : GH_Goo<Point3dList>
    {
        public GH_TwistedBox() { }
        public GH_TwistedBox(Point3dList corners) : base(corners) { }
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
