// Stand-in for Grasshopper, written for Heteroptera: the document that holds the objects, solves them in
// order (sources first) and runs the solutions that components schedule, one timer tick at a time.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel
{
    public partial class GH_SolutionEventArgs : EventArgs
    {
        internal GH_SolutionEventArgs(GH_Document document) { Document = document; }
        public GH_Document Document { get; }
    }

    public partial class GH_Document
    {
        public delegate void GH_ScheduleDelegate(GH_Document document);
        private const int MaximumPasses = 10;
        private readonly List<GH_ScheduleDelegate> _scheduled = new List<GH_ScheduleDelegate>();
        private readonly HashSet<IGH_ActiveObject> _solving = new HashSet<IGH_ActiveObject>();
        private readonly List<IGH_ActiveObject> _expiredDuringSolution = new List<IGH_ActiveObject>();

        public List<IGH_DocumentObject> Objects { get; } = new List<IGH_DocumentObject>();
        public bool IsSolving { get; private set; }
        /// <summary>The interval of the solution waiting to run, or -1.</summary>
        public int ScheduleDelay { get; private set; } = -1;

        public event EventHandler<GH_SolutionEventArgs> SolutionStart;
        public event EventHandler<GH_SolutionEventArgs> SolutionEnd;

        public bool AddObject(IGH_DocumentObject obj, bool update)
        {
            Objects.Add(obj);
            ((GH_DocumentObject)obj).Document = this;
            if (obj.Attributes == null) obj.CreateAttributes();
            if (obj is IGH_ActiveObject active) active.AddedToDocument(this);
            if (update) NewSolution(false);
            return true;
        }

        /// <summary>Solves every expired object, sources before the objects they feed. Objects that expire while
        /// they are (or were already) solved in this solution are solved again once it ends.</summary>
        public void NewSolution(bool expireAllObjects)
        {
            if (IsSolving) return;
            IsSolving = true;
            try
            {
                SolutionStart?.Invoke(this, new GH_SolutionEventArgs(this));
                var active = Objects.OfType<IGH_ActiveObject>().ToList();
                if (expireAllObjects) foreach (var obj in active) obj.ClearData();
                for (var pass = 0; pass < MaximumPasses; pass++)
                {
                    foreach (var obj in active) Solve(obj);
                    if (_expiredDuringSolution.Count == 0) break;
                    var expired = _expiredDuringSolution.ToList();
                    _expiredDuringSolution.Clear();
                    foreach (var obj in expired) ((GH_ActiveObject)obj).Expire();
                }
                SolutionEnd?.Invoke(this, new GH_SolutionEventArgs(this));
            }
            finally { IsSolving = false; }
        }

        /// <summary>An object expired while the document solves: one not yet solved just expires; one solved
        /// (or solving) keeps its data until this pass ends, then expires and solves again.</summary>
        internal void ExpireDuringSolution(IGH_ActiveObject obj)
        {
            if (obj.Phase == GH_SolutionPhase.Blank) ((GH_ActiveObject)obj).Expire();
            else if (!_expiredDuringSolution.Contains(obj)) _expiredDuringSolution.Add(obj);
        }

        private void Solve(IGH_ActiveObject obj)
        {
            if (obj.Phase == GH_SolutionPhase.Computed || !_solving.Add(obj)) return;
            try
            {
                var inputs = obj is IGH_Component c ? c.Params.Input : new List<IGH_Param> { (IGH_Param)obj };
                foreach (var source in inputs.SelectMany(p => p.Sources).ToList())
                    Solve(TopLevel(source));
                obj.Phase = GH_SolutionPhase.Computing;
                if (obj.Locked) obj.ClearData();
                else obj.ComputeData();
                obj.Phase = GH_SolutionPhase.Computed;
            }
            finally { _solving.Remove(obj); }
        }

        /// <summary>The object a parameter belongs to: its component, or the parameter itself when it stands alone.</summary>
        internal static IGH_ActiveObject TopLevel(IGH_Param param) => (IGH_ActiveObject)param.Attributes?.GetTopLevel.DocObject ?? param;

        /// <summary>Asks for a new solution after the interval, calling back first.</summary>
        public void ScheduleSolution(int interval, GH_ScheduleDelegate callback)
        {
            ScheduleDelay = ScheduleDelay < 0 ? interval : Math.Min(ScheduleDelay, interval);
            if (callback != null) _scheduled.Add(callback);
        }
        public void ScheduleSolution(int interval) => ScheduleSolution(interval, null);

        /// <summary>The host's timer tick: runs the scheduled callbacks and the solution; false if none waits.</summary>
        public bool RunScheduledSolution()
        {
            if (ScheduleDelay < 0) return false;
            var callbacks = _scheduled.ToList();
            _scheduled.Clear();
            ScheduleDelay = -1;
            foreach (var callback in callbacks) callback(this);
            NewSolution(false);
            return true;
        }
    }
}
