using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Heteroptera.Properties;

namespace Heteroptera
{
    public class NoiseOscilator : GH_Component
    {
        private Random _seeder = new Random();

        private List<List<double>> _lifes;
        private List<List<double>> _noiseNodes;
        private List<double> _noises;
        private List<double> _sts;
        private readonly int[] _spds = { -1, 96, 32, 8 };

        public NoiseOscilator()
            : base("Noise Oscillator", "Noise",
                "Noise Oscillator(streaming noise)\nRight Click on the component's icon to choose internal timer (with three options), or turn-off the self-engine and use a grasshopper timer instead.",
                Resources.HeteroTitle, Resources.RandomSub)
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.septenary; }
        }

        protected override Bitmap Icon
        {
            get { return Resources.noiseee; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{8bc04d26-8e9d-44fc-b727-ac397bf25bf7}"); }
        }
        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalMenuItems(menu);
            Menu_AppendSeparator(menu);
            var items = new ToolStripMenuItem[4];
            items[0] = Menu_AppendItem(menu, "Self-Engine off", Menu_Clicked, true, GetValue("referenceAll", 2) == 0);
            items[1] = Menu_AppendItem(menu, "Slow (96ms)", Menu_Clicked, true, GetValue("referenceAll", 2) == 1);
            items[2] = Menu_AppendItem(menu, "Edge (32ms)", Menu_Clicked, true, GetValue("referenceAll", 2) == 2);
            items[3] = Menu_AppendItem(menu, "Fast (8ms)", Menu_Clicked, true, GetValue("referenceAll", 2) == 3);
            Menu_AppendSeparator(menu);
        }

        private void Menu_Clicked(object sender, EventArgs e)
        {
            RecordUndoEvent("reference mode");
            switch (sender.ToString())
            {
                case "Slow (96ms)":
                    SetValue("referenceAll", 1);
                    break;
                case "Edge (32ms)":
                    SetValue("referenceAll", 2);
                    break;
                case "Fast (8ms)":
                    SetValue("referenceAll", 3);
                    break;
                case "Self-Engine off":
                    SetValue("referenceAll", 0);
                    break;
            }
            ExpireSolution(true);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Likelihood", "L", "Likelihood of events that causes the noise",
                GH_ParamAccess.item, 0.3);
            pManager.AddIntegerParameter("Steps", "S", "Interval of time for digesting events as a smooth behavior ",GH_ParamAccess.item,30);
            pManager.AddIntegerParameter("Number", "N", "The number of  oscillators", GH_ParamAccess.item, 10);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_DoubleParam("Noise", "N", "Oscillating Noise Numbers", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var referenceMode = _spds[GetValue("referenceAll", 2)];
            var doLoop = GetValue("referenceAll", 2) > 0;

            var steps = 20;
            double liklihood = 0;
            var num = 0;
            da.GetData(0, ref liklihood);
            da.GetData(1, ref steps);
            da.GetData(2, ref num);

            var facer = (0.3);
            var numof = num;

            steps = steps < 1 ? 1 : steps;

            var fs = (1.0 / steps);

            var rndf = new Random(_seeder.Next());
            var rndl = new Random(_seeder.Next() + 1);

            //some sort of temporary initialization
            try
            {
                var tmep1 = _noiseNodes.Count;
            }
            catch
            {
                _noiseNodes = new List<List<double>>();
                rndf = new Random(_seeder.Next() + 43);
                _lifes = new List<List<double>>();
                _sts = new List<double>();
                _noises = new List<double>();
                _seeder = new Random();

            }

            var len = _noises.Count;

            if (len < numof)
                for (var r = len; r < numof; r++)
                {
                    _sts.Add(0);
                    _lifes.Add(new List<double> {0});
                    _noiseNodes.Add(new List<double> {rndf.NextDouble()});
                    _noises.Add(0);
                }
            else if (len > numof)
            {
                _noises.RemoveRange(numof, len - numof);
                _lifes.RemoveRange(numof, len - numof);
                _sts.RemoveRange(numof, len - numof);
                _noiseNodes.RemoveRange(numof, len - numof);
            }

            rndf = new Random(_seeder.Next());
            for (var noNum = 0; noNum < numof; noNum++)
            {


                if (noNum == 0 | _seeder.NextDouble() < liklihood)
                {
                    rndl.Next();
                    rndl.Next();
                    rndf.Next();
                }

                //creating lifeSpan list
                var spNum = _lifes[noNum].Count;

                if (spNum < 2 || rndl.NextDouble() < liklihood)
                {
                    _noiseNodes[noNum].Add(rndf.NextDouble());
                    _lifes[noNum].Add(0.0);
                    spNum++;
                }


                for (var i = 0; i < spNum; i++)
                {
                    _lifes[noNum][i] += fs;
                    if (_lifes[noNum][i] > 1)
                    {
                        _noiseNodes[noNum].RemoveAt(i);
                        _lifes[noNum].RemoveAt(i);
                        spNum--;
                    }
                }


                var d = 0.0;

                for (var i = 0; i < spNum; i++)
                    d += (_noiseNodes[noNum][i] - _sts[noNum])*Dig(_lifes[noNum][i], facer);

                _sts[noNum] += d*fs;
                _noises[noNum] = ((_sts[noNum] - 0.5)*4);
            }

            da.SetDataList(0, _noises);

            if (!doLoop) return;
            var doc = OnPingDocument();
            doc?.ScheduleSolution(referenceMode, ScheduleCallback);
        }

        private void ScheduleCallback(GH_Document document)
        {
            ExpireSolution(false);
        }

        private double Dig(double x, double s)
        {
            return x < s ? (x / s) : ((s - 1) * (x - 1));
        }
    }
}
