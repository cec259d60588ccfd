/*
 * Emits a counter that steps up or down by one on each solution, with an optional stop value and a
 * timer that reschedules itself. The Valve input sets the behaviour. Above 4, the component
 * schedules its own next solution after that many milliseconds. From 0 to 4, it counts once per
 * outside recompute. At -1, it outputs without changing the count. The R input or the reset flag
 * of the custom attributes sets the count back to zero.
 */
using System;
using Grasshopper.Kernel;

namespace Heteroptera
{
    public class AnimTapBuffer : GH_Component
    {
        /// <summary>
        /// Current count, kept between solutions. It is clamped so it never drops below zero.
        /// </summary>
        public int NumberHolder;
        public AnimTapBuffer() : base("TapBuffer", "Tap", "Return an increasing number, each time that the component is called (You can also use Internal timer , trigger button , F5 key or Grasshopper Timer to refresh the component)", Properties.Resources.HeteroTitle, Properties.Resources.AnimSub)
        { }
        public override GH_Exposure Exposure { get { return GH_Exposure.secondary; } }
        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.tap; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("{cc3ed1ad-bd37-4fd2-8672-c0a3eaa5bace}"); }
        }
        public override void CreateAttributes()
        {
            m_attributes = new AttCounter(this);
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddBooleanParameter("Reset", "R", "Reset", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("incremental", "I", "true for Incremental counting, false for Detrimental counting", GH_ParamAccess.item, true);
            pManager.AddIntegerParameter("Valve", "V", "Delay between each two consecutive drops in millisecond\n For cutting the running flow set the value to 0 (<5)\n To prevent  counting in each iteration set this value to -1\n set expression to '-x' in order to use active mode button \n set expression to 'x-1' in order to use passive mode button ", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Counter off", "C", "Optional Last possible number to reach ", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Hold", "H", "Hold last number after switching off", GH_ParamAccess.item, true);
            pManager[3].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Drop", "D", "Drop Count");
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            bool resetHere = false;
            bool incremental = true;
            int valve = 0;
            DA.GetData(0, ref resetHere);
            if (resetHere || ((AttCounter)m_attributes).Reset)
            {
                NumberHolder = 0;
            }
            else
            {
                DA.GetData(1, ref incremental);
                DA.GetData(2, ref valve);
                bool hold = false;
                DA.GetData(4, ref hold);

                int capacity = 0;
                bool hasCounterOff = DA.GetData(3, ref capacity);
                // The stop test compares against C+1, not C.
                capacity++;
                // Without C, counting has no limit. When counting up, the XOR keeps counting while
                // NumberHolder < C+1; when counting down, while NumberHolder > C+1. Example with
                // C=3 counting up: outputs 0,1,2,3 while the holder rises to 4, then counting
                // stops at 4.
                bool countable = (!hasCounterOff || (NumberHolder != capacity && (!incremental ^ NumberHolder < capacity)));
                bool schedule = valve > 4 & countable;
                // Once counting has stopped, Hold decides whether the final value is still output
                // or the output stays empty.
                if (countable || hold) DA.SetData(0, NumberHolder);
                if (countable) if (valve > -1)
                    {
                        if (incremental) NumberHolder++; else NumberHolder--;
                        // Counting down clamps at zero.
                        if (NumberHolder < 0) NumberHolder = 0;
                    }
                // Only a delay above 4, with counting still possible, chains another solution.
                // Otherwise the component waits for an outside trigger.
                if (!schedule) return;
                GH_Document doc = OnPingDocument();

                if (doc != null)
                    doc.ScheduleSolution(valve, ScheduleCallback);
            }
        }
        /// <summary>
        /// Called by the document for the scheduled solution. Expiring with false only marks the
        /// component, so the scheduled solution is what recomputes it.
        /// </summary>
        private void ScheduleCallback(GH_Document document)
        {
            ExpireSolution(false);
        }
    }
}
