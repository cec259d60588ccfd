/*
 * Turns closed curves into hatches with a chosen pattern, rotation and scale, and either previews
 * them or bakes them into the active Rhino document. When neither the Bake input nor the button is
 * active, each solve iteration stores its hatches and a preview color in two parallel lists, which
 * BeforeSolveInstance empties and DrawViewportMeshes walks in step. When baking, the hatches are
 * added to the document, with the optional attribute if one is given, and their ids are output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;

namespace Heteroptera
{
    public class QHatch : GH_Component
    {
        private static RhinoDoc doc;
        private List<string> patternNameBank;
        private List<List<Hatch>> hatchesBank;
        public static string AttributeDescription = "Attribute (for create complex attribute use Build_dAttribute of Instance-Manager Plugging. You can also implement:\nLayerName: an string starting with '%' like '%MyLayer'" +
        "\nObjectName: string type\nObjectColor: any color";
        private List<System.Drawing.Color> colors;
        public QHatch()
            : base("Quick Hatch", "QHatch", "Creates Hatch", Properties.Resources.HeteroTitle, Properties.Resources.ToolSub)
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Close Curves as boundaries", GH_ParamAccess.list);
            // Pattern names are read from the active document once, when inputs are registered,
            // and each index becomes a named value on input P.
            patternNameBank = RhinoDoc.ActiveDoc.HatchPatterns.Select(i => i.Name).ToList();
            var info = new System.Text.StringBuilder("Hatching Pattern index: \n");
            for (int i = 0; i < patternNameBank.Count; i++) info.Append(String.Format("\n  {0:00}: {1}", i, patternNameBank[i]));

            pManager.AddIntegerParameter("Pattern", "P", info.ToString(), GH_ParamAccess.item, 0);
            var p1 = pManager[1] as Param_Integer;
            for (int i = 0; i < patternNameBank.Count; i++) p1.AddNamedValue(patternNameBank[i], i);

            pManager.AddNumberParameter("Rotation", "R", "Pattern rotation", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Scale", "S", "Pattern scale", GH_ParamAccess.item, 1.0);
            pManager.AddParameter(new Att_Par(), "Attribute", "A", AttributeDescription, GH_ParamAccess.item);
            pManager.AddBooleanParameter("Bake", "B", "Baking switch", GH_ParamAccess.item, false);
            pManager[4].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.RegisterParam(new Param_Guid(), "GUID", "G", "ID of baked geometry", GH_ParamAccess.list);
        }

        public override void CreateAttributes() => m_attributes = new AttButt(this, "Bake !");
        protected override void BeforeSolveInstance()
        {
            doc = RhinoDoc.ActiveDoc;
            hatchesBank = new List<List<Hatch>>();
            colors = new List<System.Drawing.Color>();
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool bake = false; var curves = new List<Curve>(); DA.GetDataList(0, curves);
            // Open curves are dropped with a warning instead of failing the solve.
            if (curves.Any(i => !i.IsClosed)) { curves = curves.Where(i => i.IsClosed).ToList(); AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Some Curves are not closed."); }
            Att_Goo attributeGoo = null; var att = (DA.GetData(4, ref attributeGoo)) ? attributeGoo.Value : null;
            double scale = 1, rotation = 0; int pattern = 0;
            DA.GetData(1, ref pattern); DA.GetData(3, ref scale); DA.GetData(2, ref rotation);
            // Hatch.Create receives the pattern index, rotation and scale as given, plus the
            // document's absolute tolerance.
            var hatches = Hatch.Create(curves, pattern, rotation, scale, doc.ModelAbsoluteTolerance).ToList();

            DA.GetData("Bake", ref bake);
            // Preview path: the color is the attribute's object color only when its color source
            // is ColorFromObject, else steel blue; one color is added per hatch list so the two
            // lists stay aligned.
            if (!bake && !((AttButt)m_attributes).Activate)
            {
                colors.Add((attributeGoo != null) && (att.ColorSource == ObjectColorSource.ColorFromObject) ? att.ObjectColor : System.Drawing.Color.SteelBlue);
                hatchesBank.Add(hatches);
            }
            else
                DA.SetDataList(0, (attributeGoo != null) ? hatches.Select(i => doc.Objects.AddHatch(i, att)) : hatches.Select(i => doc.Objects.AddHatch(i)));
        }

        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            // The color enumerator advances once per hatch list, which relies on colors and
            // hatchesBank having been filled together.
            var colorEnumerator = colors.GetEnumerator();
            foreach (var hatches in hatchesBank)
            {
                colorEnumerator.MoveNext();
                var color = colorEnumerator.Current;
                var material = new Rhino.Display.DisplayMaterial(color, 0.6);
                foreach (var h in hatches)
                {
                    Curve[] curves; Line[] lines; Brep brep;
                    // Display geometry is generated at scale 1; pattern lines are drawn in the
                    // color, and any solid fill is drawn as a shaded brep with the 0.6 material
                    // transparency.
                    h.CreateDisplayGeometry(doc.HatchPatterns[h.PatternIndex], 1, out curves, out lines, out brep);
                    if (lines.Length != 0) args.Display.DrawLines(lines, color);
                    if (brep != null) args.Display.DrawBrepShaded(brep, material);
                }
            }
            colorEnumerator.Dispose();
        }

        /// <summary>
        /// Returns the index of the layer with this name, adding a new layer when none is found; it
        /// uses the document captured in BeforeSolveInstance.
        /// </summary>
        public static int GetLayerindex(string layerName)
        {
            LayerTable layerTable = doc.Layers;
            Layer layer = layerTable.FindName(layerName);
            return (layer == null) ? layerTable.Add(new Layer { Name = layerName }) : layer.Index;
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Hatch;
        public override Guid ComponentGuid => new Guid("8c08bb14-7e00-4c56-95c6-bb9887122fdc");
    }
}
