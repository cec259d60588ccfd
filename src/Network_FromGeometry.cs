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
            switch (geometry.TypeName)
            {
                case "{Mesh}":
                    var meshGoo = geometry.InternalGoo as GH_Mesh;
                    var mesh = meshGoo.Value;
                    var vs = mesh.Vertices;
                    var topologyEdges = mesh.TopologyEdges;
                    var topologyVertices = mesh.TopologyVertices;
                    var fs = mesh.Faces;
                    for (var i = 0; i < vs.Count; i++)
                    {
                        _PP.Add(vs.GetConnectedVertices(i));
                        _PR.Add(vs.GetVertexFaces(i));

                        var k = topologyVertices.TopologyVertexIndex(i);
                        _PC.Add(topologyVertices.ConnectedEdges(k));
                    }
                    for (var i = 0; i < fs.Count; i++)
                    {
                        var f = fs[i];
                        var t = new List<int> { f.A, f.B, f.C };
                        if (f.IsQuad) t.Add(f.D);
                        _RP.Add(t.ToArray());
                        _RC.Add(topologyEdges.GetEdgesForFace(i));
                        _RR.Add(fs.AdjacentFaces(i));
                    }
                    for (var i = 0; i < topologyEdges.Count; i++)
                    {
                        var j = topologyEdges.GetTopologyVertices(i);
                        _CP.Add(new int[] { j.I, j.J });
                        _CR.Add(topologyEdges.GetConnectedFaces(i));

                        var startEdges = topologyVertices.ConnectedEdges(j.I).ToList();
                        var endEdges = topologyVertices.ConnectedEdges(j.J).ToList();
                        startEdges.Remove(i);
                        endEdges.Remove(i);
                        _CC.Add(startEdges.Concat(endEdges).ToArray());

                    }
                    break;
                case "{Brep}":
                    var brepGoo = geometry.InternalGoo as GH_Brep;
                    var brep = brepGoo.Value;
                    var bps = brep.Vertices;
                    var v = bps.Select(i => i.Location).ToList();
                    var edges = brep.Edges;

                    _PC.AddRange(bps.Select(vertex => vertex.EdgeIndices()));

                    var s = new List<netCore.TCon>();
                    foreach (var ee in edges)
                    {
                        var con = new netCore.TCon(ee.EdgeIndex, ee.StartVertex.VertexIndex, ee.EndVertex.VertexIndex);
                        s.Add(con);
                        _CP.Add(con.ToArray());
                        _CR.Add(ee.AdjacentFaces());
                        var adjacentEdges = con.ToArray().SelectMany(p => _PC[p]).ToList();
                        adjacentEdges.RemoveAll(i => i == ee.EdgeIndex);
                        _CC.Add(adjacentEdges.ToArray());
                    }
                    netCore.C2P(s, v.Count).ForEach(i => _PP.Add(i.ToArray()));
                    _PR = bps.Select(vertex => _PC[vertex.VertexIndex].SelectMany(i => _CR[i]).Distinct().ToArray()).ToList();
                    foreach (var f in brep.Faces)
                    {
                        var tt = f.AdjacentEdges();
                        _RC.Add(tt);
                        var faceVertices = tt.Select(i => edges[i]).SelectMany(i => new[] { i.StartVertex.VertexIndex, i.EndVertex.VertexIndex }).Distinct().ToList();
                        faceVertices.Sort();
                        _RP.Add(faceVertices.ToArray());
                        _RR.Add(f.AdjacentFaces());
                    }
                    break;
                default:
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input Mesh or Brep, you just used " + namer(geometry.TypeName));
                    return;
            }

            var tables = new[] { _PP, _PC, _PR, _CP, _CC, _CR, _RP, _RC, _RR };
            var path = new GH_Path(DA.Iteration);
            for (var i = 0; i <= 8; i++)
                DA.SetDataTree(i, netCore.Treemaker(tables[i], path));
        }

        protected override Bitmap Icon => Properties.Resources.n_fromgeo;
        public override Guid ComponentGuid => new Guid("02b557fe-64cf-48e0-aed4-4ac2f1bdb11b");
    }
}
