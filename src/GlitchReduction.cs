/*
 * Filters several number streams at once, one per list index. Each index keeps a queue of its last
 * R values, and the mean of that queue is output as the smoothed value. An input farther from the
 * mean than the tolerance counts as a glitch and is replaced by a recent stored value. After more
 * than R glitches in a row, the filter accepts the new level by refilling the queue with it.
 * Queues and glitch counters are added or trimmed to follow the input list length.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Grasshopper.Kernel;

namespace Heteroptera
{
    public class GlitchReduction : GH_Component
    {
        /// <summary>
        /// Window length. The R input overwrites it on each solve.
        /// </summary>
        int _range = 10;
        /// <summary>
        /// Count of glitches in a row for each stream, kept in step with _streams by index.
        /// </summary>
        readonly List<int> _glitches = new List<int>();
        readonly List<Queue<double>> _streams = new List<Queue<double>>();
        public GlitchReduction() : base("GlitchReduction", "GlitchReduction", "De-Glitching/Smoothing streaming numbers (replacing irrelevant number with the previous relevant one)", Properties.Resources.HeteroTitle, Properties.Resources.AnimSub)
        { }
        protected override System.Drawing.Bitmap Icon { get { return Properties.Resources.Deglitch; } }
        public override Guid ComponentGuid { get { return new Guid("{daa2cc5a-cb66-4b0a-aadb-fc2d37da433e}"); } }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddNumberParameter("Number", "N", "Streaming numbers", GH_ParamAccess.list);
            pManager.AddIntegerParameter("Range", "R", "Checkup stream range", GH_ParamAccess.item, 10);
            pManager.AddNumberParameter("Tolerance", "T", "Tolerance", GH_ParamAccess.item, 1);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_DoubleParam("Smooth", "S", "Smooth streaming numbers", GH_ParamAccess.list);
            pManager.Register_DoubleParam("Deglitched", "D", "Deglitched streaming numbers", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<double> smoothList = new List<double>();
            List<double> deglitched = new List<double>();
            // This local default is overwritten by the T input, whose own default is 1.
            double tolerance = 10;
            List<double> numbers = new List<double>();
            DA.GetDataList(0, numbers);
            DA.GetData(1, ref _range);
            DA.GetData(2, ref tolerance);
            int excess = _streams.Count - numbers.Count;
            if (excess > 0) //Trim the stored streams if they exceed current input range
            {
                _streams.RemoveRange(numbers.Count, excess);
                _glitches.RemoveRange(numbers.Count, excess);
            }
            if (numbers.Count > 0)
            {
                // New streams start with their current value and are then padded to the full
                // window below.
                int nextIndex = _streams.Count;
                while (_streams.Count < numbers.Count)
                {
                    _streams.Add(new Queue<double>(new[] { numbers[nextIndex++] }));
                    _glitches.Add(0);
                }
                for (int i = 0; i < numbers.Count; i++)
                {
                    double current = numbers[i];
                    // After R changes, the oldest values are dropped, or the current value is
                    // repeated, until the queue holds exactly R values.
                    if (_streams[i].Count != _range)
                    {
                        while (_streams[i].Count > _range) _streams[i].Dequeue();
                        while (_streams[i].Count < _range) _streams[i].Enqueue(current);
                    }
                    // Example: R=3, T=1, queue [5,5,5], input 9. The mean is 5 and the delta of 4
                    // exceeds 1, so the glitch count rises to 1 and the output becomes the queue's
                    // second-newest value, 5.
                    double smooth = _streams[i].Sum() / _range;
                    double delta = Math.Abs(current - smooth);
                    if (delta > tolerance)
                    {
                        if (_glitches[i] > _range) //reset the filter
                        {
                            _streams[i].Clear();
                            while (_streams[i].Count < _range) _streams[i].Enqueue(current);
                        }
                        else
                        {
                            _glitches[i]++;
                            current = _streams[i].ElementAt(_range - 2); //One less than _range, since fist _range is Half empty
                        }
                    }
                    else
                        _glitches[i] = 0;

                    // The oldest value is replaced by the value actually emitted, so a replaced
                    // glitch feeds the window with its substitute, not the raw input.
                    _streams[i].Dequeue();
                    _streams[i].Enqueue(current);
                    smoothList.Add(smooth);
                    deglitched.Add(current);
                }
                DA.SetDataList(0, smoothList);
                DA.SetDataList(1, deglitched);
            }
        }
    }
}
