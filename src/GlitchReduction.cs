using System;
using System.Linq;
using System.Collections.Generic;
using Grasshopper.Kernel;

namespace Heteroptera
{
    public class GlitchReduction : GH_Component
    {
        int _c = 10;
        readonly List<int> _err = new List<int>();
        readonly List<Queue<double>> _set = new List<Queue<double>>();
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
            double tol = 10;
            List<double> num = new List<double>();
            DA.GetDataList(0, num);
            DA.GetData(1, ref _c);
            DA.GetData(2, ref tol);
            int offSetSet = _set.Count - num.Count;
            if (offSetSet > 0) //Trim the stored streams if they exceed current input range
            {
                _set.RemoveRange(num.Count, offSetSet);
                _err.RemoveRange(num.Count, offSetSet);
            }
            if (num.Count > 0)
            {
                int corrSetCount = _set.Count;
                while (_set.Count < num.Count)
                {
                    _set.Add(new Queue<double>(new[] { num[corrSetCount++] }));
                    _err.Add(0);
                }
                for (int i = 0; i < num.Count; i++)
                {
                    double corr = num[i];
                    if (_set[i].Count != _c)
                    {
                        while (_set[i].Count > _c) _set[i].Dequeue();
                        while (_set[i].Count < _c) _set[i].Enqueue(corr);
                    }
                    double smooth = _set[i].Sum() / _c;
                    double delta = Math.Abs(corr - smooth);
                    if (delta > tol)
                    {
                        if (_err[i] > _c) //reset the filter
                        {
                            _set[i].Clear();
                            while (_set[i].Count < _c) _set[i].Enqueue(corr);
                        }
                        else
                        {
                            _err[i]++;
                            corr = _set[i].ElementAt(_c - 2); //One less than _c, since fist _c is Half empty
                        }
                    }
                    else
                        _err[i] = 0;

                    _set[i].Dequeue();
                    _set[i].Enqueue(corr);
                    smoothList.Add(smooth);
                    deglitched.Add(corr);
                }
                DA.SetDataList(0, smoothList);
                DA.SetDataList(1, deglitched);
            }
        }
    }
}
