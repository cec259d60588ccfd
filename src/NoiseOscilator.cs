/*
 * Produces a list of N smoothly wandering noise values and keeps per-oscillator state in fields,
 * so each solution continues where the previous one stopped. Each oscillator has a current state
 * and a set of target nodes, each node with an age. On each solve an oscillator may gain a node,
 * every node ages by 1/Steps, nodes past age 1 are dropped, and the state is pulled toward every
 * live node in proportion to that node's envelope. The four state lists are parallel by oscillator
 * index and are resized to N before stepping. When a timer mode is chosen from the context menu,
 * each solve schedules the next one, so the values keep streaming without outside input.
 */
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
        /// <summary>
        /// Supplies the seeds for the generators built on each solve; it is replaced when the state
        /// lists are first created.
        /// </summary>
        private Random _seeder = new Random();

        /// <summary>
        /// Ages of the live nodes of each oscillator, index-aligned with _noiseNodes; an age grows
        /// from 0 until it passes 1, and then the node is removed.
        /// </summary>
        private List<List<double>> _lifes;
        /// <summary>
        /// Target values in [0,1) toward which each oscillator's state is pulled.
        /// </summary>
        private List<List<double>> _noiseNodes;
        private List<double> _noises;
        /// <summary>
        /// Current position of each oscillator; _noises is derived from it after every step.
        /// </summary>
        private List<double> _states;
        /// <summary>
        /// Scheduling delays in milliseconds, indexed by the stored "referenceAll" mode; index 0 is
        /// never used for scheduling because mode 0 turns the loop off.
        /// </summary>
        private readonly int[] _delays = { -1, 96, 32, 8 };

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
            // Each item is checked when the stored mode matches it; the default mode 2 is the 32
            // ms timer.
            Menu_AppendItem(menu, "Self-Engine off", Menu_Clicked, true, GetValue("referenceAll", 2) == 0);
            Menu_AppendItem(menu, "Slow (96ms)", Menu_Clicked, true, GetValue("referenceAll", 2) == 1);
            Menu_AppendItem(menu, "Edge (32ms)", Menu_Clicked, true, GetValue("referenceAll", 2) == 2);
            Menu_AppendItem(menu, "Fast (8ms)", Menu_Clicked, true, GetValue("referenceAll", 2) == 3);
            Menu_AppendSeparator(menu);
        }

        private void Menu_Clicked(object sender, EventArgs e)
        {
            RecordUndoEvent("reference mode");
            // Items are matched by their displayed text, so a label changed in
            // AppendAdditionalMenuItems must be changed here as well, or the click only records
            // undo and expires.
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
            // Recomputing runs SolveInstance again, which starts or stops the scheduling chain
            // with the new delay.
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
            var delay = _delays[GetValue("referenceAll", 2)];
            var doLoop = GetValue("referenceAll", 2) > 0;

            var steps = 20;
            double likelihood = 0;
            var num = 0;
            da.GetData(0, ref likelihood);
            da.GetData(1, ref steps);
            da.GetData(2, ref num);

            var peak = 0.3;

            // Clamping keeps step at most 1; with Steps 30 a node ages by about 0.033 per solve
            // and lives about 30 solves.
            steps = steps < 1 ? 1 : steps;

            var step = 1.0 / steps;

            var nodeRandom = new Random(_seeder.Next());
            var lifeRandom = new Random(_seeder.Next() + 1);

            //some sort of temporary initialization
            try
            {
                // On the first solve _noiseNodes is null, so reading Count throws and the catch
                // block creates every list; after that the lists persist between solves.
                var nodeCount = _noiseNodes.Count;
            }
            catch
            {
                _noiseNodes = new List<List<double>>();
                nodeRandom = new Random(_seeder.Next() + 43);
                _lifes = new List<List<double>>();
                _states = new List<double>();
                _noises = new List<double>();
                _seeder = new Random();

            }

            var len = _noises.Count;

            // New oscillators start with state 0, one node of age 0 at a random target, and noise
            // 0; surplus oscillators are cut from the end of all four lists.
            if (len < num)
                for (var r = len; r < num; r++)
                {
                    _states.Add(0);
                    _lifes.Add(new List<double> {0});
                    _noiseNodes.Add(new List<double> {nodeRandom.NextDouble()});
                    _noises.Add(0);
                }
            else if (len > num)
            {
                _noises.RemoveRange(num, len - num);
                _lifes.RemoveRange(num, len - num);
                _states.RemoveRange(num, len - num);
                _noiseNodes.RemoveRange(num, len - num);
            }

            // This fresh generator supplies node targets during stepping; the earlier one only
            // supplied the first targets of oscillators added above.
            nodeRandom = new Random(_seeder.Next());
            for (var oscillator = 0; oscillator < num; oscillator++)
            {


                // The single | evaluates both sides, so _seeder advances for every oscillator,
                // including the first; on a hit the other two generators discard values, which
                // shifts the draws that follow.
                if (oscillator == 0 | _seeder.NextDouble() < likelihood)
                {
                    lifeRandom.Next();
                    lifeRandom.Next();
                    nodeRandom.Next();
                }

                //creating lifeSpan list
                var lifeCount = _lifes[oscillator].Count;

                // A node is always added while an oscillator has fewer than two; otherwise a node
                // is added with probability Likelihood. lifeCount is increased so the loops below
                // cover the new node.
                if (lifeCount < 2 || lifeRandom.NextDouble() < likelihood)
                {
                    _noiseNodes[oscillator].Add(nodeRandom.NextDouble());
                    _lifes[oscillator].Add(0.0);
                    lifeCount++;
                }


                for (var i = 0; i < lifeCount; i++)
                {
                    _lifes[oscillator][i] += step;
                    if (_lifes[oscillator][i] > 1)
                    {
                        _noiseNodes[oscillator].RemoveAt(i);
                        _lifes[oscillator].RemoveAt(i);
                        lifeCount--;
                    }
                }


                var motion = 0.0;

                // Each node pulls by its distance from the state, weighted by its envelope; for
                // example, state 0.2 and a node at 0.8 with envelope 0.5 give a motion of 0.3.
                for (var i = 0; i < lifeCount; i++)
                    motion += (_noiseNodes[oscillator][i] - _states[oscillator])*Envelope(_lifes[oscillator][i], peak);

                // With step 1/30, that example moves the state by 0.01. The output is (state −
                // 0.5) × 4, so a state of 0.5 gives 0 and 0.75 gives 1.
                _states[oscillator] += motion*step;
                _noises[oscillator] = ((_states[oscillator] - 0.5)*4);
            }

            da.SetDataList(0, _noises);

            if (!doLoop) return;
            var doc = OnPingDocument();
            // ScheduleSolution runs the callback before the next solution, and the callback
            // expires this component so that it is solved again after the delay; repeating this on
            // each solve keeps the stream running while the mode is above 0.
            doc?.ScheduleSolution(delay, ScheduleCallback);
        }

        private void ScheduleCallback(GH_Document document)
        {
            ExpireSolution(false);
        }

        /// <summary>
        /// Rises linearly from 0 toward 1 while life is below peak, then follows (peak − 1)(life −
        /// 1), which reaches 0 at life 1; with peak 0.3, life 0.15 gives 0.5 and life 0.65 gives
        /// 0.245.
        /// </summary>
        private double Envelope(double life, double peak)
        {
            return life < peak ? (life / peak) : ((peak - 1) * (life - 1));
        }
    }
}
