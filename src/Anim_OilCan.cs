/*
 * Hands out one item of the input list per solution, moving a stored cursor _position forward each
 * time Drop is true. The Drop Mode input decides what the cursor does at and past the end of the
 * list: wrap around, bounce back, stop emitting, or hold the last item. Reset returns the cursor
 * to -1, the state before any drop, and emits nothing. The component message shows the active mode
 * name.
 */
using System;
using System.Collections.Generic;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Parameters;

namespace Heteroptera
{
    public class AnimOilCan : GH_Component
    {
        /// <summary>
        /// Cursor into the list. -1 means nothing has been dropped since creation or since the last
        /// reset.
        /// </summary>
        int _position = -1;
        /// <summary>
        /// Indexed by the mode value, so its order must match the named values registered on input
        /// M.
        /// </summary>
        readonly string[] _modeNames = { "Loop", "Ping-Pong", "Dead-end", "Repeat" };
        public AnimOilCan() : base("Oil.Can", "Can", "Create a List-Tap, each time you call the component it will drop next item of the list "+Properties.Resources.s_refresh+ "\nYou can Right click on \"Drop Mode\"(M) and choose desired Mode among four possible options", Properties.Resources.HeteroTitle, Properties.Resources.AnimSub)
        { Message = "Put something in D"; }

        public override GH_Exposure Exposure { get { return GH_Exposure.secondary; } }
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.oilcan; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("{361a89d9-89a5-4715-9a77-fe6e321df627}"); }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Data List", "L", "List to get tapped", GH_ParamAccess.list);
            pManager.AddBooleanParameter("Reset", "R", "Reset", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Drop", "D", "Drop trigger (set it true in order to run this component", GH_ParamAccess.item, true);
            pManager.AddIntegerParameter("Drop Mode", "M", "Define how to drop the items \n  0:Loop\n  1:Ping-Pong \n  2:Deadened \n  3:Repeat last" + Properties.Resources.ParamOption, GH_ParamAccess.item, 0);
            var p = pManager[3] as Param_Integer;
            p.AddNamedValue("Loop", 0);
            p.AddNamedValue("Ping-pong", 1);
            p.AddNamedValue("Deadened", 2);
            p.AddNamedValue("RepeatLast", 3);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_GenericParam("Drop", "D", "The current drop of the list");
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<object> list = new List<object>();
            bool reset = false;
            int mode = 0;
            bool drop = true;
            DA.GetDataList(0, list);
            DA.GetData(1, ref reset);
            DA.GetData(2, ref drop);
            DA.GetData(3, ref mode);
            // Folds values of 4 and above back into 0..3; for example 5 becomes 1. Negative
            // results are mapped to 0 further down.
            mode %= 4;

            if (reset)
                _position = -1;
            else if (drop || _position >= 0)
            {
                if (drop) _position++;
                if (mode > 3 || mode < 0) mode = 0;
                switch (mode)
                {
                    case 0:
                        if (_position >= list.Count) _position = 0;
                        DA.SetData(0, list[_position]);
                        break;
                    case 1:
                        // The bounce cycle has 2n-2 steps. For n=4, positions 0..5 give indices
                        // 0,1,2,3,2,1, and position 6 starts again at 0.
                        if (_position >= 2 * list.Count - 2) _position = 0;
                        DA.SetData(0, _position < list.Count ? list[_position] : list[2 * list.Count - _position - 2]);
                        break;
                    case 2:
                        // Past the end the cursor keeps growing and nothing is output until a
                        // reset.
                        if (_position < list.Count) DA.SetData(0, list[_position]);
                        break;
                    case 3:
                        // Past the end, the last item is emitted on every further drop.
                        DA.SetData(0, _position < list.Count ? list[_position] : list[list.Count - 1]);
                        break;
                }
            }
            Message = _modeNames[mode];
        }
    }
}
