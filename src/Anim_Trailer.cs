/*
 * Draws motion trails by pairing each point of the current list with the point at the same index
 * from the previous solution. Only the last list is kept, so each solve gives one segment per
 * point, from its last position to its current one.
 */
using System;
using System.Linq;
using System.Xml.XPath;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Plugin;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace Heteroptera
{
    public class AnimTrailer : GH_Component
    {
        /// <summary>
        /// Points from the previous solve. It is null until the first solve, which therefore
        /// outputs no lines.
        /// </summary>
        List<Point3d> _previous;
        public AnimTrailer() : base("Agent Trailer", "Trailer", "Generate a set of lines from each point of current list to their peers from previous list of points", Properties.Resources.HeteroTitle, Properties.Resources.AnimSub)
        { }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.Trailer; } }
        public override Guid ComponentGuid { get { return new Guid("{ef2ee297-cadc-41a4-a239-14adffb129f5}"); } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Set of Points",GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_LineParam("Lines", "L", "Trail of each point", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Point3d> pts = new List<Point3d>();
            DA.GetDataList(0, pts);
            if (_previous != null)
            {
                // Lists of different lengths are paired only up to the shorter one; for example, 5
                // previous points and 3 current points give 3 lines.
                int count = Math.Min(pts.Count, _previous.Count);
                List<Line> lines = new List<Line>();
                for (int i = 0; i < count; i++)
                    lines.Add(new Line(_previous[i], pts[i]));
                DA.SetDataList(0, lines);
            }
            // The current list becomes the set of start points for the next solve.
            _previous = pts;
        }
    }
}
