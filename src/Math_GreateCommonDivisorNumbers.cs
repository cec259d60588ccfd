/*
 * Computes the greatest common divisor and the least common multiple of a list of integers. Both
 * are folded pairwise across the list with Euclid's algorithm, and the LCM step reuses the GCD.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;

namespace Heteroptera
{
    public class Commonnumber : GH_Component
    {
        public Commonnumber() : base("InCommon Numbers", "LCM/GMD",
              "Retrieve 'Greatest common divisor' and 'Least common multiple' from a set of integers",
              Properties.Resources.HeteroTitle, Properties.Resources.MathSub)
        { }

        public override GH_Exposure Exposure => HExposure.FND_Math;

        protected override Bitmap Icon => (Properties.Resources.GMD);

        public override Guid ComponentGuid => new Guid("{b774ad09-a926-4c1a-899d-00a3457b0769}");

        public override void CreateAttributes()
        {
            m_attributes = new AttMagicStyleAttribute(this);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Numbers", "N", "A set of Integers", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("GCD", "GCD", "Greatest common divisor", GH_ParamAccess.item);
            pManager.AddIntegerParameter("LCM", "LCM", "Least common multiple", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<int> values = new List<int>();
            da.GetDataList(0, values);
            // With fewer than two values nothing is written to either output.
            if (values.Count > 1)
            {
                // Both accumulators start at the first value, and each later value is combined
                // into both.
                int lcm = values[0];
                int gcd = lcm;
                for (int i = 1; i < values.Count; i++)
                {
                    lcm = GetLcm(lcm, values[i]);
                    gcd = GetGcd(gcd, values[i]);
                }
                da.SetData(1, lcm);
                da.SetData(0, gcd);
            }
        }

        /// <summary>
        /// Euclid's algorithm on absolute values, so signs never affect the result. For 12 and 18
        /// the pairs go (18,12), (12,6), (6,0), giving 6. Two zeros return 0.
        /// </summary>
        private int GetGcd(int num1, int num2)
        {
            num1 = Math.Abs(num1);
            num2 = Math.Abs(num2);
            while (num2 != 0)
            {
                int rem = num1 % num2;
                num1 = num2;
                num2 = rem;
            }
            return num1;
        }

        private int GetLcm(int num1, int num2)
        {
            int gcd = GetGcd(num1, num2);
            // Dividing before multiplying keeps the intermediate value small; 12 and 18 give 12 /
            // 6 * 18 = 36. The GCD is 0 only when both inputs are 0, and any single zero already
            // yields 0.
            return gcd == 0 ? 0 : Math.Abs(num1 / gcd * num2);
        }
    }
}
