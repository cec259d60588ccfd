// Stand-in for RhinoCommon, written for Heteroptera: grid meshes on a plane and closest points on breps (a grid
// search refined on each face).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public partial struct MeshFace
    {
        /// <summary>The corners A, B, C, D by index 0..3.</summary>
        public int this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return A;
                    case 1: return B;
                    case 2: return C;
                    case 3: return D;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }
    }

    public partial class Mesh
    {
        /// <summary>
        /// A grid of xCount by yCount quads on the plane; vertices row by row, x running fastest.
        /// Null when a count is below one.
        /// </summary>
        public static Mesh CreateFromPlane(Plane plane, Interval xInterval, Interval yInterval, int xFaceCount, int yFaceCount)
        {
            if (xFaceCount < 1 || yFaceCount < 1) return null;
            var mesh = new Mesh();
            for (var j = 0; j <= yFaceCount; j++)
                for (var i = 0; i <= xFaceCount; i++)
                    mesh.Vertices.Add(plane.PointAt(xInterval.ParameterAt((double)i / xFaceCount), yInterval.ParameterAt((double)j / yFaceCount)));
            var row = xFaceCount + 1;
            for (var j = 0; j < yFaceCount; j++)
                for (var i = 0; i < xFaceCount; i++)
                {
                    var a = j * row + i;
                    mesh.Faces.AddFace(a, a + 1, a + row + 1, a + row);
                }
            return mesh;
        }

    }

    public partial class Brep
    {
        /// <summary>The closest point on any of the brep's faces.</summary>
        public Point3d ClosestPoint(Point3d testPoint)
        {
            var best = Point3d.Unset;
            var bestDistance = double.MaxValue;
            foreach (var s in Surfaces)
            {
                var c = ClosestOnFace(s, testPoint);
                var d = c.DistanceTo(testPoint);
                if (d < bestDistance) { bestDistance = d; best = c; }
            }
            return best;
        }

        /// <summary>The nearest point of a 16x16 grid on the face, refined by a pattern search with halving steps.</summary>
        private static Point3d ClosestOnFace(Surface s, Point3d p)
        {
            Interval du = s.Domain(0), dv = s.Domain(1);
            const int n = 16;
            double bu = du.T0, bv = dv.T0, best = double.MaxValue;
            for (var i = 0; i <= n; i++)
                for (var j = 0; j <= n; j++)
                {
                    double u = du.ParameterAt((double)i / n), v = dv.ParameterAt((double)j / n);
                    var d = s.PointAt(u, v).DistanceTo(p);
                    if (d < best) { best = d; bu = u; bv = v; }
                }
            double hu = du.Length / n, hv = dv.Length / n;
            for (var k = 0; k < 200 && (hu > du.Length * 1e-12 || hv > dv.Length * 1e-12); k++)
            {
                var moved = false;
                foreach (var (su, sv) in new[] { (1, 0), (-1, 0), (0, 1), (0, -1), (1, 1), (1, -1), (-1, 1), (-1, -1) })
                {
                    double u = Math.Max(du.Min, Math.Min(du.Max, bu + su * hu)), v = Math.Max(dv.Min, Math.Min(dv.Max, bv + sv * hv));
                    var d = s.PointAt(u, v).DistanceTo(p);
                    if (d < best) { best = d; bu = u; bv = v; moved = true; break; }
                }
                if (!moved) { hu /= 2; hv /= 2; }
            }
            return s.PointAt(bu, bv);
        }
    }
}
