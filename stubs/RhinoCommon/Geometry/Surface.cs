// Stand-in for RhinoCommon, written for Heteroptera: surfaces, breps and meshes, evaluated exactly where
// the plug-in reads them.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public abstract partial class Surface : GeometryBase
    {
        public abstract Interval Domain(int direction);
        public abstract Point3d PointAt(double u, double v);
        /// <summary>
        /// Any surface other than a NurbsSurface gives null in this stub, unlike RhinoCommon, which
        /// returns a NURBS form of the surface.
        /// </summary>
        public virtual NurbsSurface ToNurbsSurface() => null;
        /// <summary>
        /// The accurate flag is ignored here: the box holds only a 17 by 17 grid of points sampled
        /// evenly over the domain, so a bulge between samples can fall outside it, unlike
        /// RhinoCommon, whose box encloses the whole surface.
        /// </summary>
        public override BoundingBox GetBoundingBox(bool accurate)
        {
            var box = BoundingBox.Empty;
            for (var i = 0; i <= 16; i++)
                for (var j = 0; j <= 16; j++)
                    box.Union(PointAt(Domain(0).ParameterAt(i / 16.0), Domain(1).ParameterAt(j / 16.0)));
            return box;
        }
    }

    public partial class NurbsSurface : Surface
    {
        private readonly NurbsCurve _uBasis, _vBasis;

        public NurbsSurface(int uDegree, int vDegree, int uPointCount, int vPointCount)
        {
            _uBasis = new NurbsCurve(uDegree, uPointCount);
            _vBasis = new NurbsCurve(vDegree, vPointCount);
            Points = new NurbsSurfacePointList(uPointCount, vPointCount);
            for (var u = 0; u < uPointCount; u++)
                for (var v = 0; v < vPointCount; v++) Points.SetControlPoint(u, v, new ControlPoint(Point3d.Origin, 1));
        }
        public NurbsSurfacePointList Points { get; }
        public int Degree(int direction) => direction == 0 ? _uBasis.Degree : _vBasis.Degree;

        /// <summary>A surface with the points as its control points, u-major (uCount rows of vCount points).</summary>
        public static NurbsSurface CreateFromPoints(IEnumerable<Point3d> points, int uCount, int vCount, int uDegree, int vDegree)
        {
            var list = points.ToList();
            if (list.Count < uCount * vCount || uCount < 2 || vCount < 2) return null;
            var s = new NurbsSurface(Math.Min(uDegree, uCount - 1), Math.Min(vDegree, vCount - 1), uCount, vCount);
            for (var u = 0; u < uCount; u++)
                for (var v = 0; v < vCount; v++) s.Points.SetPoint(u, v, list[u * vCount + v]);
            return s;
        }
        /// <summary>The bilinear surface on four corners: a, b along u, then c, d.</summary>
        public static NurbsSurface CreateFromCorners(Point3d corner1, Point3d corner2, Point3d corner3, Point3d corner4) =>
            CreateFromPoints(new[] { corner1, corner4, corner2, corner3 }, 2, 2, 1, 1);

        public override Interval Domain(int direction) => direction == 0 ? _uBasis.Domain : _vBasis.Domain;

        /// <summary>Evaluates the v rows at v, then the resulting u column at u.</summary>
        public override Point3d PointAt(double u, double v)
        {
            var column = new NurbsCurve(_uBasis.Degree, Points.CountU);
            for (var i = 0; i < _uBasis.Knots.Count; i++) column.Knots[i] = _uBasis.Knots[i];
            for (var i = 0; i < Points.CountU; i++)
            {
                var row = new NurbsCurve(_vBasis.Degree, Points.CountV);
                for (var k = 0; k < _vBasis.Knots.Count; k++) row.Knots[k] = _vBasis.Knots[k];
                for (var j = 0; j < Points.CountV; j++) row.Points[j] = Points.GetControlPoint(i, j);
                column.Points.SetPoint(i, row.PointAt(v), 1);
            }
            return column.PointAt(u);
        }

        public override bool Transform(Transform xform)
        {
            for (var u = 0; u < Points.CountU; u++)
                for (var v = 0; v < Points.CountV; v++) Points.SetPoint(u, v, xform * Points.GetControlPoint(u, v).Location);
            return true;
        }
        public override GeometryBase Duplicate()
        {
            var copy = new NurbsSurface(_uBasis.Degree, _vBasis.Degree, Points.CountU, Points.CountV);
            for (var i = 0; i < _uBasis.Knots.Count; i++) copy._uBasis.Knots[i] = _uBasis.Knots[i];
            for (var i = 0; i < _vBasis.Knots.Count; i++) copy._vBasis.Knots[i] = _vBasis.Knots[i];
            for (var u = 0; u < Points.CountU; u++)
                for (var v = 0; v < Points.CountV; v++) copy.Points.SetControlPoint(u, v, Points.GetControlPoint(u, v));
            return copy;
        }
        public override NurbsSurface ToNurbsSurface() => (NurbsSurface)Duplicate();
    }

    /// <summary>A boundary representation: here a set of untrimmed surface faces.</summary>
    public partial class Brep : GeometryBase
    {
        public List<Surface> Surfaces { get; } = new List<Surface>();
        public static Brep CreateFromSurface(Surface surface)
        {
            var brep = new Brep();
            brep.Surfaces.Add((Surface)surface.Duplicate());
            return brep;
        }
        public override bool Transform(Transform xform) { foreach (var s in Surfaces) s.Transform(xform); return true; }
        public override GeometryBase Duplicate()
        {
            var copy = new Brep();
            copy.Surfaces.AddRange(Surfaces.Select(s => (Surface)s.Duplicate()));
            return copy;
        }
        public override BoundingBox GetBoundingBox(bool accurate)
        {
            var box = BoundingBox.Empty;
            foreach (var s in Surfaces) box.Union(s.GetBoundingBox(accurate));
            return box;
        }
    }

    public partial struct MeshFace
    {
        public int A, B, C, D;
        public MeshFace(int a, int b, int c) { A = a; B = b; C = c; D = c; }
        public MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }
        public bool IsQuad => C != D;
    }

    public partial class Mesh : GeometryBase
    {
        public Mesh()
        {
            Vertices = new MeshVertexList { Mesh = this };
            Faces = new MeshFaceList { Mesh = this };
        }
        public MeshVertexList Vertices { get; }
        public MeshFaceList Faces { get; }
        public override bool Transform(Transform xform)
        {
            for (var i = 0; i < Vertices.Count; i++) Vertices[i] = xform * Vertices[i];
            return true;
        }
        public override GeometryBase Duplicate()
        {
            var copy = new Mesh();
            copy.Vertices.AddRange(Vertices);
            copy.Faces.AddRange(Faces);
            return copy;
        }
        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Vertices);
    }
}

namespace Rhino.Geometry.Collections
{
    public partial class NurbsSurfacePointList
    {
        private readonly ControlPoint[,] _points;
        internal NurbsSurfacePointList(int countU, int countV) { _points = new ControlPoint[countU, countV]; }
        public int CountU => _points.GetLength(0);
        public int CountV => _points.GetLength(1);
        public ControlPoint GetControlPoint(int u, int v) => _points[u, v];
        public bool SetControlPoint(int u, int v, ControlPoint cp) { _points[u, v] = cp; return true; }
        public bool SetPoint(int u, int v, Point3d point) => SetControlPoint(u, v, new ControlPoint(point, _points[u, v].Weight));
    }

    public partial class MeshVertexList : List<Point3d>
    {
        internal Mesh Mesh;
        public bool SetVertex(int index, Point3d vertex) { this[index] = vertex; return true; }
        public Point3d[] ToPoint3dArray() => ToArray();
    }

    public partial class MeshFaceList : List<MeshFace>
    {
        internal Mesh Mesh;
        public int AddFace(int a, int b, int c) { Add(new MeshFace(a, b, c)); return Count - 1; }
        public int AddFace(int a, int b, int c, int d) { Add(new MeshFace(a, b, c, d)); return Count - 1; }
    }

}
