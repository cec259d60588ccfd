// Stand-in for RhinoCommon, written for Heteroptera: the vector and point arithmetic the geometry components call.
using System;

namespace Rhino.Geometry
{
    public partial struct Point3d
    {
        public static Point3d Add(Vector3d vector, Point3d point) => point + vector;
    }
}
