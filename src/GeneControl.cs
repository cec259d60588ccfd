using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
// ReSharper disable ImplicitlyCapturedClosure
// ReSharper disable AssignNullToNotNullAttribute

namespace Heteroptera
{
    public class ToolsGeenepool_OBSOLETE : GH_Component
    {

        public ToolsGeenepool_OBSOLETE()
            : base("GenePool Controller", "GNC",
                   "Controlling Interval ,Decimal-Number and the number of sliders in a GenePool\nDouble-Click on component to randomize the pool", Properties.Resources.HeteroTitle, Properties.Resources.ToolSub)
        { }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.hidden; }
        }

        private bool Reset
        {
            get { return ((AttReset)m_attributes).Reset; }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.genecontrol; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{7b909903-754b-45b5-9950-398cadd07291}"); }
        }

        protected override void AppendAdditionalComponentMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            Menu_AppendSeparator(menu);
            Menu_AppendItem(menu, "Randomize Mode", rand, true, GetValue("rand", false)).ToolTipText =
                "Randomizing mode by randomizing amount";
            Menu_AppendDigitScrollerItem(menu, 0, 10, 2, 1);
        }

        private void rand(Object sender, System.EventArgs e)
        {
            RecordUndoEvent("Rand mode");
            SetValue("rand", !GetValue("rand", false));
            ExpireSolution(true);
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("<<Gene Pool", "<<", "input jack \n(Connect a GenePool here to control it) ", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Count", "C", "The Number of sliders", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Domain", "I", "Interval of sliders", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Decimal", "D", "Decimal place for slider", GH_ParamAccess.item);
            pManager.AddNumberParameter("Randomize Amount", "R", "The amount of randomization done by double click un component", GH_ParamAccess.item, 0.1);
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
        }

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
            _k = (from i in
                      Params.Input[0].Sources.Where(i => i.Attributes.IsTopLevel && i.ComponentGuid.Equals(_gnpg))
                  select (IGH_DocumentObject)i).ToList();

            int a = 1;
            Interval b = new Interval();
            var c = 2;

            // ReSharper disable once InvertIf
            if (da.GetData(1, ref a) && Hist(ref _h[0], a))
            {
                foreach (var i in _k) Grasshopper.Utility.InvokeSetter(i, "Count", a);
            }

            // ReSharper disable once InvertIf
            if (da.GetData(3, ref c) && Hist(ref _h[3], c))
            {
                foreach (var i in _k) Grasshopper.Utility.InvokeSetter(i, "Decimals", c);
            }

            // ReSharper disable once InvertIf
            if (da.GetData(2, ref b) && (Hist(ref _h[1], (int)(b.Min * 100000)) || Hist(ref _h[2], (int)(b.Max * 100000))))
            {
                foreach (var i in _k)
                {
                    Grasshopper.Utility.InvokeSetter(i, "Minimum", b.Min);
                    Grasshopper.Utility.InvokeSetter(i, "Maximum", b.Max);
                }
            }
            if (!Reset && !GetValue("rand", false)) return;
            double f = 0;
            da.GetData(4, ref f);
            foreach (var i in _k)
                Grasshopper.Utility.InvokeMethod(i, "Randomize", new object[] { f });
        }

        private bool Hist(ref int a, int b)
        {
            if (a == b) return false;
            a = b;
            Refresh = true;
            return true;
        }

        private List<IGH_DocumentObject> _k;
        public bool Refresh;

        private readonly Guid _gnpg = new Guid("21553c44-ea62-475e-a8bb-62b2a3ee5ca5");
        private readonly int[] _h = new int[4];
    }
}
