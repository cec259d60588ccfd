using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Gd = System.Collections;
using Drawing = System.Drawing;
using Render = Grasshopper.Kernel;
using Windows = System.Windows.Forms;

namespace Heteroptera {
    public class Math_InterpolatePlus : Grasshopper.Kernel.GH_Component {
        string methodname;
        Hetropolate.Method Imethod;

        readonly string[] _modstrs = { "Nearest Neighbour", "Linear Change", "Cubic Smooth", "Cosine Smooth",
            "Catmull Rom"
        };

        public Math_InterpolatePlus()
            : base(
                "Interpolate +", "Interp+",
                 "Interpolate a collection of almost every interpolatable data.\n" +
                "Data can be: {Number, Complex, Color, Vector, Point, Line," +
               " Domain 1D & 2D, Plane, Box, TwistedBox, " +
               " Rectangle, Circle, Arc, Transform, Curve, Surface and Mesh}",

                Heteroptera.Properties.Resources.HeteroTitle,
                Heteroptera.Properties.Resources.MathSub) { }

        public override Render.GH_Exposure Exposure => HExposure.FND_Morph;

        public int MODE {
            get { return GetValue("MODE", 2); }
            set {
                RecordUndoEvent("reference mode");
                SetValue("MODE", value);
                ExpireSolution(true);
            }
        }

        void Menu_Clicked(object sender, EventArgs e) {
            MODE = _modstrs.ToList().FindIndex(s => s == sender.ToString());
        }

        public override void AppendAdditionalMenuItems(Windows.ToolStripDropDown menu) {
            base.AppendAdditionalMenuItems(menu);

            Render.GH_DocumentObject.Menu_AppendSeparator(menu);

            var items = new Windows.ToolStripMenuItem[_modstrs.Length];
            var q = MODE;
            for (var r = 0; r < _modstrs.Length; r++) {
                items[r] = Render.GH_DocumentObject.Menu_AppendItem(menu, _modstrs[r], Menu_Clicked, true, q == r);
            }
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddGenericParameter("Data", "D", "Data to interpolate (almost everything).\n" +
            " Number, Point, Vector, Color, Plane, Circle ,Rectangle, Interval, 2D Interval,\n" +
           " Complex Number, Curve,  Mesh, Surface", Render.GH_ParamAccess.list);
            pManager.AddNumberParameter("Parameter", "t", "Collection of weights for each value", Render.GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddGenericParameter("Arithmetic mean", "AM", "Arithmetic mean (hprage) of all input values", Render.GH_ParamAccess.item);
        }

        protected override void BeforeSolveInstance() {
            var k = MODE;
            var o = ((k == 0) ? Hetropolate.Method.Nearest :
                    (k == 1) ? Hetropolate.Method.Linear :
                    (k == 2) ? Hetropolate.Method.Cubic :
                    (k == 3) ? Hetropolate.Method.Cosine : Hetropolate.Method.Catmull);

            Imethod = o;

            methodname = _modstrs[k];

        }

        protected override void SolveInstance(Render.IGH_DataAccess DA) {
            object o = null;

            List<Render.Types.IGH_Goo> dataList = new List<Render.Types.IGH_Goo>();
            DA.GetDataList(0, dataList);

            double t = 0;
            DA.GetData(1, ref t);
            if (t < 0) t = 0;
            else if (t > 1) t = 1;

            t = t * (dataList.Count - 1);

            var BL = new Hetropolate(Imethod, t);

            switch (dataList[0].TypeName) {
                case "Boolean":
                    o = BL.Call(dataList.Cast<Render.Types.IGH_QuickCast>().Select(k => k.QC_Num()));
                    break;
                case "Integer":
                    o = BL.Call(dataList.Cast<Render.Types.IGH_QuickCast>().Select(k => k.QC_Num()));
                    break;
                case "Number":
                    o = BL.Call(dataList.Cast<Render.Types.IGH_QuickCast>().Select(k => k.QC_Num()));
                    break;
                case "Colour":
                    o = BL.Call(dataList.Cast<Render.Types.IGH_QuickCast>().Select(i => i.QC_Col()));
                    break;
                case "Point":
                    o = BL.Call(dataList.Cast<Render.Types.IGH_QuickCast>().Select(i => i.QC_Pt()));
                    break;
                case "Vector":
                    o = BL.Call(new RadioVectorList(
                                dataList.Cast<Render.Types.IGH_QuickCast>().Select(i => i.QC_Vec())));
                    break;
                case "Complex":
                    o = BL.Call(dataList.Cast<Render.Types.IGH_QuickCast>().Select(i => i.QC_Complex()));
                    break;
                case "Domain":
                    o = BL.Call(dataList.Cast<Render.Types.IGH_QuickCast>().Select(i => i.QC_Interval()));
                    break;
                case "Line":
                    o = BL.Call(dataList.OfType<Render.Types.GH_Line>().Select(k => k.Value));
                    break;
                case "Rectangle":
                    o = BL.Call(dataList.OfType<Render.Types.GH_Rectangle>().Select(i => i.Value));
                    break;
                case "Domain²":
                    o = BL.Call(dataList.OfType<Render.Types.GH_Interval2D>().Select(i => i.Value));
                    break;
                case "Arc":
                    o = BL.Call(dataList.OfType<Render.Types.GH_Arc>().Select(i => i.Value));
                    break;
                case "Circle":
                    o = BL.Call(dataList.OfType<Render.Types.GH_Circle>().Select(i => i.Value));
                    break;
                case "Plane":
                    o = BL.Call(dataList.OfType<Render.Types.GH_Plane>().Select(i => i.Value));
                    break;
                case "Box":
                    o = BL.Call(dataList.OfType<Render.Types.GH_Box>().Select(i => i.Value));
                    break;
                case "Twisted Box":
                    o = BL.Call(dataList.OfType<SquishyXMorphs.GH_TwistedBox>().Select(i => i.Value));
                    break;
                case "Transform":
                    o = BL.Call(dataList.OfType<Render.Types.GH_Transform>().Select(i => i.Value));
                    break;
                case "Curve":
                    o = BL.Call(dataList.OfType<Render.Types.GH_Curve>().Select(i => i.Value.ToNurbsCurve()));
                    break;
                case "Mesh":
                    o = BL.Call(dataList.OfType<Render.Types.GH_Mesh>().Select(i => i.Value));
                    break;
                case "Surface":
                    o = BL.Call(dataList.OfType<Render.Types.GH_Surface>().Select(i => i.Value.Surfaces[0].ToNurbsSurface()));
                    break;
            }

            if (o == null) {
                AddRuntimeMessage(Render.GH_RuntimeMessageLevel.Error, "Averaging requires lists of identical data types");
                return;
            }

            Message = methodname + 
                      "\n" 
                      + dataList[0].TypeName;

            DA.SetData(0, o);
        }
        protected override Drawing.Bitmap Icon => Heteroptera.Properties.Resources.m_interpolate;
        public override Guid ComponentGuid => new Guid("a86dc076-80b5-4617-ae2b-39a2389583d0");

    }
}
