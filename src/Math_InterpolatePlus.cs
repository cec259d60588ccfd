/*
 * Interpolates within a list of same-typed Grasshopper values at a parameter t and outputs the
 * single blended value. The interpolation mode is stored as an index in the component's saved
 * values, picked from a context menu, and turned into a Hetropolate method plus display name in
 * BeforeSolveInstance. SolveInstance clamps t, scales it across the list length, then branches on
 * the first item's type name to unwrap the list into plain values for Hetropolate.Call. A null
 * result raises an error; otherwise the mode and type name are shown under the component.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Drawing = System.Drawing;
using Kernel = Grasshopper.Kernel;
using Windows = System.Windows.Forms;

namespace Heteroptera {
    public class Math_InterpolatePlus : Grasshopper.Kernel.GH_Component {
        /// <summary>
        /// Display name of the current mode, set in BeforeSolveInstance and shown in Message after
        /// a successful solve.
        /// </summary>
        string methodname;
        /// <summary>
        /// Interpolation method cached in BeforeSolveInstance so every SolveInstance call in one
        /// solution uses the same method.
        /// </summary>
        Hetropolate.Method method;

        /// <summary>
        /// The array order is the mode index: MODE stores the position, BeforeSolveInstance maps
        /// 0–4 by position, and Menu_Clicked finds the index by matching these texts.
        /// </summary>
        readonly string[] _modeNames = { "Nearest Neighbour", "Linear Change", "Cubic Smooth", "Cosine Smooth",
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

        public override Kernel.GH_Exposure Exposure => HExposure.FND_Morph;

        public int MODE {
            // Defaults to 2, Cubic Smooth, when no mode has been stored yet.
            get { return GetValue("MODE", 2); }
            set {
                // Recorded before SetValue so an undo restores the previous mode; ExpireSolution
                // then recomputes with the new method.
                RecordUndoEvent("reference mode");
                SetValue("MODE", value);
                ExpireSolution(true);
            }
        }

        void Menu_Clicked(object sender, EventArgs e) {
            // A menu item's ToString gives its text, so clicking "Cosine Smooth" finds index 3 and
            // stores it.
            MODE = _modeNames.ToList().FindIndex(s => s == sender.ToString());
        }

        public override void AppendAdditionalMenuItems(Windows.ToolStripDropDown menu) {
            base.AppendAdditionalMenuItems(menu);

            Kernel.GH_DocumentObject.Menu_AppendSeparator(menu);

            var items = new Windows.ToolStripMenuItem[_modeNames.Length];
            // Read once so each appended item can be checked only when its index equals the stored
            // mode.
            var mode = MODE;
            for (var i = 0; i < _modeNames.Length; i++) {
                items[i] = Kernel.GH_DocumentObject.Menu_AppendItem(menu, _modeNames[i], Menu_Clicked, true, mode == i);
            }
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager) {
            pManager.AddGenericParameter("Data", "D", "Data to interpolate (almost everything).\n" +
            " Number, Point, Vector, Color, Plane, Circle ,Rectangle, Interval, 2D Interval,\n" +
           " Complex Number, Curve,  Mesh, Surface", Kernel.GH_ParamAccess.list);
            // Item access means one t per solve; it is clamped and scaled in SolveInstance.
            pManager.AddNumberParameter("Parameter", "t", "Collection of weights for each value", Kernel.GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) {
            pManager.AddGenericParameter("Arithmetic mean", "AM", "Arithmetic mean (hprage) of all input values", Kernel.GH_ParamAccess.item);
        }

        protected override void BeforeSolveInstance() {
            var mode = MODE;
            // Any mode other than 0–3 falls through to Catmull, so 4 selects Catmull Rom.
            method = ((mode == 0) ? Hetropolate.Method.Nearest :
                    (mode == 1) ? Hetropolate.Method.Linear :
                    (mode == 2) ? Hetropolate.Method.Cubic :
                    (mode == 3) ? Hetropolate.Method.Cosine : Hetropolate.Method.Catmull);


            methodname = _modeNames[mode];

        }

        protected override void SolveInstance(Kernel.IGH_DataAccess DA) {
            object result = null;

            List<Kernel.Types.IGH_Goo> dataList = new List<Kernel.Types.IGH_Goo>();
            DA.GetDataList(0, dataList);

            double t = 0;
            DA.GetData(1, ref t);
            // Clamps t to 0–1 so the scaled value stays within the list span.
            if (t < 0) t = 0;
            else if (t > 1) t = 1;

            // Maps 0–1 onto 0 to Count−1; with 5 items, t = 0.3 gives 1.2 and t = 1 gives 4.
            t = t * (dataList.Count - 1);

            var interpolator = new Hetropolate(method, t);

            // Only the first item's type name picks the branch. Cast branches require every item
            // to support quick casting, while OfType branches drop items of other types. A name
            // matching no case leaves result null.
            switch (dataList[0].TypeName) {
                case "Boolean":
                    // Booleans, integers and numbers are all converted to doubles, so their
                    // results are numbers.
                    result = interpolator.Call(dataList.Cast<Kernel.Types.IGH_QuickCast>().Select(k => k.QC_Num()));
                    break;
                case "Integer":
                    result = interpolator.Call(dataList.Cast<Kernel.Types.IGH_QuickCast>().Select(k => k.QC_Num()));
                    break;
                case "Number":
                    result = interpolator.Call(dataList.Cast<Kernel.Types.IGH_QuickCast>().Select(k => k.QC_Num()));
                    break;
                case "Colour":
                    result = interpolator.Call(dataList.Cast<Kernel.Types.IGH_QuickCast>().Select(i => i.QC_Col()));
                    break;
                case "Point":
                    result = interpolator.Call(dataList.Cast<Kernel.Types.IGH_QuickCast>().Select(i => i.QC_Pt()));
                    break;
                case "Vector":
                    // Vectors are wrapped in a RadioVectorList instead of being passed as a plain
                    // sequence.
                    result = interpolator.Call(new RadioVectorList(
                                dataList.Cast<Kernel.Types.IGH_QuickCast>().Select(i => i.QC_Vec())));
                    break;
                case "Complex":
                    result = interpolator.Call(dataList.Cast<Kernel.Types.IGH_QuickCast>().Select(i => i.QC_Complex()));
                    break;
                case "Domain":
                    result = interpolator.Call(dataList.Cast<Kernel.Types.IGH_QuickCast>().Select(i => i.QC_Interval()));
                    break;
                case "Line":
                    result = interpolator.Call(dataList.OfType<Kernel.Types.GH_Line>().Select(k => k.Value));
                    break;
                case "Rectangle":
                    result = interpolator.Call(dataList.OfType<Kernel.Types.GH_Rectangle>().Select(i => i.Value));
                    break;
                case "Domain²":
                    result = interpolator.Call(dataList.OfType<Kernel.Types.GH_Interval2D>().Select(i => i.Value));
                    break;
                case "Arc":
                    result = interpolator.Call(dataList.OfType<Kernel.Types.GH_Arc>().Select(i => i.Value));
                    break;
                case "Circle":
                    result = interpolator.Call(dataList.OfType<Kernel.Types.GH_Circle>().Select(i => i.Value));
                    break;
                case "Plane":
                    result = interpolator.Call(dataList.OfType<Kernel.Types.GH_Plane>().Select(i => i.Value));
                    break;
                case "Box":
                    result = interpolator.Call(dataList.OfType<Kernel.Types.GH_Box>().Select(i => i.Value));
                    break;
                case "Twisted Box":
                    result = interpolator.Call(dataList.OfType<SquishyXMorphs.GH_TwistedBox>().Select(i => i.Value));
                    break;
                case "Transform":
                    result = interpolator.Call(dataList.OfType<Kernel.Types.GH_Transform>().Select(i => i.Value));
                    break;
                case "Curve":
                    // Each curve is converted to a NURBS curve before interpolation.
                    result = interpolator.Call(dataList.OfType<Kernel.Types.GH_Curve>().Select(i => i.Value.ToNurbsCurve()));
                    break;
                case "Mesh":
                    result = interpolator.Call(dataList.OfType<Kernel.Types.GH_Mesh>().Select(i => i.Value));
                    break;
                case "Surface":
                    // Only the first face of each surface's Brep is used, converted to a NURBS
                    // surface.
                    result = interpolator.Call(dataList.OfType<Kernel.Types.GH_Surface>().Select(i => i.Value.Surfaces[0].ToNurbsSurface()));
                    break;
            }

            // Reached when the type name matched no case or Call returned null; no output is set.
            if (result == null) {
                AddRuntimeMessage(Kernel.GH_RuntimeMessageLevel.Error, "Averaging requires lists of identical data types");
                return;
            }

            // Two lines under the component: the mode name, then the first item's type name.
            Message = methodname + 
                      "\n" 
                      + dataList[0].TypeName;

            DA.SetData(0, result);
        }
        protected override Drawing.Bitmap Icon => Heteroptera.Properties.Resources.m_interpolate;
        public override Guid ComponentGuid => new Guid("a86dc076-80b5-4617-ae2b-39a2389583d0");

    }
}
