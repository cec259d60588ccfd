/*
 * Remaps a list of numbers through a bias curve. The numbers are first normalized against a
 * domain, which is either the input's min to max or an optional interval. A quadratic NURBS from
 * (0,0) to (1,1) is bent by a middle control point set from the bias factor. Each normalized value
 * is used as an x position, and the curve's y there is mapped back into the domain. A toggle
 * stored under "bipolarity" switches to a symmetric mode, which measures distance from the domain
 * midpoint and mirrors results about it. BeforeSolveInstance empties Factors, and each solve adds
 * its clamped factor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Geometry;
using Grasshopper.Kernel.Special;
using Rhino;
using Rhino.Collections;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace Heteroptera
{
    public class CubicMapper : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the CubicMapper class.
        /// </summary>
        public CubicMapper() : base("Numbers Biaser", "Biaser",
             "Bias a set of numbers by conic function\nRight click on the component's icon and use \"Bipolar\" mode to bias numbers based on Bipolar Conic Function instead of Conic Function.",
             Properties.Resources.HeteroTitle, Properties.Resources.MathSub)
        { }


        /// <summary>
        /// Refreshed from the stored "bipolarity" value on every pass of the normalizing loop in
        /// SolveInstance.
        /// </summary>
        internal bool Bipolarity = false;
        /// <summary>
        /// Emptied in BeforeSolveInstance, so it holds only the current solution's factors; being a
        /// set, equal factors are kept once.
        /// </summary>
        internal readonly HashSet<double> Factors = new HashSet<double>();

        public override GH_Exposure Exposure => HExposure.FND_Map;

        protected override Bitmap Icon => (Properties.Resources.n_Conicmapper);

        public override Guid ComponentGuid => new Guid("{e676ed31-181c-4e23-baea-0acf99744098}");

        public override void CreateAttributes()
        {
            m_attributes = new CubicMapAttributes(this);
        }

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);
            // The item's checked state mirrors the stored "bipolarity" value, which defaults to
            // false.
            ToolStripMenuItem toolStripMenuItem = Menu_AppendItem(menu, "Symmetrical", new EventHandler(this.Menu_SymmetricalClicked), true, this.GetValue("bipolarity", false));
            toolStripMenuItem.ToolTipText = "Symmetrical Decay";
        }
        public void Menu_SymmetricalClicked(object sender, EventArgs e)
        {
            // The undo record is taken before the flip so undo restores the previous mode;
            // ExpireSolution(true) then recomputes with the new mode.
            this.RecordUndoEvent("bipolarity");
            this.SetValue("bipolarity", !this.GetValue("bipolarity", false));
            this.ExpireSolution(true);
        }
       
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("X", "x", "Numbers to feed", GH_ParamAccess.list);
            pManager.AddNumberParameter("Bias Number", "t", "Number between 0-1 for tendency to Start-End", GH_ParamAccess.item, 0.1);
            pManager.AddIntervalParameter("Interval", "I", "Optional bounding domain", GH_ParamAccess.item);
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_DoubleParam("Value", "V", "The output values", GH_ParamAccess.list);
        }

        /// <summary>
        /// The start tangent points from the origin to a point on the segment from (0.5,0.5) to
        /// (0,1) at the given factor. Factor 0 gives tangent (0.5,0.5), and factor 1 gives (0,1).
        /// </summary>
        internal static Arc CreateArc(double factor)
        {
            var start = new Point3d(0, 0, 0);
            var end = new Point3d(1, 1, 0);
            var mid = new Point3d(0.5, 0.5, 0);
            var control = new Point3d(0.0, 1.0, 0);
            var tangent = (new Line(mid, control).PointAt(factor) - Point3d.Origin);
            return new Arc(start, tangent, end);
        }
        /// <summary>
        /// A cubic with four control points whose inner pair (1-f, f) and (f, 1-f) are reflections
        /// of each other through (0.5,0.5), so the curve is point-symmetric about the square's
        /// centre.
        /// </summary>
        internal static NurbsCurve Createpolarcurve(double factor)
        {

            var controlPoints = new Point3dList(3);
            controlPoints.Add(0, 0, 0);
            controlPoints.Add(1 - factor, factor, 0);
            controlPoints.Add(factor, 1 - factor, 0);
            controlPoints.Add(1, 1, 0);
            return NurbsCurve.Create(false, 3, controlPoints);
        }

        protected override void BeforeSolveInstance()
        {
            Factors.Clear();
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<double> vals = new List<double>();
            double fact = 0;

            da.GetDataList(0, vals);
            da.GetData(1, ref fact);

            //Preparing factor values
            if (fact > 1) fact = 1;
            else if (fact < 0) fact = 0;


            //get the contol arc
            Factors.Add(fact);
            Point3dList controlPoints = new Point3dList(3);
            List<bool> aboveMid = new List<bool>();
            controlPoints.Add(0, 0, 0);
            // The middle control point (1-t, t) sets the bend. With t = 0.5 it lies on the
            // diagonal and the curve is the line y = x. With t = 0.1 it sits at (0.9,0.1), below
            // the diagonal, so outputs fall below inputs.
            controlPoints.Add(1 - fact,fact, 0);
            controlPoints.Add(1, 1, 0);
            NurbsCurve arc = NurbsCurve.Create(false, 2, controlPoints);

            //Determine the domain parameters
            double int_min = vals.Min();
            double int_max = vals.Max();
            Interval interv = new Interval(int_min, int_max);
            da.GetData(2, ref interv);
            double domLength = interv.Length;
            double domMid = interv.Mid;


            //Mapping
            Plane cutPlane = Plane.WorldYZ;
            List<double> normalts = new List<double>();
            List<double> outputs = new List<double>();

            //Control Arc Section
            foreach (double valInlist in vals)
            {
                Bipolarity = GetValue("bipolarity", false);
                // The normal mode gives the fraction along the domain, so 3 in [0,10] becomes 0.3.
                // The symmetric mode gives distance from the midpoint relative to half the length,
                // so both 3 and 7 become 0.4.
                double normalized = (Bipolarity == true) ? Math.Abs(valInlist - domMid) * 2 / domLength :
                                                     interv.NormalizedParameterAt(valInlist); // Normalizing
                // The side of the midpoint is recorded so the symmetric mode can place results
                // above or below it; a value equal to the midpoint counts as below.
                aboveMid.Add(valInlist > domMid);
                normalts.Add(normalized);
            }

            int cntr = -1;
            foreach (double normalt in normalts)
            {
                //Start the counter
                cntr++;
                // WorldYZ has its normal along X, so setting OriginX moves the cut to x = normalt.
                // Clamping to [0,1] keeps the cut within the curve's x range from 0 to 1.
                cutPlane.OriginX = normalt > 0 ? Math.Min(normalt, 1) : 0;
                CurveIntersections results = Intersection.CurvePlane(arc, cutPlane, 0.01);

                //The y Value on the control arc
                double yCrvVal = results[0].PointA.Y;
                // In symmetric mode y is halved and offset from 0.5. y = 0.4 gives 0.7 for a value
                // above the midpoint and 0.3 for one below.
                if (GetValue("bipolarity", false)) yCrvVal = 0.5 + ((aboveMid[cntr]) ? 1 : -1) * yCrvVal / 2;

                //The valid Y value
                double correctdT = interv.ParameterAt(yCrvVal);
                outputs.Add(correctdT);
            }
            Message = (this.GetValue("bipolarity", false)) ? "Symmetric" : "Cubic";
            da.SetDataList(0, outputs);
        }
    }
}
