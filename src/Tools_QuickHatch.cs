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
        private List<List<Hatch>> HatchesBank;
        public static string attdefine = "Attribute (for create complex attribute use Build_dAttribute of Instance-Manager Plugging. You can also implement:\nLayerName: an string starting with '%' like '%MyLayer'" +
        "\nObjectName: string type\nObjectColor: any color";
        private List<System.Drawing.Color> cols;
        public QHatch()
            : base("Quick Hatch", "QHatch", "Creates Hatch", Properties.Resources.HeteroTitle, Properties.Resources.ToolSub)
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Close Curves as boundaries", GH_ParamAccess.list);
            patternNameBank = RhinoDoc.ActiveDoc.HatchPatterns.Select(i => i.Name).ToList();
            var info = new System.Text.StringBuilder("Hatching Pattern index: \n");
            for (int i = 0; i < patternNameBank.Count; i++) info.Append(String.Format("\n  {0:00}: {1}", i, patternNameBank[i]));

            pManager.AddIntegerParameter("Pattern", "P", info.ToString(), GH_ParamAccess.item, 0);
            var p1 = pManager[1] as Param_Integer;
            for (int i = 0; i < patternNameBank.Count; i++) p1.AddNamedValue(patternNameBank[i], i);

            pManager.AddNumberParameter("Rotation", "R", "Pattern rotation", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("Scale", "S", "Pattern scale", GH_ParamAccess.item, 1.0);
            pManager.AddParameter(new Att_Par(), "Attribute", "A", attdefine, GH_ParamAccess.item);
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
            HatchesBank = new List<List<Hatch>>();
            cols = new List<System.Drawing.Color>();
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool bakyBaky = false; var curves = new List<Curve>(); DA.GetDataList(0, curves);
            if (curves.Any(i => !i.IsClosed)) { curves = curves.Where(i => i.IsClosed).ToList(); AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Some Curves are not closed."); }
            Att_Goo b = null; var att = (DA.GetData(4, ref b)) ? b.Value : null;
            double scale = 1, rotation = 0; int id = 0;
            DA.GetData(1, ref id); DA.GetData(3, ref scale); DA.GetData(2, ref rotation);
            var hatch = Hatch.Create(curves, id, rotation, scale, doc.ModelAbsoluteTolerance).ToList();

            DA.GetData("Bake", ref bakyBaky);
            if (!bakyBaky && !((AttButt)m_attributes).Activate)
            {
                cols.Add((b != null) && (att.ColorSource == ObjectColorSource.ColorFromObject) ? att.ObjectColor : System.Drawing.Color.SteelBlue);
                HatchesBank.Add(hatch);
            }
            else
                DA.SetDataList(0, (b != null) ? hatch.Select(i => doc.Objects.AddHatch(i, att)) : hatch.Select(i => doc.Objects.AddHatch(i)));
        }

        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            var i = cols.GetEnumerator();
            foreach (var hl in HatchesBank)
            {
                i.MoveNext();
                var c = i.Current;
                var m = new Rhino.Display.DisplayMaterial(c, 0.6);
                foreach (var h in hl)
                {
                    Curve[] cv; Line[] ls; Brep bk;
                    h.CreateDisplayGeometry(doc.HatchPatterns[h.PatternIndex], 1, out cv, out ls, out bk);
                    if (ls.Length != 0) args.Display.DrawLines(ls, c);
                    if (bk != null) args.Display.DrawBrepShaded(bk, m);
                }
            }
            i.Dispose();
        }

        public static int GetLayerindex(string lana)
        {
            LayerTable layerTable = doc.Layers;
            Layer layer = layerTable.FindName(lana);
            return (layer == null) ? layerTable.Add(new Layer { Name = lana }) : layer.Index;
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.Hatch;
        public override Guid ComponentGuid => new Guid("8c08bb14-7e00-4c56-95c6-bb9887122fdc");
    }
}
