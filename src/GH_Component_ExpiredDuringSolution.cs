/*
 * Runs a document-changing Task one solution after its button fires. When a solve ends with the
 * attributes reporting activation, the component hooks the document's next SolutionStart, runs
 * Task inside a single Rhino undo record, clears the flag and schedules another solution.
 */
using Grasshopper.Kernel;
using Rhino;

namespace Heteroptera
{
    public abstract class GH_Component_ExpiredDuringSolution : GH_Component
    {
        protected bool ButtonActivated;

        protected GH_Component_ExpiredDuringSolution(string name, string nickname, string description,
            string category, string subCategory) : base(name, nickname, description, category, subCategory)
        {
        }

        protected bool Reset => ((AttButt) m_attributes).Reset;

        public override void CreateAttributes()
        {
            m_attributes = new AttButt(this, NickName);
        }

        protected override void AfterSolveInstance()
        {
            ButtonActivated = ((AttButt) m_attributes).Activate;
            if (!ButtonActivated) return;
            // Task waits for the next solution start instead of running inside the solve that saw
            // the click.
            OnPingDocument().SolutionStart += NextSolutionStart;
        }

        void NextSolutionStart(object sender, GH_SolutionEventArgs e)
        {
            // Unhooking first makes each subscription fire only once.
            e.Document.SolutionStart -= NextSolutionStart;
            if (!ButtonActivated) return;
            var doc = RhinoDoc.ActiveDoc;
            var undoRecord = doc.BeginUndoRecord("Heteroptera " + NickName);
            Task(doc);
            doc.EndUndoRecord(undoRecord);
            ButtonActivated = false;
            e.Document.ScheduleSolution(10);
        }

        public abstract void Task(RhinoDoc doc);
    }
}
