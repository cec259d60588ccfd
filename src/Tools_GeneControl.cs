using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Heteroptera
{
    public class ToolsGeenepool : GH_Component
    {
        private readonly Guid _gnpg = new Guid("21553c44-ea62-475e-a8bb-62b2a3ee5ca5");
        private readonly int[] _h = new int[4];
        private List<IGH_DocumentObject> _k; public bool Refresh = false;

        public ToolsGeenepool()
            : base("GenePool Controller", "GNC", "Controlling Interval ,Decimal-Number and the number of sliders in a GenePool"
                  , Properties.Resources.HeteroTitle, Properties.Resources.ToolSub)
        { }
        public override GH_Exposure Exposure => GH_Exposure.septenary;

        private bool Reset => ((AttReset)m_attributes).Reset;
        protected override System.Drawing.Bitmap Icon => Properties.Resources.genecontrol;
        public override Guid ComponentGuid => new Guid("{7b909903-754b-45b5-9950-398cadd07291}");

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);
            Menu_AppendItem(menu, "Randomize Mode", rand, true, GetValue("rand", false)).ToolTipText = "Randomizing mode by randomizing amount";
            Menu_AppendDigitScrollerItem(menu, 0, 10, 2, 1);
        }

        private void rand(object sender, EventArgs e)
        {
            RecordUndoEvent("Rand mode");
            SetValue("rand", !GetValue("rand", false));
            ExpireSolution(true);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("<<Gene Pool", "<<", "input jack \n(Connect a GenePool here to control it) ", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Count", "C", "The Number of sliders", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Domain", "I", "Interval of sliders", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Decimal", "D", "Decimal place for slider", GH_ParamAccess.item);
            pManager.AddNumberParameter("Randomize Amount", "R", "The amount of randomization done by double click un component", GH_ParamAccess.item, 0.1);
            pManager[0].Optional = true; pManager[1].Optional = true; pManager[2].Optional = true; pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }

        protected override void AfterSolveInstance()
        {
            if (!Refresh) return;
            Refresh = false;
            _k.ForEach(i => i.ExpireSolution(true));
        }

        protected override void BeforeSolveInstance()
        {
            Refresh = false;
        }

        public override void CreateAttributes()
        {
            m_attributes = new AttReset(this);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            _k = Params.Input[0].Sources.Where(i => (i.Attributes.IsTopLevel && i.ComponentGuid.Equals(_gnpg))).Cast<IGH_DocumentObject>().ToList();

            int n = 1;
            Rhino.Geometry.Interval dom = new Rhino.Geometry.Interval();
            int d = 2;
            if (da.GetData(1, ref n) && Hist(ref _h[0], n)) foreach (var g in _k) Grasshopper.Utility.InvokeSetter(g, "Count", n);
            if (da.GetData(3, ref d) && Hist(ref _h[3], d)) foreach (var g in _k) Grasshopper.Utility.InvokeSetter(g, "Decimals", d);
            if (da.GetData(2, ref dom) && (Hist(ref _h[1], (int)(dom.Min * 100000)) || Hist(ref _h[2], (int)(dom.Max * 100000))))
                foreach (var g in _k)
                {
                    Grasshopper.Utility.InvokeSetter(g, "Minimum", dom.Min);
                    Grasshopper.Utility.InvokeSetter(g, "Maximum", dom.Max);
                }
            if (Reset || GetValue("rand", false))
            {
                double ran = 0;
                da.GetData(4, ref ran);
                foreach (var g in _k) Grasshopper.Utility.InvokeMethod(g, "Randomize", new object[] { ran });
            }
        }

        private bool Hist(ref int a, int b)
        {
            if (a == b) return false;
            a = b; Refresh = true;
            return true;
        }
    }
}
