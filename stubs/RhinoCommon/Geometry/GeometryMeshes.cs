// Stand-in for RhinoCommon, written for Heteroptera: grid meshes on a plane, mesh topology edges, and closest
// points on meshes (exact, per triangle) and on breps (a grid search refined on each face).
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

        /// <summary>The edges between the mesh's distinct vertex locations, each once, as they occur in the faces.</summary>
        public MeshTopologyEdgeList TopologyEdges => new MeshTopologyEdgeList(this);

        /// <summary>The closest point on the mesh's faces (quads as two triangles); the nearest vertex when there are none.</summary>
        public Point3d ClosestPoint(Point3d testPoint)
        {
            var best = Point3d.Unset;
            var bestDistance = double.MaxValue;
            void Try(Point3d candidate)
            {
                var d = candidate.DistanceTo(testPoint);
                if (d < bestDistance) { bestDistance = d; best = candidate; }
            }
            foreach (var f in Faces)
            {
                Try(ClosestOnTriangle(testPoint, Vertices[f.A], Vertices[f.B], Vertices[f.C]));
                if (f.IsQuad) Try(ClosestOnTriangle(testPoint, Vertices[f.A], Vertices[f.C], Vertices[f.D]));
            }
            if (Faces.Count == 0) foreach (var v in Vertices) Try(v);
            return best;
        }

        /// <summary>The closest point of a triangle: inside it, on an edge or at a corner.</summary>
        private static Point3d ClosestOnTriangle(Point3d p, Point3d a, Point3d b, Point3d c)
        {
            var ab = b - a; var ac = c - a; var ap = p - a;
            double d1 = ab * ap, d2 = ac * ap;
            if (d1 <= 0 && d2 <= 0) return a;
            var bp = p - b;
            double d3 = ab * bp, d4 = ac * bp;
            if (d3 >= 0 && d4 <= d3) return b;
            var vc = d1 * d4 - d3 * d2;
            if (vc <= 0 && d1 >= 0 && d3 <= 0) return a + ab * (d1 / (d1 - d3));
            var cp = p - c;
            double d5 = ab * cp, d6 = ac * cp;
            if (d6 >= 0 && d5 <= d6) return c;
            var vb = d5 * d2 - d1 * d6;
            if (vb <= 0 && d2 >= 0 && d6 <= 0) return a + ac * (d2 / (d2 - d6));
            var va = d3 * d6 - d5 * d4;
            if (va <= 0 && d4 - d3 >= 0 && d5 - d6 >= 0) return b + (c - b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
            var sum = va + vb + vc;
            if (sum == 0) return a;
            return a + ab * (vb / sum) + ac * (vc / sum);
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

namespace Rhino.Geometry.Collections
{
    /// <summary>The mesh's edges between distinct vertex locations (vertices at one location are one topology vertex).</summary>
    public partial class MeshTopologyEdgeList
    {
        private readonly List<Line> _edges = new List<Line>();

        internal MeshTopologyEdgeList(Mesh mesh)
        {
            var seen = new HashSet<(Point3d, Point3d)>();
            foreach (var f in mesh.Faces)
            {
                var corners = f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C };
                for (var k = 0; k < corners.Length; k++)
                {
                    Point3d a = mesh.Vertices[corners[k]], b = mesh.Vertices[corners[(k + 1) % corners.Length]];
                    if (a == b || seen.Contains((a, b)) || seen.Contains((b, a))) continue;
                    seen.Add((a, b));
                    _edges.Add(new Line(a, b));
                }
            }
        }

        public int Count => _edges.Count;
        public Line EdgeLine(int topologyEdgeIndex) => _edges[topologyEdgeIndex];
    }
}
