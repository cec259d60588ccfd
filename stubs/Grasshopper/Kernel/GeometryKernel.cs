// Stand-in for Grasshopper, written for Heteroptera: what the geometry components read from goo and number
// parameters.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public abstract partial class GH_GeometricGoo<T>
    {
        /// <summary>The box the preview of the geometry stays in: its bounding box.</summary>
        public BoundingBox ClippingBox => Boundingbox;
    }
}

namespace Grasshopper.Kernel.Parameters
{
    public partial class Param_Number
    {
        /// <summary>Whether an angle parameter takes its values in degrees (the component converts them).</summary>
        public bool UseDegrees { get; set; }
    }
}
