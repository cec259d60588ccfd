using Grasshopper.Kernel;
using Rhino;

namespace Heteroptera
{
    public abstract class GH_Component_ExpiredDuringSolution : GH_Component
    {
        protected bool NormalActiviate;

        protected GH_Component_ExpiredDuringSolution(string name, string nickname, string description,
            string heteroTitle, string toolSub) : base(name, nickname, description, heteroTitle, toolSub)
        {
        }

        protected bool Reset => ((AttButt) m_attributes).Reset;

        public override void CreateAttributes()
        {
            m_attributes = new AttButt(this, NickName);
        }

        protected override void AfterSolveInstance()
        {
            NormalActiviate = ((AttButt) m_attributes).Activate;
            if (!NormalActiviate) return;
            OnPingDocument().SolutionStart += SolutionEnd;
        }

        void SolutionEnd(object sender, GH_SolutionEventArgs e)
        {
            e.Document.SolutionStart -= SolutionEnd;
            if (!NormalActiviate) return;
            var doc = RhinoDoc.ActiveDoc;
            var ety = doc.BeginUndoRecord("Heteroptera " + NickName);
            Task(doc);
            doc.EndUndoRecord(ety);
            NormalActiviate = false;
            e.Document.ScheduleSolution(10);
        }

        public abstract void Task(RhinoDoc doc);
    }
}
