/*
 * Collects one Rhino object ID and one transform per solve iteration into two lists kept in step,
 * then applies each transform to its object when Task runs. The objects are transformed in place,
 * because the original is deleted. When the base class's Reset flag is set, BeforeSolveInstance
 * keeps the collected pairs and selects those objects. Otherwise it clears both lists, so each
 * solution starts fresh. Task clears both lists after applying them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Rhino.Geometry;

namespace Heteroptera
{
    public class ToolsTransformation : GH_Component_ExpiredDuringSolution
    {
        /// <summary>
        /// Shares its index with _Guid_history: the transform at i belongs to the ID at i.
        /// </summary>
        private readonly List<Transform> _xforms = new List<Transform>();

        public List<Guid> _Guid_history = new List<Guid>();

        /// <summary> Initializes a new instance of the ToolsTransformation class. </summary>
        public ToolsTransformation() : base("Transform", "Xform", "Click on Xform Button to Transform a geometry in rhino by a transform information", Properties.Resources.HeteroTitle, Properties.Resources.ToolSub){}
        public override GH_Exposure Exposure => GH_Exposure.senary;
        protected override System.Drawing.Bitmap Icon => Properties.Resources.xform;
        public override Guid ComponentGuid => new Guid("{9d88571d-f47e-4dbc-b641-62de283a38aa}");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new Param_Guid(), "Rhino Geometry", "G", "Geometry to transform", GH_ParamAccess.item);
            pManager.AddTransformParameter("Transform", "X", "Transformation Data", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }

        /// <summary>
        /// Under Reset the history is kept and re-selected, so the user sees which objects the next
        /// Task will move.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            var doc = RhinoDoc.ActiveDoc;
            if (Reset)
                _Guid_history.ForEach(i => doc.Objects.Select(i));
            else
            {
                _Guid_history.Clear();
                _xforms.Clear();
            }

        }

        /// <summary>
        /// Appends one pair per iteration, which keeps both lists the same length.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var id = new Guid();
            var xform = new Transform();
            DA.GetData(0, ref id);
            DA.GetData(1, ref xform);
            _Guid_history.Add(id);
            _xforms.Add(xform);
        }

        /// <summary>
        /// Passing true deletes the original, so each object is replaced by its transformed copy.
        /// Clearing afterwards stops a second call from transforming the same objects again.
        /// </summary>
        public override void Task(RhinoDoc doc)
        {
            for (int i = 0; i < _Guid_history.Count; i++)
                doc.Objects.Transform(_Guid_history[i], _xforms[i], true);
            _xforms.Clear();
            _Guid_history.Clear();
        }
    }
}
