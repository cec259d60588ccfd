/*
 * Draws, for each input point, one arrow per attractor and outputs how strongly the attractors
 * pull on that point. Each vector from the point to an attractor is divided by its squared length,
 * so its direction is kept and its length becomes one over the distance. The component then
 * outputs those vectors together with their largest and mean lengths. Every solve appends preview
 * lines and centres to two shared lists, which BeforeSolveInstance empties and the viewport draw
 * methods read. A context-menu flag, stored with SetValue, chooses how the preview arrows are
 * scaled and what message is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Rhino.Geometry;

namespace Heteroptera
{
    /// <summary> class of vector Caculator components</summary>
    public class Geometry_EffectiveVectors_OBSOLETE : GH_Component
    {
        /// <summary>
        /// Preview arrows from every SolveInstance call of the current solution; SolveInstance only
        /// appends to this list.
        /// </summary>
        List<Line> lines;
        /// <summary>
        /// Input points that are drawn as active points beside the arrows.
        /// </summary>
        List<Point3d> centers;

        public Geometry_EffectiveVectors_OBSOLETE() : base("Effective Vectors", "VFX", "The effective attraction vector", Properties.Resources.HeteroTitle, Properties.Resources.GeoSub) { }
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of nodes to calculate the value from", GH_ParamAccess.item);
            pManager.AddPointParameter("Attractors", "A", "List of Attractor Points", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_VectorParam("Vector", "V", "The  Bounded (normalized Set) respectively effective vectors", GH_ParamAccess.item);
            pManager.Register_DoubleParam("Max", "S", "The maximum intensity", GH_ParamAccess.item);
            pManager.Register_DoubleParam("Mean", "M", "The Average intensity", GH_ParamAccess.item);
        }

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);
            Menu_AppendItem(menu, "Normalized Vectors", Menu_NormalizedClicked,
              enabled: true, // always enable this option
              @checked: !GetValue(Properties.Resources.IsNormal, false)
              ).ToolTipText =
              " displays vectors proportionally with applying a weight , otherwise the normalized vector would be displayed";
            Menu_AppendSeparator(menu);
        }
        /// <summary>
        /// Flips the stored flag and records an undo step first, so the toggle can be undone.
        /// Expiring the solution reruns SolveInstance, which rebuilds the preview with the new
        /// scale.
        /// </summary>
        public void Menu_NormalizedClicked(Object sender, EventArgs e)
        {
            RecordUndoEvent("Enabled Changed");
            SetValue(Properties.Resources.IsNormal, !this.GetValue(Properties.Resources.IsNormal, false));
            this.ExpireSolution(true);
        }

        /// <summary>
        /// Runs once before the per-item SolveInstance calls. Replacing both lists here keeps
        /// arrows from an earlier solution from piling up in the preview.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            base.BeforeSolveInstance();
            lines = new List<Line>();
            centers = new List<Point3d>();
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Point3d node = new Point3d();
            List<Point3d> attractors = new List<Point3d>();

            DA.GetData(0, ref node);
            DA.GetDataList(1, attractors);

            centers.Add(node);

            // Each vector points from the node towards its attractor.
            List<Vector3d> Vecs = new List<Vector3d>(attractors.Select(i => i - node));

            List<Vector3d> nVecs = new List<Vector3d>();

            IEnumerable<double> all = Vecs.Select(i => i.Length);
            double mean = 0;
            double actualmax = 0;

            double avg = all.Average();

            // Dividing by the squared length turns a vector of length d into one of length 1/d. An
            // attractor 4 units away gives length 0.25, and one 2 units away gives 0.5.
            nVecs = Vecs.Select(i => i / (i.SquareLength)).ToList();


            // The largest 1/d belongs to the nearest attractor. With distances 2 and 4 the max is
            // 0.5 and the mean is 0.375. An empty attractor list makes these LINQ aggregates
            // throw.
            actualmax = nVecs.Max(i => i.Length);

            mean = nVecs.Average(i => i.Length);


            // When the flag is set, the arrows use the raw 1/d vectors. Otherwise each arrow is
            // multiplied by the mean, so in the example above the 0.5 vector is drawn with a
            // length of 0.1875.
            double scale = (GetValue(Properties.Resources.IsNormal, false)) ? 1 : (mean);
            lines.AddRange(nVecs.Select(i => new Line(node, node + i * scale)));

            Message = GetValue(Properties.Resources.IsNormal, false) ? "" : "Normalized";
            DA.SetDataList(0, nVecs);
            DA.SetData(1, actualmax);
            DA.SetData(2, mean);

        }

        /// <summary>
        /// An empty clipping box keeps the preview arrows from enlarging the viewport's zoom
        /// bounds.
        /// </summary>
        public override BoundingBox ClippingBox => BoundingBox.Empty;
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // Nothing is drawn for a locked component or when no solve has added lines.
            if (Locked) { return; }
            if (lines.Count == 0) { return; }
            // The arrow colour follows the component's selection on the canvas.
            Color c = Attributes.Selected ? Color.SeaGreen : Color.LightGray;
            args.Display.DrawArrows(lines.ToArray(), c);
            centers.ForEach(i => args.Display.DrawActivePoint(i));
        }
        public override void DrawViewportMeshes(IGH_PreviewArgs args) { }
        protected override System.Drawing.Bitmap Icon => Properties.Resources.g_effective_Vector;
        public override Guid ComponentGuid => new Guid("3dbfbf59-4ff3-432f-b0b7-ed8a48981fd6");
    }
}
