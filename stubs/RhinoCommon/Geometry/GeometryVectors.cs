// Stand-in for RhinoCommon, written for Heteroptera: the vector and point arithmetic the geometry components call.
using System;

namespace Rhino.Geometry
{
    public partial struct Vector3d
    {
        public static Vector3d Add(Vector3d a, Vector3d b) => a + b;
        /// <summary>Whether every coordinate differs by no more than epsilon.</summary>
        public bool EpsilonEquals(Vector3d other, double epsilon) =>
            Math.Abs(X - other.X) <= epsilon && Math.Abs(Y - other.Y) <= epsilon && Math.Abs(Z - other.Z) <= epsilon;
    }

    public partial struct Point3d
    {
        public static Point3d Add(Vector3d vector, Point3d point) => point + vector;
    }
}
