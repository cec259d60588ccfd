// Stand-in for RhinoCommon, written for Heteroptera: mesh and brep topology (vertices, edges, faces and their
// adjacency), line and curve intersections, and splitting, joining and reversing curves, as the network
// components read them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Collections
{
    public partial class Point3dList
    {
        /// <summary>The index of the nearest point, -1 for an empty list.</summary>
        public int ClosestIndex(Rhino.Geometry.Point3d testPoint)
        {
            var best = -1;
            var distance = double.MaxValue;
            for (var i = 0; i < Count; i++)
            {
                var d = this[i].DistanceTo(testPoint);
                if (d < distance) { distance = d; best = i; }
            }
            return best;
        }
    }
}

namespace Rhino.Geometry
{
    public struct IndexPair
    {
        public IndexPair(int i, int j) { I = i; J = j; }
        public int I { get; set; }
        public int J { get; set; }
    }

    public partial class Mesh
    {
        public MeshTopologyVertexList TopologyVertices => new MeshTopologyVertexList(this);
        public MeshTopologyEdgeList TopologyEdges => new MeshTopologyEdgeList(this);

        /// <summary>The corners of a face in order (3 or 4).</summary>
        internal static int[] Corners(MeshFace f) => f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C };
    }

    public partial class Curve
    {
        /// <summary>Pieces between the parameters inside the domain; the whole curve when there are none.</summary>
        public Curve[] Split(IEnumerable<double> t)
        {
            var d = Domain;
            var cuts = t.Where(x => x > d.T0 + RhinoMath.ZeroTolerance && x < d.T1 - RhinoMath.ZeroTolerance).Distinct().OrderBy(x => x).ToList();
            cuts.Insert(0, d.T0);
            cuts.Add(d.T1);
            return Enumerable.Range(0, cuts.Count - 1).Select(i => (Curve)new SubCurve(this, new Interval(cuts[i], cuts[i + 1]))).ToArray();
        }

        /// <summary>Chains curves that meet end to end (within the document tolerance) into polyline curves.</summary>
        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves)
        {
            var tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            var pieces = inputCurves.Select(c => c.Vertices()).ToList();
            var result = new List<Curve>();
            while (pieces.Count > 0)
            {
                var chain = pieces[0];
                pieces.RemoveAt(0);
                for (var found = true; found;)
                {
                    found = false;
                    for (var i = 0; i < pieces.Count && !found; i++)
                    {
                        var p = pieces[i];
                        if (p.First().DistanceTo(chain.Last()) <= tol) chain.AddRange(p.Skip(1));
                        else if (p.Last().DistanceTo(chain.Last()) <= tol) chain.AddRange(Enumerable.Reverse(p).Skip(1));
                        else if (p.Last().DistanceTo(chain.First()) <= tol) chain.InsertRange(0, p.Take(p.Count - 1));
                        else if (p.First().DistanceTo(chain.First()) <= tol) chain.InsertRange(0, Enumerable.Reverse(p).Take(p.Count - 1));
                        else continue;
                        pieces.RemoveAt(i);
                        found = true;
                    }
                }
                // Each joined result is a polyline through the pieces' span ends or samples, so
                // arcs and other curved inputs come back as straight segments. RhinoCommon's
                // JoinCurves keeps the input geometry and gives polycurves.
                result.Add(new PolylineCurve(chain));
            }
            return result.ToArray();
        }

        /// <summary>The curve as points: its span ends where straight, its samples where it bends.</summary>
        internal List<Point3d> Vertices() =>
            (IsPolyline() ? SpanParameters().Distinct().OrderBy(x => x) : (IEnumerable<double>)SampleParameters()).Select(PointAt).ToList();

        /// <summary>Turns the curve's direction around.</summary>
        public abstract bool Reverse();
    }

    public partial class LineCurve
    {
        public override bool Reverse()
        {
            Line = new Line(Line.To, Line.From);
            return true;
        }
    }

    public partial class PolylineCurve
    {
        public override bool Reverse()
        {
            _points.Reverse();
            return true;
        }
    }

    public partial class ArcCurve
    {
        /// <summary>The same arc mirrored in its plane, so it runs from the end back to the start.</summary>
        public override bool Reverse()
        {
            var a = Arc;
            var x = a.Plane.PointAt(Math.Cos(a.EndAngle), Math.Sin(a.EndAngle)) - a.Center;
            var y = a.Plane.PointAt(Math.Sin(a.EndAngle), -Math.Cos(a.EndAngle)) - a.Center;
            Arc = new Arc(new Circle(new Plane(a.Center, x, y), a.Radius), new Interval(0, a.Angle));
            return true;
        }
    }

    public partial class NurbsCurve
    {
        public override bool Reverse()
        {
            Points.Reverse();
            var d = Domain;
            // Mapping each knot k to T0 + T1 - k keeps the domain [a,b]. For a = 0 and b = 10, a
            // knot at 2 moves to 8. RhinoCommon's Reverse turns the domain into [-b,-a], so the
            // parameters read after reversing differ from the real class.
            var knots = Knots.Select(k => d.T0 + d.T1 - k).Reverse().ToList();
            for (var i = 0; i < knots.Count; i++) Knots[i] = knots[i];
            return true;
        }
    }

    /// <summary>A part of another curve, keeping its parameters.</summary>
    internal class SubCurve : Curve
    {
        private readonly Curve _curve;
        private Interval _domain;
        private bool _reversed;
        internal SubCurve(Curve curve, Interval domain) { _curve = curve.DuplicateCurve(); _domain = domain; }
        public override Interval Domain { get => _domain; set => _domain = value; }
        private double Map(double t) => _reversed ? _domain.T0 + _domain.T1 - t : t;
        public override Point3d PointAt(double t) => _curve.PointAt(Map(t));
        protected override IEnumerable<double> SpanParameters() =>
            _curve.SampleParameters().Where(_domain.IncludesParameter).Select(Map).Concat(new[] { _domain.T0, _domain.T1 });
        public override bool Transform(Transform xform) => _curve.Transform(xform);
        public override GeometryBase Duplicate() => new SubCurve(_curve, _domain) { _reversed = _reversed };
        public override bool Reverse() { _reversed = !_reversed; return true; }
    }

    /// <summary>A boundary representation: untrimmed surface faces, joined where their edges meet.</summary>
    public partial class Brep
    {
        /// <summary>The six faces of a box.</summary>
        public static Brep CreateFromBox(Box box)
        {
            var c = box.GetCorners();
            var brep = new Brep();
            foreach (var f in new[] { new[] { 0, 3, 2, 1 }, new[] { 4, 5, 6, 7 }, new[] { 0, 1, 5, 4 }, new[] { 1, 2, 6, 5 }, new[] { 2, 3, 7, 6 }, new[] { 3, 0, 4, 7 } })
                brep.Surfaces.Add(NurbsSurface.CreateFromCorners(c[f[0]], c[f[1]], c[f[2]], c[f[3]]));
            return brep;
        }

        public BrepVertexList Vertices => Topology().Vertices;
        public BrepEdgeList Edges => Topology().Edges;
        public BrepFaceList Faces => Topology().Faces;

        /// <summary>Vertices are the faces' corners merged within the document tolerance; edges are the faces'
        /// boundary sides (at the ends of their domains) that join the same vertices through the same middle.</summary>
        private (BrepVertexList Vertices, BrepEdgeList Edges, BrepFaceList Faces) Topology()
        {
            var tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            var vertices = new BrepVertexList();
            var edges = new BrepEdgeList();
            var faces = new BrepFaceList();
            int Vertex(Point3d p)
            {
                var i = vertices.FindIndex(v => v.Location.DistanceTo(p) <= tol);
                if (i >= 0) return i;
                vertices.Add(new BrepVertex(vertices, vertices.Count, p));
                return vertices.Count - 1;
            }
            foreach (var s in Surfaces)
            {
                var face = new BrepFace(faces, faces.Count, s);
                faces.Add(face);
                Interval u = s.Domain(0), v = s.Domain(1);
                var sides = new[] { (u.T0, v.T0, u.T1, v.T0), (u.T1, v.T0, u.T1, v.T1), (u.T1, v.T1, u.T0, v.T1), (u.T0, v.T1, u.T0, v.T0) };
                foreach (var (u0, v0, u1, v1) in sides)
                {
                    var a = s.PointAt(u0, v0);
                    var b = s.PointAt(u1, v1);
                    var mid = s.PointAt((u0 + u1) / 2, (v0 + v1) / 2);
                    if (a.DistanceTo(b) <= tol && a.DistanceTo(mid) <= tol) continue;
                    int ia = Vertex(a), ib = Vertex(b);
                    var e = edges.FindIndex(x => (x.Start == ia && x.End == ib || x.Start == ib && x.End == ia) && x.Mid.DistanceTo(mid) <= tol);
                    if (e < 0)
                    {
                        edges.Add(new BrepEdge(edges, edges.Count, ia, ib, mid, vertices));
                        e = edges.Count - 1;
                    }
                    edges[e].Faces.Add(face.FaceIndex);
                    face.Edges.Add(e);
                }
            }
            return (vertices, edges, faces);
        }
    }
}

namespace Rhino.Geometry.Collections
{
    using Rhino.Geometry;

    public partial class MeshVertexList
    {
        /// <summary>The vertices that share a face side with this one (and with the vertices at the same place).</summary>
        public int[] GetConnectedVertices(int vertexIndex)
        {
            var topology = Mesh.TopologyVertices;
            var t = topology.TopologyVertexIndex(vertexIndex);
            var edges = Mesh.TopologyEdges;
            return topology.ConnectedEdges(t).Select(e => edges.GetTopologyVertices(e)).Select(p => p.I == t ? p.J : p.I)
                .Select(o => topology.MeshVertexIndices(o)[0]).ToArray();
        }

        /// <summary>The faces that use this vertex.</summary>
        public int[] GetVertexFaces(int vertexIndex) =>
            Enumerable.Range(0, Mesh.Faces.Count).Where(f => Mesh.Corners(Mesh.Faces[f]).Contains(vertexIndex)).ToArray();
    }

    public partial class MeshFaceList
    {
        /// <summary>The faces that share a side with this one.</summary>
        public int[] AdjacentFaces(int faceIndex)
        {
            var edges = Mesh.TopologyEdges;
            return edges.GetEdgesForFace(faceIndex).SelectMany(edges.GetConnectedFaces).Where(f => f != faceIndex).Distinct().ToArray();
        }
    }

    /// <summary>The mesh's vertex positions, coincident mesh vertices counted once.</summary>
    public class MeshTopologyVertexList
    {
        private readonly Mesh _mesh;
        private readonly List<int> _topologyOf = new List<int>();
        private readonly List<List<int>> _meshVertices = new List<List<int>>();

        internal MeshTopologyVertexList(Mesh mesh)
        {
            _mesh = mesh;
            foreach (var p in mesh.Vertices)
            {
                var t = _meshVertices.FindIndex(l => mesh.Vertices[l[0]] == p);
                if (t < 0) { _meshVertices.Add(new List<int>()); t = _meshVertices.Count - 1; }
                _meshVertices[t].Add(_topologyOf.Count);
                _topologyOf.Add(t);
            }
        }
        public int Count => _meshVertices.Count;
        public int TopologyVertexIndex(int vertexIndex) => _topologyOf[vertexIndex];
        public int[] MeshVertexIndices(int topologyVertexIndex) => _meshVertices[topologyVertexIndex].ToArray();
        public int[] ConnectedEdges(int topologyVertexIndex)
        {
            var edges = _mesh.TopologyEdges;
            return Enumerable.Range(0, edges.Count).Where(e =>
            {
                var p = edges.GetTopologyVertices(e);
                return p.I == topologyVertexIndex || p.J == topologyVertexIndex;
            }).ToArray();
        }
    }

    /// <summary>The sides of the mesh's faces, each shared side counted once, in the order the faces meet them.</summary>
    public class MeshTopologyEdgeList
    {
        private readonly Mesh _mesh;
        private readonly List<IndexPair> _edges = new List<IndexPair>();
        private readonly List<List<int>> _faces = new List<List<int>>();
        private readonly List<int[]> _faceEdges = new List<int[]>();

        internal MeshTopologyEdgeList(Mesh mesh)
        {
            _mesh = mesh;
            var topology = new MeshTopologyVertexList(mesh);
            for (var f = 0; f < mesh.Faces.Count; f++)
            {
                var corners = Mesh.Corners(mesh.Faces[f]).Select(topology.TopologyVertexIndex).ToArray();
                var sides = new List<int>();
                for (var k = 0; k < corners.Length; k++)
                {
                    int a = corners[k], b = corners[(k + 1) % corners.Length];
                    var e = _edges.FindIndex(p => p.I == a && p.J == b || p.I == b && p.J == a);
                    if (e < 0)
                    {
                        _edges.Add(new IndexPair(a, b));
                        _faces.Add(new List<int>());
                        e = _edges.Count - 1;
                    }
                    _faces[e].Add(f);
                    sides.Add(e);
                }
                _faceEdges.Add(sides.ToArray());
            }
            _topology = topology;
        }
        private readonly MeshTopologyVertexList _topology;
        public int Count => _edges.Count;
        public IndexPair GetTopologyVertices(int topologyEdgeIndex) => _edges[topologyEdgeIndex];
        public int[] GetEdgesForFace(int faceIndex) => _faceEdges[faceIndex];
        public int[] GetConnectedFaces(int topologyEdgeIndex) => _faces[topologyEdgeIndex].ToArray();
        public Line EdgeLine(int topologyEdgeIndex)
        {
            var p = _edges[topologyEdgeIndex];
            return new Line(_mesh.Vertices[_topology.MeshVertexIndices(p.I)[0]], _mesh.Vertices[_topology.MeshVertexIndices(p.J)[0]]);
        }
    }

    public class BrepVertex
    {
        private readonly BrepVertexList _list;
        internal BrepVertex(BrepVertexList list, int index, Point3d location) { _list = list; VertexIndex = index; Location = location; }
        public int VertexIndex { get; }
        public Point3d Location { get; }
        internal List<int> Edges { get; } = new List<int>();
        /// <summary>The edges that start or end here.</summary>
        public int[] EdgeIndices() => Edges.ToArray();
    }

    public class BrepEdge
    {
        private readonly BrepVertexList _vertices;
        internal BrepEdge(BrepEdgeList list, int index, int start, int end, Point3d mid, BrepVertexList vertices)
        {
            EdgeIndex = index; Start = start; End = end; Mid = mid; _vertices = vertices;
            vertices[start].Edges.Add(index);
            if (end != start) vertices[end].Edges.Add(index);
        }
        internal int Start, End;
        internal Point3d Mid;
        internal List<int> Faces { get; } = new List<int>();
        public int EdgeIndex { get; }
        public BrepVertex StartVertex => _vertices[Start];
        public BrepVertex EndVertex => _vertices[End];
        public int[] AdjacentFaces() => Faces.ToArray();
    }

    /// <summary>A face of a brep: its (untrimmed) surface, and the edges and faces around it.</summary>
    public class BrepFace : Surface
    {
        private readonly BrepFaceList _list;
        private readonly Surface _surface;
        internal BrepFace(BrepFaceList list, int index, Surface surface) { _list = list; FaceIndex = index; _surface = surface; }
        public int FaceIndex { get; }
        internal List<int> Edges { get; } = new List<int>();
        public int[] AdjacentEdges() => Edges.ToArray();
        /// <summary>The faces that share an edge with this one.</summary>
        public int[] AdjacentFaces() => _list.Where(f => f != this && f.Edges.Intersect(Edges).Any()).Select(f => f.FaceIndex).ToArray();
        public override Interval Domain(int direction) => _surface.Domain(direction);
        public override Point3d PointAt(double u, double v) => _surface.PointAt(u, v);
        public override NurbsSurface ToNurbsSurface() => _surface.ToNurbsSurface();
        public override bool Transform(Transform xform) => _surface.Transform(xform);
        public override GeometryBase Duplicate() => _surface.Duplicate();
    }

    public class BrepVertexList : List<BrepVertex> { }
    public class BrepEdgeList : List<BrepEdge> { }
    public class BrepFaceList : List<BrepFace> { }
}

namespace Rhino.Geometry.Intersect
{
    public partial class IntersectionEvent
    {
        public double ParameterB { get; internal set; }
    }

    public static partial class Intersection
    {
        /// <summary>The parameters of the closest points of two lines (or of their finite segments); true when
        /// they come within the tolerance. Parallel lines do not intersect.</summary>
        public static bool LineLine(Line lineA, Line lineB, out double a, out double b, double tolerance, bool finiteSegments)
        {
            Vector3d u = lineA.Direction, v = lineB.Direction, w = lineA.From - lineB.From;
            double uu = u * u, uv = u * v, vv = v * v, uw = u * w, vw = v * w, den = uu * vv - uv * uv;
            a = b = 0;
            if (den <= RhinoMath.ZeroTolerance * uu * vv) return false;
            a = (uv * vw - vv * uw) / den;
            b = (uu * vw - uv * uw) / den;
            if (finiteSegments)
            {
                a = Math.Max(0, Math.Min(1, a));
                b = Math.Max(0, Math.Min(1, lineB.ClosestParameter(lineA.PointAt(a))));
                a = Math.Max(0, Math.Min(1, lineA.ClosestParameter(lineB.PointAt(b))));
            }
            return lineA.PointAt(a).DistanceTo(lineB.PointAt(b)) <= tolerance;
        }

        /// <summary>Where two curves meet: crossings of their sampled segments, refined by projecting back and forth.</summary>
        public static CurveIntersections CurveCurve(Curve curveA, Curve curveB, double tolerance, double overlapTolerance)
        {
            // overlapTolerance is never read here. Where the curves overlap, this gives at most
            // separate points, one per sampled segment pair that meets, kept only if no event
            // already lies within the tolerance. RhinoCommon reports such a stretch as an overlap
            // event.
            var result = new CurveIntersections();
            var ta = curveA.SampleParameters();
            var tb = curveB.SampleParameters();
            for (var i = 0; i + 1 < ta.Count; i++)
                for (var j = 0; j + 1 < tb.Count; j++)
                {
                    var la = new Line(curveA.PointAt(ta[i]), curveA.PointAt(ta[i + 1]));
                    var lb = new Line(curveB.PointAt(tb[j]), curveB.PointAt(tb[j + 1]));
                    if (la.Length == 0 || lb.Length == 0 || !LineLine(la, lb, out var sa, out var sb, tolerance, true)) continue;
                    double pa = ta[i] + sa * (ta[i + 1] - ta[i]), pb = tb[j] + sb * (tb[j + 1] - tb[j]);
                    for (var k = 0; k < 8; k++)
                    {
                        curveB.ClosestPoint(curveA.PointAt(pa), out pb);
                        curveA.ClosestPoint(curveB.PointAt(pb), out pa);
                    }
                    Point3d a = curveA.PointAt(pa), b = curveB.PointAt(pb);
                    if (a.DistanceTo(b) > tolerance || result.Any(e => e.PointA.DistanceTo(a) <= tolerance)) continue;
                    result.Add(new IntersectionEvent { PointA = a, PointB = b, ParameterA = pa, ParameterB = pb });
                }
            return new CurveIntersections(result.OrderBy(e => e.ParameterA));
        }
    }

    public partial class CurveIntersections
    {
        public CurveIntersections() { }
        internal CurveIntersections(IEnumerable<IntersectionEvent> events) : base(events) { }
    }
}
