/*
 * Reads one Mesh or Brep and fills nine adjacency tables among its points (vertices), connections
 * (edges) and regions (faces), giving for each element the indices of the elements of each kind
 * that touch it. Both branches build the tables as lists of int arrays, one array per element. The
 * tables are then written to outputs 0 to 8 in the fixed order PP, PC, PR, CP, CC, CR, RP, RC, RR,
 * each as a tree under a path made from the iteration index. Any other geometry type stops the
 * solve with an error.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Heteroptera
{
    public class Network_FromGeometry : GH_Component
    {
        public Network_FromGeometry() : base("Network From Geometry", "Geo2Net", "Create a network topology from Mesh or Brep", Properties.Resources.HeteroTitle, Properties.Resources.NetSub) { }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Geometry", "G", "Mesh or Breb to extract topology from", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter(Properties.Resources.t_pp, "PP", "For each Point, Indices of Points connecting to it", GH_ParamAccess.tree);
            pManager.AddIntegerParameter(Properties.Resources.t_pc, "PC", "For each Point, Indices of Connections connecting to it", GH_ParamAccess.tree);
            pManager.AddIntegerParameter(Properties.Resources.t_pr, "PF", "For each Point, Indices of Mesh Regions connecting to it", GH_ParamAccess.tree);
            pManager.AddIntegerParameter(Properties.Resources.t_cp, "CP", "For each Connection, Indices of Points connecting to it", GH_ParamAccess.tree);
            pManager.AddIntegerParameter(Properties.Resources.t_cc, "CC", "For each Connection, Indices of Connections connecting to it", GH_ParamAccess.tree);
            pManager.AddIntegerParameter(Properties.Resources.t_cr, "CF", "For each Connection, Indices of Regions connecting to it", GH_ParamAccess.tree);
            pManager.AddIntegerParameter(Properties.Resources.t_rp, "FP", "For each Region, Indices of Points connecting to it", GH_ParamAccess.tree);
            pManager.AddIntegerParameter(Properties.Resources.t_rc, "FC", "For each Region(Face), Indices of Connections connecting to it", GH_ParamAccess.tree);
            pManager.AddIntegerParameter(Properties.Resources.t_rr, "FF", "For each Region(Face), Indices of Region(Face)s connecting to it", GH_ParamAccess.tree);
        }
        /// <summary>
        /// Drops the first and last character of a type name, which are the braces seen in names
        /// such as {Mesh}.
        /// </summary>
        private String namer(String s) => s.Substring(1, s.Length - 2);

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_GeometricGooWrapper geometry = null;
            var _PP = new List<int[]>();
            var _PC = new List<int[]>();
            var _PR = new List<int[]>();
            var _CP = new List<int[]>();
            var _CC = new List<int[]>();
            var _CR = new List<int[]>();
            var _RP = new List<int[]>();
            List<int[]> _RC = new List<int[]>(), _RR = new List<int[]>();

            DA.GetData(0, ref geometry);
            // The wrapper's type name picks the branch, and only the two exact strings below are
            // handled.
            switch (geometry.TypeName)
            {
                case "{Mesh}":
                    var meshGoo = geometry.InternalGoo as GH_Mesh;
                    var mesh = meshGoo.Value;
                    var vertices = mesh.Vertices;
                    var topologyEdges = mesh.TopologyEdges;
                    var topologyVertices = mesh.TopologyVertices;
                    var faces = mesh.Faces;
                    // For each mesh vertex, neighbouring vertices and faces are found by mesh
                    // vertex index, while its edges are found through its topology vertex, because
                    // edges are indexed in the mesh topology.
                    for (var i = 0; i < vertices.Count; i++)
                    {
                        _PP.Add(vertices.GetConnectedVertices(i));
                        _PR.Add(vertices.GetVertexFaces(i));

                        var topologyVertex = topologyVertices.TopologyVertexIndex(i);
                        _PC.Add(topologyVertices.ConnectedEdges(topologyVertex));
                    }
                    for (var i = 0; i < faces.Count; i++)
                    {
                        var face = faces[i];
                        // A triangle gives three corner indices and a quad gives four.
                        var faceVertices = new List<int> { face.A, face.B, face.C };
                        if (face.IsQuad) faceVertices.Add(face.D);
                        _RP.Add(faceVertices.ToArray());
                        _RC.Add(topologyEdges.GetEdgesForFace(i));
                        _RR.Add(faces.AdjacentFaces(i));
                    }
                    for (var i = 0; i < topologyEdges.Count; i++)
                    {
                        // Edge ends are topology vertex indices.
                        var ends = topologyEdges.GetTopologyVertices(i);
                        _CP.Add(new int[] { ends.I, ends.J });
                        _CR.Add(topologyEdges.GetConnectedFaces(i));

                        // The edges touching either end, with this edge removed from both lists,
                        // are the edges adjacent to it. ToList copies the arrays so that Remove
                        // can change them.
                        var startEdges = topologyVertices.ConnectedEdges(ends.I).ToList();
                        var endEdges = topologyVertices.ConnectedEdges(ends.J).ToList();
                        startEdges.Remove(i);
                        endEdges.Remove(i);
                        _CC.Add(startEdges.Concat(endEdges).ToArray());

                    }
                    break;
                case "{Brep}":
                    var brepGoo = geometry.InternalGoo as GH_Brep;
                    var brep = brepGoo.Value;
                    var brepVertices = brep.Vertices;
                    // The vertex locations are used only for their count when building PP.
                    var locations = brepVertices.Select(i => i.Location).ToList();
                    var edges = brep.Edges;

                    // PC must be filled before the edge loop, which reads it by vertex index.
                    _PC.AddRange(brepVertices.Select(vertex => vertex.EdgeIndices()));

                    var cons = new List<netCore.TCon>();
                    foreach (var edge in edges)
                    {
                        // Each connection keeps the Brep edge index together with its start and
                        // end vertex indices.
                        var con = new netCore.TCon(edge.EdgeIndex, edge.StartVertex.VertexIndex, edge.EndVertex.VertexIndex);
                        cons.Add(con);
                        _CP.Add(con.ToArray());
                        _CR.Add(edge.AdjacentFaces());
                        // The vertex indices yielded by ToArray select those vertices' edge lists.
                        // RemoveAll then drops every copy of this edge, which shows up once from
                        // each end.
                        var adjacentEdges = con.ToArray().SelectMany(p => _PC[p]).ToList();
                        adjacentEdges.RemoveAll(i => i == edge.EdgeIndex);
                        _CC.Add(adjacentEdges.ToArray());
                    }
                    // PP is derived from the connection list by netCore.C2P, giving one array of
                    // neighbouring points per vertex.
                    netCore.C2P(cons, locations.Count).ForEach(i => _PP.Add(i.ToArray()));
                    // A vertex's regions are the distinct faces around all of its edges, so this
                    // must run after the edge loop has filled CR. For example, a box corner with
                    // three edges, each touching two faces, yields three faces.
                    _PR = brepVertices.Select(vertex => _PC[vertex.VertexIndex].SelectMany(i => _CR[i]).Distinct().ToArray()).ToList();
                    foreach (var face in brep.Faces)
                    {
                        var faceEdges = face.AdjacentEdges();
                        _RC.Add(faceEdges);
                        // A face's points are the distinct end vertices of its edges, sorted
                        // ascending, so they are not in the order around the face.
                        var faceVertices = faceEdges.Select(i => edges[i]).SelectMany(i => new[] { i.StartVertex.VertexIndex, i.EndVertex.VertexIndex }).Distinct().ToList();
                        faceVertices.Sort();
                        _RP.Add(faceVertices.ToArray());
                        _RR.Add(face.AdjacentFaces());
                    }
                    break;
                default:
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input Mesh or Brep, you just used " + namer(geometry.TypeName));
                    return;
            }

            // The order of this array must match the order in which the outputs are registered.
            var tables = new[] { _PP, _PC, _PR, _CP, _CC, _CR, _RP, _RC, _RR };
            var path = new GH_Path(DA.Iteration);
            for (var i = 0; i <= 8; i++)
                DA.SetDataTree(i, netCore.Treemaker(tables[i], path));
        }

        protected override Bitmap Icon => Properties.Resources.n_fromgeo;
        public override Guid ComponentGuid => new Guid("02b557fe-64cf-48e0-aed4-4ac2f1bdb11b");
    }
}
