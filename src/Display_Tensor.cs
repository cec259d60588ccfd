/*
 * Samples a field at a list of points, outputs the tensor vector, its length and a colour for each
 * point, and draws each sample as a coloured arrow in the viewport. BeforeSolveInstance empties
 * the arrow and colour lists, each SolveInstance call appends its samples to them, and
 * DrawViewportWires reads them afterwards, so the preview shows every sample from the latest
 * solution.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Heteroptera
{
    public class DisplayVector_in_field : GH_Component
    {
        /// <summary>
        /// Arrows and colors are filled in step, so index i of one matches index i of the other;
        /// they keep their contents between the solution and the redraw.
        /// </summary>
        List<Line> arrows = new List<Line>();
        List<Color> colors = new List<Color>();

        public DisplayVector_in_field()
            : base("Display Tensor", "Field@Point", "Display Field at point", Properties.Resources.HeteroTitle, Properties.Resources.GeoSub)
        {

        }

        public override GH_Exposure Exposure
        {
            get
            {
                return HExposure.EXP_FieldUtility;
            }
        }


        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddFieldParameter("Field", "F", "Field to evaluate", GH_ParamAccess.item);
            pManager.AddPointParameter("Point", "P", "Point to evaluate at", GH_ParamAccess.list);
            // Hides the preview of the sample points so only the arrows are drawn.
            pManager.HideParameter(1);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_VectorParam("Tensor", "T", "Field tensor at sample location", GH_ParamAccess.list);
            pManager.Register_DoubleParam("Scale", "S", "Scalar Value", GH_ParamAccess.list);
            pManager.Register_ColourParam("Color", "C", "Directional color of the tensor at sample location", GH_ParamAccess.list);
        }


        protected override void BeforeSolveInstance()
        {

            base.BeforeSolveInstance();
            // The lists are reset once per solution rather than inside SolveInstance, which can
            // run several times in one solution when the inputs hold several items or branches.
            arrows = new List<Line>();
            colors = new List<Color>();
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Field field = null;
            DA.GetData<GH_Field>(0, ref field);
            List<Point3d> pts = new List<Point3d>();

            DA.GetDataList(1, pts);

            // Each line runs from the sample point to that point plus the field tensor there, so
            // its Direction equals the tensor; for example, tensor (0,0,2) at (1,1,0) gives a line
            // ending at (1,1,2).
            List<Line> lines = pts.Select(i => new Line(i, i + field.TensorAt(i))).ToList();
            List<Vector3d> vecs = lines.Select(i => i.Direction).ToList();
            List<Color> tensorColors = vecs.Select(i => new VectorX(i).TensColor()).ToList();

            arrows.AddRange(lines);
            colors.AddRange(tensorColors);
            DA.SetDataList(0, vecs);
            // The Scale output is the tensor length, taken from the same vectors as the Tensor
            // output.
            DA.SetDataList(1, vecs.Select(i => i.Length));
            DA.SetDataList(2, tensorColors);


        }



        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            base.DrawViewportWires(args);
            if (Locked) return;
            if (arrows.Count == 0) return;

            // Zip pairs each arrow with its colour; the arrowhead size is an eighth of the arrow
            // length, so an arrow of length 4 gets a 0.5 head.
            arrows.Zip(colors, (a, c) => new { a, c }).ToList().ForEach(i =>
           args.Display.DrawLineArrow(i.a, i.c, 1, i.a.Length / 8));


        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.f_tensor_Display;
            }
        }


        public override Guid ComponentGuid
        {
            get { return new Guid("b0eb2796-9ea6-4019-9854-07e94a4952df"); }
        }
    }
}
