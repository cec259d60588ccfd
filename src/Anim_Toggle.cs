/*
 * Flips a stored boolean each time the input goes from false to true, and outputs that switch
 * state. The normal downstream expiration is switched off. Instead, after each solve the output's
 * recipients are expired directly: every time in streaming mode, or only on a flip in smart mode.
 * Smart mode is the default and is chosen from the context menu.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;

namespace Heteroptera
{
    public class Anim_Toggle : GH_Component
    {
        /// <summary>
        /// toggled marks a flip in the current solve, last holds the previous input, smart mirrors
        /// the stored menu setting, and switchOn is the output state.
        /// </summary>
        bool toggled, last, smart, switchOn;
        public Anim_Toggle() : base("Event Switch", "EventToggle", "Boolean toggle responding to the first True value after a False. It can prevent downstream kicks by the menu option.", Properties.Resources.HeteroTitle, Properties.Resources.AnimSub) { }
        public override GH_Exposure Exposure { get { return GH_Exposure.secondary; } }
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.event_toggle; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("65e9ffe9-c030-497b-ae99-73fd7bc5d15a"); }
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Boolean", "B", "Input streaming boolean value", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_BooleanParam("Switch", "S", "Boolean Switch , toggling as a new true receive after a false value");
        }

        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);
            Menu_AppendItem(menu, "Smart Switch", Menu_SmartSwitchClicked, true, GetValue("smart", true)).ToolTipText = "Prevent downstream expiration by consecutive data on Switch parameter";
        }
        public void Menu_SmartSwitchClicked(Object sender, EventArgs e)
        {
            RecordUndoEvent("menu_changed");
            // The setting is stored in the component's value table under "smart", defaulting to
            // true, and SolveInstance reads it back on each run.
            SetValue("smart", !GetValue("smart", true));
            ExpireSolution(true);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            smart = GetValue("smart", true);
            Message = smart ? "Smart Switch" : "Streaming Switch";
            bool value = false;
            DA.GetData(0, ref value);
            // Rising edge: true only for a true input that follows a false one. For example,
            // inputs F,T,T,F,T flip the switch on the second and fifth solves.
            toggled = !last & value;
            last = value;
            if (toggled) switchOn = !switchOn;
            DA.SetData(0, switchOn);
        }
        protected override void AfterSolveInstance()
        {
            // In smart mode, repeated inputs that cause no flip leave downstream untouched.
            // Streaming mode expires the recipients on every solve.
            if (!smart || toggled)
                foreach (IGH_Param recipient in Params.Output[0].Recipients)
                    recipient.ExpireSolution(true);
        }
        /// <summary>
        /// Left empty so that downstream objects are expired only by AfterSolveInstance.
        /// </summary>
        protected override void ExpireDownStreamObjects()
        { }
    }
}
