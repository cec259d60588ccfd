/*
 * Two Grasshopper components with no inputs capture the objects currently selected in a Rhino
 * document and output their IDs; the first also keeps their geometry. The button attributes drive
 * both: each Reset flips a hold flag, and while hold is on, or when Activate is set, every solve
 * reads the selection again. Otherwise the lists from the last capture are output unchanged,
 * because they live in fields that persist between solutions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Heteroptera
{
    public class ToolsSelect_OBSOLETE : GH_Component
    {
        private bool _hold = false;
        /// <summary>
        /// Captured once when the component is constructed, so every later solve reads the
        /// selection of that document even if another document becomes active.
        /// </summary>
        private readonly RhinoDoc _doc = RhinoDoc.ActiveDoc;
        /// <summary>
        /// Filled only on a capture and otherwise reused. It starts empty, so an output before the
        /// first capture is an empty list.
        /// </summary>
        private List<GeometryBase> _geometry = new List<GeometryBase>();
        private List<Guid> _ids = new List<Guid>();

        /// <summary> Initializes a new instance of the ToolsSelect_OBSOLETE class.</summary>
        public ToolsSelect_OBSOLETE()  : base("Pick Selection", "Selection", "Pick selected objects in rhino", Properties.Resources.HeteroTitle, Properties.Resources.ToolSub){}
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override Bitmap Icon => Properties.Resources.select;
        public override Guid ComponentGuid => new Guid("{b1d8176d-88ed-421b-a3f9-fea7abf0705c}");

        protected override void RegisterInputParams(GH_InputParamManager pManager){  }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.RegisterParam(new Param_Guid(), "GUID", "GUID", "Dynamic referenced selected ID", GH_ParamAccess.list);
            pManager.Register_GeometryParam("Reference Geo", "Ref-Geo", "Reference Selected geometry", GH_ParamAccess.list);
            pManager.Register_GeometryParam("Extracted Geo", "X-Geo", "extracted selected geometry", GH_ParamAccess.list);
        }

        public override void CreateAttributes() { m_attributes = new AttButt(this, "Select"); }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var attbutt = m_attributes as AttButt;
            // A second Reset turns hold off again. From then on only solves with Activate set
            // refresh the lists.
            if (attbutt.Reset) _hold = !_hold;
            Message = _hold ? "Hold" : "";
            // With neither hold nor Activate, the previous capture is output again, which keeps
            // downstream data fixed until the next capture.
            if (_hold || attbutt.Activate)
            {
                // Both false arguments leave lights and grips out of the selection.
                var selected = _doc.Objects.GetSelectedObjects(false, false).ToList();
                _geometry = selected.Select(s => s.Geometry).ToList();
                _ids = selected.Select(s=>s.Id).ToList();
            }
            // Outputs are written on every solve from the stored fields, not only on a capture.
            DA.SetDataList(0, _ids);
            DA.SetDataList(1, _ids);
            DA.SetDataList(2, _geometry);
        }
    }
    
    
     /// <summary>
     /// Works like the class above but keeps and outputs only the selected object IDs. It is
     /// exposed in a toolbar section, while the class above uses hidden exposure.
     /// </summary>
     public class ToolsSelect: GH_Component
    {
        private bool _hold = false;
        private readonly RhinoDoc _doc = RhinoDoc.ActiveDoc;
        private List<GeometryBase> _geometry = new List<GeometryBase>();
        private List<Guid> _ids = new List<Guid>();

        /// <summary> Initializes a new instance of the ToolsSelect class.</summary>
        public ToolsSelect()   : base("Pick Selection", "Selection", "Pick selected objects in rhino", Properties.Resources.HeteroTitle, Properties.Resources.ToolSub){}
        public override GH_Exposure Exposure => GH_Exposure.senary;
        protected override Bitmap Icon => Properties.Resources.select;
        public override Guid ComponentGuid => new Guid("{54143992-A5DF-4FA8-9D1F-0AC0A9DB7C86}");

        protected override void RegisterInputParams(GH_InputParamManager pManager){  }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.RegisterParam(new Param_Guid(), "GUID", "G", "Dynamic referenced selected ID", GH_ParamAccess.list);
        }

        public override void CreateAttributes() { m_attributes = new AttButt(this, "Select"); }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var attbutt = m_attributes as AttButt;
            // Each Reset toggles hold, and the message shows "Hold" while it is on, so the state
            // is visible on the canvas.
            if (attbutt.Reset) _hold = !_hold;
            Message = _hold ? "Hold" : "";
            if (_hold || attbutt.Activate)
            {
                var selected = _doc.Objects.GetSelectedObjects(false, false).ToList();
                // Only the IDs are refreshed here. When not capturing, the previous IDs stay in
                // the field and are output again.
                _ids = selected.Select(s=>s.Id).ToList();
            }
            DA.SetDataList(0, _ids);
        }
    }
}
