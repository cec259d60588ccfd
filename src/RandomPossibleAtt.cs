/*
 * Keeps a random subset of points and favors those close to a set of attractor points and curves.
 * For each point, the distances to all attractors are combined into one measure. The measures are
 * normalized across all points so that the closest point scores 1 and the farthest scores 0. Each
 * score is then jittered by Randomness and compared with a threshold set by Possibility. The kept
 * points and a true/false list for every point are output in input order.
 */
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Heteroptera.Properties;
using System;
using System.Drawing;

namespace Heteroptera
{
    public class RandomPossibleAtt : GH_Component
    {
        private Random _rnd = new Random();

        public RandomPossibleAtt()
            : base("Spacial-Possibility <Attractor", "Possib^A",
                "Calculates the possibility of existing points by their adjacency to set of attractors ",
                Resources.HeteroTitle, Resources.RandomSub)
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary; }
        }

        protected override Bitmap Icon
        {
            get { return Resources.r_ProbilityGeo; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{ec99b9a5-e0bb-4b2a-8f22-cf6a70d3268e}"); }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "BackNodes for affecting on", GH_ParamAccess.list);
            pManager.AddGeometryParameter("Attractors", "J", "Set of points or curves to define attractor system by",
                GH_ParamAccess.list);
            pManager.AddNumberParameter("Randomness", "R", "Randomness value for existence likelihood (0~1)", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("Possibility", "P", "Possibility value for existence likelihood (0~1)", GH_ParamAccess.item, 0.3);
            pManager.AddIntegerParameter("Seed", "S", "Seed Number for randomization", GH_ParamAccess.item);
            // Flattening lets attractors from every tree branch act on the point list together.
            pManager[1].DataMapping = GH_DataMapping.Flatten;

            pManager[4].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_PointParam("Points", "P", "Possible points ", GH_ParamAccess.list);
            pManager.Register_BooleanParam("Possibility", "P", "Possibility of source points", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var seed = 0;
            var randomness = 0.0;
            var possibility = 0.0;

            var points = new List<Point3d>();
            var attractors = new List<IGH_Goo>();

            da.GetDataList(0, points);
            da.GetDataList(1, attractors);

            var hasSeed = da.GetData(4, ref seed);

            // Without a Seed the generator carries over between solves, so the chosen subset
            // changes on each refresh.
            if (hasSeed)
                _rnd = new Random(seed);

            da.GetData(3, ref possibility);
            da.GetData(2, ref randomness);



            // Only curve and point attractors are read; any other geometry in the list is ignored.
            var curves = attractors.OfType<GH_Curve>().ToList().Select(s => s.Value).ToList();
            var attractorPoints = attractors.OfType<GH_Point>().ToList().Select(s => s.Value).ToList();

            var measures = new List<double>();


            foreach (var point in points)
            {
                // Distances to point attractors come first, then distances to the closest point on
                // each curve, all in one list.
                var distances = attractorPoints.Select(p => p.DistanceTo(point)).ToList();

                foreach (var curve in curves)
                {
                    double t;
                    curve.ClosestPoint(point, out t);
                    distances.Add(point.DistanceTo(curve.PointAt(t)));
                }

                double product = 1;
                var count = distances.Count;

                foreach (var distance in distances)
                    product *= distance;

                // The count-th root of the product is the geometric mean of the distances, and the
                // extra 1/100 power compresses it toward 1 while keeping its order; a mean of 100
                // gives about 1.047. Any zero distance makes the measure 0.
                measures.Add(Math.Pow(product, 1.0/count/100));
            }

            // The interval runs from largest to smallest, so normalizing inverts the order:
            // measures 1.02, 1.01 and 1.00 become 0, 0.5 and 1.
            var domain = new Interval(measures.Max(), measures.Min());

            var normalized = measures.Select(c => domain.NormalizedParameterAt(c)).ToList();

            var possible = normalized.Select(value => IsPossible(value, randomness, possibility)).ToList();

            // Each index in possible matches the index of its point, because both lists follow the
            // input order.
            var possiblePoints = points.Where((point, i)=>possible[i]).ToList();

            da.SetDataList(0, possiblePoints);
            da.SetDataList(1, possible);
        }

        /// <summary>
        /// Adds a uniform jitter in [−randomness, randomness) and keeps the point when the result
        /// exceeds 1 − possibility; with possibility 0.3, a score of 0.9 passes without jitter,
        /// while 0.6 jittered by −0.2 down to 0.4 fails.
        /// </summary>
        private bool IsPossible(double value, double randomness, double possibility)
        {
            var deviation = _rnd.NextDouble() * 2 - 1;
            value = value + randomness * deviation;

            return value > (1 - possibility);
        }

    }
}
