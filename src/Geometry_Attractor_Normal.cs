/*
 * Assigns each input point a value from its distances to a set of attractors, then normalizes the
 * values and previews them as coloured points. Both components reset their point and colour lists
 * in BeforeSolveInstance and append to them on every SolveInstance call, so one solution's
 * iterations add up. DrawViewportWires then pairs the two lists by index. The hidden older
 * component weights each attractor by a strength and a coefficient. The current one accepts
 * several geometry types and reduces their distances with jellum.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Gradient;
using Grasshopper.Kernel;
using Heteroptera.Properties;
using Rhino.Display;
using System.Linq;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Heteroptera
{
    /// <summary>
    /// A fast jellum function
    /// </summary>
    public class Pro_Attractor_OBSOLETE : GH_Component
    {
        private List<Color> cols;
        private List<Point3d> points;
        private readonly GH_Gradient gradient = GH_Gradient.Heat();

        public Pro_Attractor_OBSOLETE()
            : base("Bio Attractor", "Biottractor", "Advanced multi-attraction system for finding a Congestive value ", Resources.HeteroTitle, Resources.GeoSub)
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override Bitmap Icon => Resources.attractori;
        public override Guid ComponentGuid => new Guid("{03D2918C-519B-49E9-9ED4-DE17E509B89C}");

        public override void CreateAttributes()
        {
            m_attributes = new AttMagicStyleAttribute(this);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Attractor", "A", "Points as attractor", GH_ParamAccess.list);
            pManager.AddPointParameter("Points", "P", "Points to calculate from", GH_ParamAccess.list);
            pManager.AddNumberParameter("Strength", "S", "Strength of  each jellum [0~1]", GH_ParamAccess.list, new List<double> { .5 });
            pManager.AddNumberParameter("Coefficient ", "C", "Coefficient number  that can be >0 or <0  ", GH_ParamAccess.item, 10);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_DoubleParam("Value", "V", "Output value per each point", GH_ParamAccess.list);
        }

        protected override void BeforeSolveInstance()
        {
            points = new List<Point3d>();
            cols = new List<Color>();
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var targets = new List<Point3d>();
            var attractors = new List<Point3d>();
            var coefficient = 1d;
            var strengths = new List<double>();

            DA.GetDataList(0, attractors);
            DA.GetDataList(1, targets);
            DA.GetDataList(2, strengths);
            DA.GetData(3, ref coefficient);

            // Strengths are matched to attractors by index. Once the list runs out, its last entry
            // is reused for the remaining attractors.
            var lastStrengthIndex = strengths.Count - 1;

            var values = new List<double>();

            foreach (var p in targets)
            {
                var distances = attractors.Select(item => p.DistanceTo(item)).ToList();


                double power = 1;
                var i = 0;
                foreach (var distance in distances)
                {
                    var strength = Heterotools.Bound(strengths[i]);
                    // Each attractor contributes strength^(-coefficient/distance), so nearer
                    // attractors weigh more. For example, with strength 0.5, coefficient 10 and
                    // distance 2, the weight is 1024 and its square root is 32.
                    var weight = Math.Pow(strength, -coefficient);
                    if (i < lastStrengthIndex)
                        i++;


                    power *= Math.Pow(weight, 1 / distance); // Harmonize based root values
                }

                values.Add(power);
            }

            DA.SetDataList(0, Heterotools.Normalize(values));
            // Recored last values to show in Viewport
            cols.AddRange(values.Select(i => gradient.ColourAt(1 - i)));
            points.AddRange(targets);
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            if (Locked) return;
            for (var i = 0; i < points.Count; i++)
                args.Display.DrawPoint(points[i], default(PointStyle), 5, cols[i]);

        }
    }

    /// <summary>
    /// Magnetized Attractor component
    /// </summary>
    public class Geometry_Attractor_Normal : GH_Component
    {
        private List<Color> _cols;
        private List<Point3d> _points;
        private readonly GH_Gradient _gradient = GH_Gradient.Heat();

        public Geometry_Attractor_Normal() : base("Attractor", "Attractor", "Magnetic attractor with normal value. It is an quick multi-type  multi-attractor returning a congestive always-normal value between 0~1", Resources.HeteroTitle, Resources.GeoSub)
        {

        }

        protected override Bitmap Icon => Resources.jelum_attractor;
        public override GH_Exposure Exposure => HExposure.EXP_Attractor;

        public override void CreateAttributes()
        {
            m_attributes = new AttMagicStyleAttribute(this);
        }

        public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);

            // The checked state mirrors the stored "istree" flag, which defaults to true.
            Menu_AppendItem(menu, "Tree Normalizer", Menu_Clicked, true, GetValue("istree", true)).ToolTipText = "Normalize numbers within all values in the tree";
        }


        public void Menu_Clicked(Object sender, EventArgs e)
        {
            RecordUndoEvent("Tree/List");
            // Toggling the flag and then expiring with recompute re-runs the solution, so the new
            // normalization mode takes effect at once.
            SetValue("istree", !GetValue("istree", true));
            ExpireSolution(true);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of nodes to calculate the value from", GH_ParamAccess.tree);
            pManager.AddGeometryParameter("Attractors", "A", "List of Points, Curves, Meshes, Surfaces or Breps as an attractor set", GH_ParamAccess.list);

            // Points are optional, so the component can run with no points at all.
            pManager[0].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_DoubleParam("Value", "V", "The set of Values between 0~1 per each point", GH_ParamAccess.list);
        }

        protected override void BeforeSolveInstance()
        {
            _points = new List<Point3d>();
            _cols = new List<Color>();
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var source = new GH_Structure<GH_Point>();
            var attractors = new List<IGH_Goo>();
            da.GetDataList(1, attractors);
            da.GetDataTree(0, out source);
            var normalization = GetValue("istree", true);
            Message = normalization ? "Tree" : "List";

            // Attractors are split by wrapper type. Any other goo type is dropped silently.
            var crvs = attractors.OfType<GH_Curve>().ToList().Select(s => s.Value).ToList();
            var lines = attractors.OfType<GH_Line>().ToList().Select(s => s.Value).ToList();
            var points = attractors.OfType<GH_Point>().ToList().Select(s => s.Value).ToList();
            var meshes = attractors.OfType<GH_Mesh>().ToList().Select(s => s.Value).ToList();
            var breps = attractors.OfType<GH_Brep>().ToList().Select(s => s.Value).ToList();
            // Surfaces join the brep list because both are measured with the same ClosestPoint
            // call.
            breps.AddRange(attractors.OfType<GH_Surface>().ToList().Select(s => s.Value));

            var dt = new DataTree<double>();
            foreach (var path in source.Paths)
            {
                var branchPoints = source.EnsurePath(path).Select(i => i.Value).ToList();
                var values = new List<double>();
                foreach (var sp in branchPoints) // cal all
                {
                    var distances = points.Select(jj => jj.DistanceTo(sp)).ToList();
                    // Passing false measures to the infinite line through the segment rather than
                    // to the segment itself.
                    distances.AddRange(lines.Select(jj => jj.DistanceTo(sp, false)));
                    distances.AddRange(breps.Select(jj => sp.DistanceTo(jj.ClosestPoint(sp))));
                    distances.AddRange(meshes.Select(jj => sp.DistanceTo(jj.ClosestPoint(sp))));

                    foreach (var jj in crvs)
                    {
                        // The distance is taken to the curve point at the returned parameter, and
                        // the success flag is not checked.
                        jj.ClosestPoint(sp, out var t);
                        distances.Add(sp.DistanceTo(jj.PointAt(t)));
                    }

                    values.Add(jellum(distances));
                }
                // Values keep the source branch paths, so the output tree mirrors the input tree.
                dt.AddRange(values, path);
            }

            var allValues = dt.AllData();
            // DefaultIfEmpty makes an empty tree give a minimum and maximum of 0 instead of
            // throwing.
            var minValue = allValues.DefaultIfEmpty().Min();
            var maxValue = allValues.DefaultIfEmpty().Max();

            foreach (var branch in dt.Branches)
            {
                var branchValues = branch.ToList();
                // In Tree mode every branch is scaled with the tree-wide minimum and maximum, so
                // values stay comparable across branches. In List mode each branch is normalized
                // with no bounds passed.
                var normalized = normalization ? Heterotools.Normalize(branchValues, minValue, maxValue) : Heterotools.Normalize(branchValues);
                branch.Clear();
                branch.AddRange(normalized.ToList());
            }


            // Colours follow the flattened normalized values, in the same order as the flattened
            // source points added on the next line.
            _cols.AddRange(dt.AllData().Select(i => _gradient.ColourAt(1 - i)));
            _points.AddRange(source.FlattenData().Select(i => i.Value));
            da.SetDataTree(0, dt);
        }

        /// <summary>
        /// Returns the geometric mean of the distances raised to -0.01, so smaller distances give
        /// larger values. For example, distances 1 and 4 give a product of 4, and 4^(-0.005) ≈
        /// 0.9931.
        /// </summary>
        public static double jellum(IEnumerable<double> x)
        {
            return Math.Pow(x.Aggregate(1d, (current, i) => current * i), -0.01 / x.Count());
        }

        /// <summary>
        /// Same reduction with a caller-chosen exponent k. Because Aggregate has no seed here, an
        /// empty sequence throws InvalidOperationException.
        /// </summary>
        public static double jellum(IEnumerable<double> x, double k)
        {
            return Math.Pow(x.Aggregate((current, i) => current * i), k / -x.Count());
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // Nothing is drawn while the component is locked.
            if (Locked) return;
            for (var i = 0; i < _points.Count; i++)
                args.Display.DrawPoint(_points[i], default(PointStyle), 5, _cols[i]);
        }

        public override Guid ComponentGuid => new Guid("1ed2e466-91c8-46db-be8e-4d3b14fc9144");
    }
}
