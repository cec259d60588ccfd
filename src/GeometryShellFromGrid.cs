/*
 * Builds geometry from a tree of points, one result set per group of sibling branches: a NURBS
 * surface, a mesh, its edge lines, closed quad polylines, or four-corner surfaces per face. The
 * output mode is an integer stored under "referenceAll". The context menu sets it, records undo
 * and re-solves, and SolveInstance reads it on every run. Branches that share a parent path are
 * stacked as rows, and each row is cut to the shortest branch's length. For the non-surface modes,
 * a plane mesh is created first and its vertices are replaced by the grid points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Attributes;

using Rhino.Geometry;



namespace Heteroptera
{
    public class GeometryShellFromGrid :GH_Component
    
    {

        public override GH_Exposure Exposure {
            get {
                return HExposure.EXP_ForStuff;
            }
        }

        /// <summary>
        /// The position in this list is the stored mode index, so the menu items, the message and
        /// the switch in SolveInstance all depend on this order.
        /// </summary>
        readonly List<string> _modes = new List<string> { M0, M1, M2,M3,M4,M5 };
        
        /// <summary>
        /// Index 2 selects Mesh when no mode has been stored yet.
        /// </summary>
        const int DefaultMode = 2;


        const string M0 = "Surface D2";
        const string M1 = "Surface D3";
        const string M2 = "Mesh";
        const string M3 = "Lattice";
        const string M4 = "Frames";
        const string M5 = "Panels";



        public GeometryShellFromGrid() : base("Shell From Grid",
            "Shell", "Create Surface,Mesh or net from a Tree of points",
            Properties.Resources.HeteroTitle, Properties.Resources.GeoSub) { }

        protected override System.Drawing.Bitmap Icon {
            get {
                return Properties.Resources.shell;
            }}
        

        public override Guid ComponentGuid
        {
            get { return new Guid("{1e5d93bd-f364-438a-9f95-63b9a8f53935}"); }
        }

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu) {
            base.AppendAdditionalMenuItems(menu);
            Menu_AppendSeparator(menu);
            for (int i = 0; i < _modes.Count; i++) {
                // The item whose index equals the stored mode is shown checked.
                Menu_AppendItem(menu, _modes[i], Menu_Clicked, true, GetValue("referenceAll", DefaultMode) == i);
            }
        }


        /// <summary>
        /// The clicked item's text is looked up in _modes to recover its index, so the menu labels
        /// must match the list entries exactly.
        /// </summary>
        private void Menu_Clicked(object sender, EventArgs e) {
            RecordUndoEvent("Outmode");
            SetValue("referenceAll", _modes.IndexOf(sender.ToString()));
            ExpireSolution(true);
        }




        public override void CreateAttributes()
        {
            m_attributes = new AttMagicStyleAttribute(this);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {

            pManager.AddPointParameter("Points", "P", "a Point tree as the initiative grid", GH_ParamAccess.tree);


        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {

            pManager.Register_GeometryParam(Properties.Resources.GeoSub, "G", "Surface , Mesh or lattice which is created by grid",GH_ParamAccess.tree);

        }

        protected override void SolveInstance(IGH_DataAccess da)
        {


            var mode = GetValue("referenceAll", DefaultMode);
            Message = _modes[mode];

            GH_Structure<GH_Point> points = new GH_Structure<GH_Point>();
            da.GetDataTree(0, out points);
            // Paths are simplified before grouping, so the grouping keys below come from the
            // simplified paths.
            points.Simplify(GH_SimplificationMode.CollapseAllOverlaps);

            // The surface degree in both directions is mode + 1, so mode 0 gives degree 1 and mode
            // 1 gives degree 2.
            var degree = mode + 1 ;
                    

            // The grouping key is the path without its last element. For example, {0;0}, {0;1} and
            // {0;2} all share the key "{0}" and become three rows of one grid.
            var pathGroups = from path in points.Paths
                    group path by path.CullElement().ToString();


            GH_Structure<IGH_GeometricGoo> output = new GH_Structure<IGH_GeometricGoo>();

            foreach (var pathGroup in pathGroups) {


               var branches = pathGroup.Select(path => points.EnsurePath(path)).ToList();

               var counts = branches.Select(branch => branch.Count).ToList();

               var columns = counts.Min();

               // If the branch counts are 5, 4 and 6, then columns is 4, and gridPoints holds 12
               // points in row order with the extra points dropped.
               var gridPoints = branches.SelectMany((branch) => branch.Take(columns).Select((goo) => goo.Value)).ToList();


               var rows = branches.Count();


                List<IGH_GeometricGoo> outputG = new List<IGH_GeometricGoo>();


                // For Surface we use NurbsSurface.CreateFromPoints to create


                if (mode <2) {

                    outputG.Add(new GH_Surface(NurbsSurface.CreateFromPoints(gridPoints, rows, columns, degree, degree)));

                } else {





                    // This grid has columns × rows vertices. Its intervals do not matter because
                    // the next loop overwrites every vertex with point k, so the vertex order
                    // alone defines the face connectivity.
                    var msh = Mesh.CreateFromPlane(Plane.WorldXY, new Interval(0, 10), new Interval(2, 7), columns - 1, rows - 1);

                    for (int k = 0; k < gridPoints.Count; k++) msh.Vertices.SetVertex(k, gridPoints[k]);


                    List<GH_Line> lines = new List<GH_Line>();


                    switch (mode) {

                        //Create a Mesh Geometry

                        case 2:
                            outputG.Add(new GH_Mesh(msh));
                            break;

                        //Lattice Geometry




                        case 3:

                            // Topology edges list each shared edge once, so each grid segment
                            // yields a single line.
                            var edges = msh.TopologyEdges;

                            for (int k = 0; k < edges.Count;k ++) lines.Add(new GH_Line(edges.EdgeLine(k)));
                            outputG.AddRange(lines);
                            break;


                            //Frames or Panels


                        case 4:
                        case 5:

                            for (int k = 0; k < msh.Faces.Count(); k++) {

                                Point3d[] paneList = new Point3d[5];
                                // Every face of the plane grid is a quad. The fifth point repeats
                                // the first to close the polyline.
                                for (int g = 0; g < 4; g++) paneList[g] = gridPoints[msh.Faces[k][g]];
                                paneList[4] = paneList[0];
                                var frame = new PolylineCurve(paneList);

                                // Mode 4 outputs the closed polyline, and mode 5 outputs a surface
                                // through the same four corners.
                                outputG.Add(mode == 4 ? new GH_Curve(frame) as IGH_GeometricGoo : new GH_Surface(NurbsSurface.CreateFromCorners(paneList[0], paneList[1], paneList[2], paneList[3])));

                            }
                            break;
                    }
                }


                var outpath = new GH_Path(0);
                // Groups whose paths had a single element have the key "{}", and their results are
                // placed on path {0}.
                if (pathGroup.Key != "{}") outpath.FromString(pathGroup.Key);

               output.AppendRange(outputG, outpath);



           }
            


            // The output tree holds one branch per path group.
            da.SetDataTree(0, output);


        }


    }
}
