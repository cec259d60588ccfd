/*
 * Builds a grid of points on a rectangle's plane, with each point's normalized U and V parameters.
 * The right-click menu stores two flags, "Compact" and "FitSize", in the component's value table.
 * BeforeSolveInstance copies them into fields before each solve. SolveInstance then uses them to
 * choose a branch. Compact mode hands the whole job to HexGrider.HexGrid. Otherwise a square grid
 * is laid out row by row, and each row is written to its own tree branch in all three outputs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Heteroptera
{
    public class GeometryGrid : GH_Component
    {
        public GeometryGrid() : base ("Rectangle Grid", "Grid", "Create a grid of points using a rectangle\nIf you're not satisfied using Exact Size of the cells, you can Right click on the component and choose \"FitSize\" to Fit the grid in the Base Rectangle", Properties.Resources.HeteroTitle, Properties.Resources.GeoSub) { }
        public override GH_Exposure Exposure { get { return HExposure.EXP_ForStuff; } }
        protected override Bitmap Icon => global::Heteroptera.Properties.Resources.R_Grid;
        public override Guid ComponentGuid => new Guid("{ff8bc7e5-fbec-47b6-b3d3-f5030f7df220}");
        public override void CreateAttributes() { m_attributes = new AttMagicStyleAttribute(this); }
        private bool Ishex;
        private bool IsFit;
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            // The flags are re-read here so the checkmarks match the stored values, even before
            // any solve has refreshed the fields.
            IsFit = GetValue("FitSize", false);
            Ishex = GetValue("Compact", false);
            Menu_AppendSeparator(menu);
            Menu_AppendItem(menu, "Compact", Menu_Clicked, true, Ishex).ToolTipText = "Use circle-packing (hexagrid) method for generating points ";
            // Fit Size can only be clicked while Compact is off, because the compact branch in
            // SolveInstance never reads IsFit.
            Menu_AppendItem(menu, "Fit Size", Menu_Clicked,!Ishex, IsFit).ToolTipText = "Changing the size value insignificantly in order to fit the grid in the rectangle";
        }
        public void Menu_Clicked(object sender, EventArgs e)
        {
            RecordUndoEvent("options");
            // The menu item's text tells the two items apart. Any sender whose text is not exactly
            // "Fit Size" toggles Compact instead.
            if (sender.ToString() == "Fit Size") SetValue("FitSize", !IsFit);
            else SetValue("Compact", !Ishex);
            ExpireSolution(true);
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddRectangleParameter("Rectangle", "R", "Domain of the grid", GH_ParamAccess.item, new Rectangle3d(Plane.WorldXY,10,6));
            pManager.AddNumberParameter("Size", "S", "Distance between points of the grid", GH_ParamAccess.item, 1.0);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_PointParam("Points", "P", "Grid Points",GH_ParamAccess.tree);
            pManager.Register_DoubleParam("U", "U", "Normalized U parameter",GH_ParamAccess.tree);
            pManager.Register_DoubleParam("V", "V", "Normalized V parameter", GH_ParamAccess.tree);
        }
        protected override void BeforeSolveInstance()
        {
            IsFit = GetValue("FitSize", false);
            Ishex = GetValue("Compact", false);
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            Rectangle3d rec = new Rectangle3d();
            double size = 1.0;
            da.GetData(0,ref rec);
            da.GetData(1, ref size);
            Plane plane = rec.Plane;
            GH_Structure<GH_Point> gridPoints = new GH_Structure<GH_Point>();
            GH_Structure<GH_Number> U = new GH_Structure<GH_Number>();
            GH_Structure<GH_Number> V = new GH_Structure<GH_Number>();
            int count = 0;
            if (Ishex)
            {
                Message = "Compact Grid";
                // All three outputs come from the helper. The first input's target path is passed
                // in, so the helper decides the branch layout.
                DataTree<Point3d> points = HexGrider.HexGrid(rec, size,da.ParameterTargetPath(0),out DataTree<double>u,out DataTree<double>v);
                da.SetDataTree(0,points);
                da.SetDataTree(1, u);
                da.SetDataTree(2,v);
            }
                
            else
            {
                Message = IsFit ? "Fit Size" : "Exact Size";
                // Cell counts use Math.Round, which rounds halves to even by default. For a 10 × 6
                // rectangle with size 3, XN = round(3.33) = 3 and YN = 2, which gives 4 × 3
                // points.
                int XN = (int)Math.Round(rec.Width / size);
                int YN = (int)Math.Round(rec.Height / size);
                // In Fit Size mode the spacing is stretched to fill the rectangle exactly. For
                // example, 10 / 3 gives spacing 3.333, so the columns land at both edges.
                double xsize = rec.Width / XN;
                double ysize = rec.Height / YN;
                double x = rec.X.Min;
                double y = rec.Y.Min;
                if (!IsFit)
                {
                    // In exact mode the spacing stays at size, and the grid is centred by shifting
                    // half the overshoot. With width 10 and size 3, the span is 9, so x moves 0.5
                    // inward and the columns sit at 0.5, 3.5, 6.5 and 9.5 from the left edge.
                    x -= (size * XN - rec.Width) / 2.0;
                    y -= (size * YN - rec.Height) / 2.0;
                    xsize = size;
                    ysize = size;
                }
                // The loops use <= so that there are XN + 1 columns and YN + 1 rows of points.
                for (int i = 0; i <= YN; i++)
                {
                    // The first path index is the run, so each input rectangle gets its own group
                    // of row branches.
                    GH_Path path = new GH_Path(RunCount - 1, count);
                    for (int j = 0; j <= XN; j++)
                    {
                        double pox = j * xsize + x;
                        double poy = i * ysize + y;
                        // pox and poy are coordinates in the rectangle's plane. PointAt maps them
                        // into world space.
                        gridPoints.Append(new GH_Point(plane.PointAt(pox, poy)), path);
                        // In exact mode the grid can overhang the rectangle, so U or V can fall
                        // slightly below 0 or above 1.
                        U.Append(new GH_Number(rec.X.NormalizedParameterAt(pox)), path);
                        V.Append(new GH_Number(rec.Y.NormalizedParameterAt(poy)), path);
                    }
                    count++;
                }
                da.SetDataTree(0, gridPoints);
                da.SetDataTree(1, U);
                da.SetDataTree(2, V);
            }
           
        }
    }
}
