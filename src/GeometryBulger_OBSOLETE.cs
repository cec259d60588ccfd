/*
 * Computes a displacement vector for one particle point from a list of bulger points, each pushing
 * the particle straight away from itself by its strength divided by the distance. The
 * contributions are summed, scaled by 20 and, in planar mode, stripped of Z. The vector and the
 * moved point are then output. The planar flag is stored as the component value "fito", toggled
 * from the context menu, read at solve time and shown in the message.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Expressions;
using Grasshopper.Kernel.Parameters;
using Heteroptera.Properties;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;

namespace Heteroptera
{
    public class GeometryBulger_OBSOLETE : GH_Component
    {
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public GeometryBulger_OBSOLETE()
            : base("Bulger", "Bulger", "Bulge set of points by some Bulger points\nTransforming Vectors are generated in 3 dimensional space by default, but you can Right click on the component and choose \"Planar\" mode to generate them in xy plane.", Resources.HeteroTitle, Resources.GeoSub)
        {
        }

        protected override Bitmap Icon => Resources.c_Jellum;

        public override Guid ComponentGuid => new Guid("{edd7d08a-7937-4adf-b7e8-6506fba733bc}");

        #region Flat
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);
            // The check mark mirrors the stored flag, which defaults to false, meaning
            // three-dimensional.
            var item = Menu_AppendItem(menu, "Planar", Menu_Clicked, true, GetValue("fito", false));
            item.ToolTipText = "Generate items in Phi Plane";
        }
        public void Menu_Clicked(Object sender, EventArgs e)
        {
            // The undo record is taken before the flag flips, so undo restores the previous mode;
            // ExpireSolution(true) then recomputes with the new setting.
            RecordUndoEvent("fito");
            SetValue("fito", !GetValue("fito", false));
            ExpireSolution(true);
        }
        #endregion

        public override void CreateAttributes()
        {
            m_attributes = new AttMagicStyleAttribute(this);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Particle", "P", "Particle to create tensor from", GH_ParamAccess.item);
            pManager.AddPointParameter("Bulger", "J", "Bulger Points that must use as Daemon source", GH_ParamAccess.list);
            pManager.AddNumberParameter("Strength", "S", "The effect strength", GH_ParamAccess.list, new List<double> { 0.8 });

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_VectorParam("Vector", "V", "Tensor that can be used as transforming vector",GH_ParamAccess.item);
            pManager.Register_PointParam("Result Points", "P", "P+V", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var strengths = new List<double>();
            var particle = new Point3d();
            var bulgers = new List<Point3d>();
            Message = GetValue("fito", false) ? "Planar" : "Three-Dimensional";
            da.GetData(0, ref particle);
            da.GetDataList(1, bulgers);
            da.GetDataList(2, strengths);
            while (strengths.Count < bulgers.Count) strengths.Add(strengths.Last());
            // Pairs each bulger with the strength at its index. The strength list has already been
            // padded by repeating its last value, so strengths [0.5] with three bulgers become
            // 0.5, 0.5, 0.5.
            var weighted = bulgers.Select((p, i) => new { p, i }).Select(x => new KeyValuePair<Point3d, double>(x.p, strengths[x.i]));
            var result = new Vector3d(0, 0, 0);
            foreach (var a in weighted) {
                var diff = particle - a.Key;
                // diff divided by its squared length is a unit vector away from the bulger, scaled
                // by 1/distance. Particle (2,0,0), a bulger at the origin and strength 0.8 give
                // (2,0,0)/4*0.8 = (0.4,0,0).
                var v = diff / Math.Pow(diff.Length, 2) * a.Value;
                result += v;
            }

            // The fixed factor 20 turns the example above into (8,0,0), and the second output into
            // the point (10,0,0).
            var vector = result*20;
            if (GetValue("fito", false)) vector.Z = 0;
            da.SetData(0, vector);
            da.SetData(1, vector + particle);
        }
    }
}
