/*
 * Outputs N normally distributed numbers with mean Mu and standard deviation Sigma, produced by
 * the polar method. The method yields two independent deviates per accepted pair and caches the
 * second one for the next call. Each solve reseeds the generator and clears the cache, so with a
 * non-negative Number the same seed gives the same list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Heteroptera.Properties;

namespace Heteroptera
{
    public class Random_Gaussian : GH_Component
    {
        private Random _rnd = new Random();
        /// <summary>
        /// True while _storedDeviate holds an unused standard deviate from the last pair.
        /// </summary>
        private bool _hasDeviate;
        /// <summary>
        /// Kept unscaled, so it takes the mu and sigma of whichever call consumes it.
        /// </summary>
        private double _storedDeviate;

        public Random_Gaussian()
            : base("Gaussian Random", "GaussiRandom", "Generates Gaussian random numbers",
                Resources.HeteroTitle, Resources.RandomSub)
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Number", "N", "The number of random numbers", GH_ParamAccess.item, 10);
            pManager.AddNumberParameter("Mu Factor", "M", "The mean (center) of distribution", GH_ParamAccess.item, 0);
            pManager.AddNumberParameter("Sigma", "S", "The standard deviation (effective radius) of distribution",
                GH_ParamAccess.item, 1);
            pManager.AddIntegerParameter("Seed", "S", "Optional Seed", GH_ParamAccess.item);
            pManager[3].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Random", "R", "Random Number", GH_ParamAccess.list);
        }

        public double NextGaussian(double mu = 0, double sigma = 1)
        {
            // The exception leaves SolveInstance before any output is set, so a Sigma of zero or
            // less produces no values.
            if (sigma <= 0)
                throw new ArgumentOutOfRangeException("sigma", "Sigma must be greater than zero.");

            if (_hasDeviate)
            {
                var deviate = _storedDeviate * sigma + mu;
                _hasDeviate = false;

                return deviate;
            }

            double u1, u2, u3;

            // Get two random numbers between -1.0 and 1.0
            do
            {
                u1 = 2.0 * _rnd.NextDouble() - 1.0;
                u2 = 2.0 * _rnd.NextDouble() - 1.0;
                // Pairs are resampled until they fall strictly inside the unit circle and away
                // from 0, where the logarithm is undefined.
                u3 = u1 * u1 + u2 * u2;
            } while (u3 >= 1.0 || u3 == 0.0);

            {
                // With u1 = u2 = 0.5, u3 is 0.5 and mul is about 1.665, so both deviates are about
                // 0.833; with mu 10 and sigma 2, the returned value is about 11.665.
                var mul = Math.Sqrt(-2.0*Math.Log(u3)/u3);

                _storedDeviate = u2*mul;
                _hasDeviate = true;

                return u1*mul*sigma + mu;
            }
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var pivot = Attributes.Pivot;

            var seed = -1;
            da.GetData(3, ref seed);
            // A missing Seed, or an explicit −1, falls back to a seed built from the canvas
            // position plus a random offset; a pivot at (200.9, 50.3) gives 200050 plus up to
            // 6564599.
            if (seed == -1) seed = ((int)pivot.X * 1000 + (int)pivot.Y) + _rnd.Next(6564600);

            var num = 0;
            da.GetData(0, ref num);

            double mu = 0.0, sigma = 0.0;
            da.GetData(1, ref mu);
            da.GetData(2, ref sigma);

            _rnd = new Random(seed);
            // Clearing the cache keeps a deviate from the previous solve out of this one.
            _hasDeviate = false;

            var values = new List<double>();

            // A negative Number yields that many values from an unseeded generator, so the list
            // changes on every solve regardless of Seed.
            if (num < 0)// extra run sequence
            {
                num = -num;
                _rnd = new Random();
            }

            for (var i = 0; i < num; i++)
                values.Add(NextGaussian(mu, sigma));

            da.SetDataList(0, values);
        }

        protected override Bitmap Icon
        {
            get { return Resources.c_H_RandomGauss; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("5c51d021-2046-4c53-b4d4-c11d87b4ebc3"); }
        }
    }
}
