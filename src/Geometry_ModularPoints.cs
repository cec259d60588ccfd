/*
 * Snaps a point's coordinates to the nearest multiple of a scope size. A context menu chooses
 * which of the X, Y and Z coordinates are snapped. The three choices are stored as component
 * values (X and Y on, Z off by default). SolveInstance reads them on each run and shows the active
 * axes as the component message.
 */
using System;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Heteroptera.Properties;
using Grasshopper.Kernel.Parameters;

namespace Heteroptera
{
    public class GeometryModularpoints : GH_Component
    {
        public GeometryModularpoints()
          : base("Modular Points", "Modular",
              "Modularize(digitize) a point by specific Scope size" + "\n" +
              "Right click on ModularPoints icon to choose Which Directions (X/Y/Z) are affected by Modularpoints",
              Resources.HeteroTitle, Resources.GeoSub)
        { }

        //Custom Exposure attribute
        public override GH_Exposure Exposure => HExposure.EXP_ForStuff;
        protected override System.Drawing.Bitmap Icon => Resources.pointmodul;
        public override Guid ComponentGuid => new Guid("{4592834c-3a89-422d-a2c1-ef2c35efe477}");



        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            GH_DocumentObject.Menu_AppendSeparator(menu);
            // Each item's check mark reflects the stored value, using the same defaults as
            // Menu_Clicked and SolveInstance.
            GH_DocumentObject.Menu_AppendItem(menu, "X", Menu_Clicked, true, GetValue("fitoX", true)).ToolTipText = "Affect on X direction";
            GH_DocumentObject.Menu_AppendItem(menu, "Y", Menu_Clicked, true, GetValue("fitoY", true)).ToolTipText = "Affect on Y direction";
            GH_DocumentObject.Menu_AppendItem(menu, "Z", Menu_Clicked, true, GetValue("fitoZ", false)).ToolTipText = "Affect on Z direction";
        }


        /// <summary>
        /// The clicked item's text identifies the axis. The undo record is taken before the stored
        /// value flips, and expiring the solution reruns SolveInstance so the message and output
        /// update.
        /// </summary>
        public void Menu_Clicked(object sender, EventArgs e)
        {
            RecordUndoEvent("Enabled Changed");
            if (sender.ToString() == "X")
                SetValue("fitoX", !GetValue("fitoX", true));
            else if (sender.ToString() == "Y")
                SetValue("fitoY", !GetValue("fitoY", true));
            else if (sender.ToString() == "Z")
                SetValue("fitoZ", !GetValue("fitoZ", false));

            axesChanged = true;
            ExpireSolution(true);
        }


        bool axesChanged = false;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Point", "P", "Point to Digitize", GH_ParamAccess.item);
            pManager.AddNumberParameter("Scope", "S", "Digitizing scope size", GH_ParamAccess.item, 0.25);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_PointParam("Point", "P", "Digitized Point", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            //show Tag supposed to be.
            if (axesChanged || GetValue("Enabled Changed", true))
            {
                // For example, with X and Z enabled the message reads XZ; with none enabled it is
                // empty.
                string axes = (GetValue("fitoX", true) ? "X" : "") + (GetValue("fitoY", true) ? "Y" : "") + (GetValue("fitoZ", false) ? "Z" : "");
                this.Message = axes;
                axesChanged = false;
            }

            Point3d Pt = new Point3d();
            da.GetData(0, ref Pt);
            double Scope = 0.0;
            da.GetData(1, ref Scope);
            // A scope of zero or less leaves the point unchanged, which also keeps Modularize from
            // dividing by zero.
            if (Scope > 0)
            {
                if (GetValue("fitoX", true)) Pt.X = Modularize(Pt.X, Scope);
                if (GetValue("fitoY", true)) Pt.Y = Modularize(Pt.Y, Scope);
                if (GetValue("fitoZ", false)) Pt.Z = Modularize(Pt.Z, Scope);
            }
            da.SetData(0, Pt);
        }
        private void Tinota()
        {
        }
        //The private function that do the Modularing job.
        private double Modularize(double value, double scope)
        {
            // Math.Round rounds halves to even by default. With scope 0.25: 0.3 gives 1.2 → 1 →
            // 0.25, 0.375 gives 1.5 → 2 → 0.5, and 0.125 gives 0.5 → 0 → 0.
            return Math.Round(value / scope) * scope;
        }
    }
}
