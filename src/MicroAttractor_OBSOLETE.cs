/*
 * Scores every point of an input tree by its distances to a set of attractor geometries, then
 * normalizes the scores. Points, lines, curves, meshes and breps or surfaces are sorted by wrapper
 * type. Each point gathers one distance per attractor, and jellum folds these into a single value.
 * A context-menu flag decides whether normalization gets the minimum and maximum of the whole tree
 * or runs on each branch without them. The normalized values become heat-gradient colours, cached
 * with their points for the viewport preview.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI.Gradient;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;
using Heteroptera.Properties;

namespace Heteroptera
{
    public class MicroAttractor_OBSOLETE : GH_Component
    {
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        readonly GH_Gradient _gradient = GH_Gradient.Heat();

        public MicroAttractor_OBSOLETE()
            : base("Attractor", "Attractor", "Quick multi-attractor to return a congestive value between 0~1 by curves or points", Resources.HeteroTitle, Resources.GeoSub)
        {
        }

        protected override Bitmap Icon => Resources.jelum_attractor;

        public override Guid ComponentGuid => new Guid("{b6f0a9e5-fa74-4696-8807-32870aef2b5c}");

        public override void CreateAttributes()
        {
            m_attributes = new AttMagicStyleAttribute(this);
        }

        #region Tree
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);
            // The flag defaults to true, so tree-wide normalization is on until it is toggled.
            var item = Menu_AppendItem(menu, "Tree Normalizer", Menu_Clicked, true, GetValue("istree", true));
            item.ToolTipText = "Normalize numbers within all values in the tree";
        }
        public void Menu_Clicked(Object sender, EventArgs e)
        {
            RecordUndoEvent("Tree/List");
            SetValue("istree", !GetValue("istree", true));
            ExpireSolution(true);
        }
        #endregion

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGeometryParameter("Attractors", "J", "Set of points or curves to define attractor system by", GH_ParamAccess.list);
            pManager.AddPointParameter("Points", "P", "Set of nodes to calculate the value from", GH_ParamAccess.tree);
            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.Register_DoubleParam("Value", "V", "The set of Values between 0~1 per each point", GH_ParamAccess.list);
        }

        List<Color> _cols;
        List<Point3d> _points;

        protected override void BeforeSolveInstance()
        {
            // These caches are reset once per solution rather than per iteration, so points and
            // colours from every SolveInstance call accumulate for DrawViewportWires.
            _points = new List<Point3d>();
            _cols = new List<Color>();
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var tree = new GH_Structure<GH_Point>();

            var attractors = new List<IGH_Goo>();

            da.GetDataList(0, attractors);

            da.GetDataTree(1, out tree);
            var istree = GetValue("istree", true);
            Message = istree ? "Tree" : "List";
            // Attractor items of any other wrapper type match none of these filters and are
            // skipped.
            var mycurves = attractors.OfType<GH_Curve>().ToList().Select(s => s.Value).ToList();
            var mylines = attractors.OfType<GH_Line>().ToList().Select(s => s.Value).ToList();
            var mypoints = attractors.OfType<GH_Point>().ToList().Select(s => s.Value).ToList();
            var mymesh = attractors.OfType<GH_Mesh>().ToList().Select(s => s.Value).ToList();
            var mybrep = attractors.OfType<GH_Brep>().ToList().Select(s => s.Value).ToList();
            // Surfaces join the brep list because their wrapped values are Breps, measured the
            // same way through ClosestPoint.
            mybrep.AddRange(attractors.OfType<GH_Surface>().Select(s => s.Value));

            var dt = new DataTree<double>();
            
            foreach (var path in tree.Paths) {
                var branchPoints = tree.EnsurePath(path).Select(i => i.Value).ToList();
                var values = new List<double>();

                foreach (var sp in branchPoints) {
                    var distances = mypoints.Select(jj => jj.DistanceTo(sp)).ToList();
                    // false measures to the infinite line through the segment rather than to the
                    // segment itself.
                    distances.AddRange(mylines.Select(jj => jj.DistanceTo(sp, false)));
                    distances.AddRange(mybrep.Select(jj => sp.DistanceTo(jj.ClosestPoint(sp))));
                    distances.AddRange(mymesh.Select(jj => sp.DistanceTo(jj.ClosestPoint(sp))));
                    foreach (var c in mycurves) {
                        double t;
                        // Curves need the closest parameter first, then PointAt turns it into the
                        // point to measure to.
                        c.ClosestPoint(sp, out t);
                        distances.Add(sp.DistanceTo(c.PointAt(t)));
                    }
                    values.Add(jellum(distances));
                }
                dt.AddRange(values, path);
            }

            var allValues = dt.AllData();
            var minValue = allValues.Min();
            var maxValue = allValues.Max();

            foreach (var branch in dt.Branches)
            {
                var branchValues = branch.ToList();
                // In tree mode every branch is scaled by the same minimum and maximum, taken over
                // all branches, so values compare across branches.
                var normalized = istree ? branchValues.Normalize(minValue, maxValue) : branchValues.Normalize();
                branch.Clear();
                branch.AddRange(normalized.ToList());
            }
            // Values are fed as 1 - i, which runs the gradient in the opposite direction to the
            // score.
            _cols.AddRange(dt.AllData().Select(i => _gradient.ColourAt(1 - i)));
            _points.AddRange(tree.FlattenData().Select(i => i.Value));
            da.SetDataTree(0, dt);
        }
        /// <summary>
        /// Multiplies all distances and raises the product to -0.01/n. Distances 2 and 8 give
        /// 16^(-0.005) ≈ 0.986, so larger distances give smaller values that stay close to 1.
        /// </summary>
        public static double jellum(IEnumerable<double> x) => Math.Pow(x.Aggregate(1.0, (current, i) => current * i), -(0.01 / x.Count()));
        /// <summary>
        /// This overload uses the same fold with no seed and a caller-chosen exponent k/-n. With k
        /// = 1, distances 2 and 8 give 16^(-0.5) = 0.25.
        /// </summary>
        public static double jellum(IEnumerable<double> x, double k) => Math.Pow(x.Aggregate((current, i) => current * i), k / -x.Count());

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            if (Locked) return;
            // Draws the j-th cached point in the j-th cached colour.
            for (var j = 0; j < _points.Count; j++) args.Display.DrawPoint(_points[j], PointStyle.Simple, 5, _cols[j]);
        }

        Color ColourAt(double i) => _gradient.ColourAt(1 - i);
    }
}
