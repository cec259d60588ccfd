/*
 * A Grasshopper component that bakes geometry into Rhino using a grouping mode picked from its
 * context menu. The chosen mode is stored as an integer under the key referenceAll, read back in
 * BeforeSolveInstance before each solution and shown as the checked menu item. The static
 * layerindex helper finds or creates a layer by name and is also used by NetworkPointNumber.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using System.Drawing;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Gradient;

using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Geometry;
using Grasshopper.Kernel.Geometry.SpatialTrees;
using Grasshopper.Kernel.Types.Transforms;
using Rhino.Commands;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Command = Rhino.Commands.Command;

namespace Heteroptera
{
    public partial class Tools_Quickbake : GH_Component
    {
        private int historyGroup,mode = 0;

        /// <summary>
        /// Ids of the objects baked in the current solution; BeforeSolveInstance empties this list
        /// every time.
        /// </summary>
        private List<System.Guid> guids = new List<System.Guid>();
        private List<int> allHistoriesGroup = new List<int>();
        /// <summary>
        /// A mode is stored as its position in this list, so the order of entries defines the
        /// meaning of a stored value.
        /// </summary>
        readonly List<string> Modes = new List<string> { "No Group", "Temporary Bake", "Group Branch", "Group Each History", "Group All Histories", "Group Each Step" };


        readonly RhinoDoc doc = RhinoDoc.ActiveDoc;



        private Dictionary<int, int> stepGroups = new Dictionary<int, int>();


        public Tools_Quickbake()
            : base("Quick Baker", "QB", "Just Bake it!",
                Properties.Resources.HeteroTitle, Properties.Resources.ToolSub)
        {

        }


        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalMenuItems(menu);

            Menu_AppendSeparator(menu);

            for (int i = 0; i < Modes.Count; i++)
            {

                // An item is checked when its index equals the stored mode, which defaults to 0
                // (No Group).
                Menu_AppendItem(menu, Modes[i], Menu_Clicked, true, GetValue("referenceAll", 0) == i);

            }


        }

        private void Menu_Clicked(object sender, EventArgs e)
        {

            RecordUndoEvent("reference mode");
            // A menu item's ToString returns its text, so IndexOf maps the clicked caption back to
            // a mode number. The undo record is taken before the change so it can be reverted, and
            // ExpireSolution reruns the component with the new mode.
            SetValue("referenceAll", Modes.IndexOf(sender.ToString()));
            ExpireSolution(true);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {

            pManager.AddGeometryParameter(Properties.Resources.GeoSub, "G", "Geometry to bake", GH_ParamAccess.list);
            pManager.AddGenericParameter("Layer", "L", "Layer-Name ,Color or Object-Attribute to bake the objects with", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Bake", "B", "Baking switch", GH_ParamAccess.item, false);
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.RegisterParam(new Param_Guid(), "GUID", "G", "ID of baked geometry", GH_ParamAccess.list);
        }

        public override void CreateAttributes()
        {
            m_attributes = new AttButt(this, "Bake !", 75);

        }


        protected override void BeforeSolveInstance()
        {
            mode = GetValue("referenceAll",0);

            // In mode 1 (Temporary Bake), the objects baked in the last solution are deleted
            // first, so only the latest bake remains. In other modes the list is just dropped and
            // earlier objects stay in the document.
            if (mode == 1)
            {

                guids.ForEach(g =>
                {
                    doc.Objects.Delete(g, true);
                });

            }
            guids = new List<Guid>();

        }



        public static int layerindex(string layerName)
        {
            var doc = RhinoDoc.ActiveDoc;
            // Find with true skips deleted layers and returns a negative index when no live layer
            // has the name. A new layer with default settings is then added, so repeated calls
            // with Point_Numbers reuse the layer made the first time.
            int index = doc.Layers.Find(layerName, true);

            if (index < 0)
            {
                var layer = new Layer();
                layer.Name = layerName;
                index = doc.Layers.Add(layer);
            }
            return index;
        }


        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.quickbaker;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{ae8dcb23-e72d-413b-8129-44cca17ec0fa}"); }
        }
    }
}
