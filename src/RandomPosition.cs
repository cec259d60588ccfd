/*
 * Places N random points inside a rectangle and, when Z is given, lifts each one off the
 * rectangle's plane by up to half of Z in either direction. It also outputs each point's
 * normalized rectangle coordinates as text and, when Z is given, each point's offset. Without a
 * Seed the generator carries over between solves, so each refresh gives new points; a Seed
 * rebuilds the generator on each solve for repeatable output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Heteroptera.Properties;
using Rhino.Geometry;

namespace Heteroptera
{
    public class RandomPosition : GH_Component
    {
        private Random _rnd = new Random();
        /// <summary>
        /// Counts the solves since the generator was last replaced.
        /// </summary>
        private int _counter;

        public RandomPosition()
            : base("Random Position", "RND POS",
                "Generate Random positions bounded by a rectangle, Z value Defines Maximum possible distance for positions along rectangle's normal direction",
                Resources.HeteroTitle, Resources.RandomSub)
        {
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }

        protected override Bitmap Icon
        {
            get { return Resources.random_position; }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{6ab52d67-14ff-4bc4-8fe4-6046ddcdbab6}"); }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddRectangleParameter("Rectangle","R","Rectangle as the bound for the positions", GH_ParamAccess.item,new Rectangle3d(Plane.WorldXY, 5, 10));
            pManager.AddIntegerParameter("Number", "N", "The number of generations", GH_ParamAccess.item, 50);
            pManager.AddNumberParameter("Edge Offset (Optional)", "Z", "Maximum normal offset", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Seed (Optional)", "S", "Optional generator seed", GH_ParamAccess.item);
            pManager[2].Optional = true;
            pManager[3].Optional = true;
        }

        public override void CreateAttributes()
        {
            m_attributes = new AttRefresh(this);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "Random positions", GH_ParamAccess.list);
            pManager.Register_GenericParam("Normalized position", "P", "Normalized 2D positions",GH_ParamAccess.list);
            pManager.Register_DoubleParam("Distance", "D", "Distance from the base Plane", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            _counter++;
            // After every 101 solves the generator is replaced by a new unseeded one; a given Seed
            // still overrides it below.
            if (_counter > 100)
            {
                _rnd = new Random();
                _counter = 0;
            }
            var seed = 0;
            var rect = new Rectangle3d();
            var n = 0;
            var z = 0.0;

            var points = new List<Point3d>();
            var normalized = new List<string>();
            var distances = new List<double>();

            var hasSeed = da.GetData(3, ref seed);

            if (hasSeed)
                _rnd = new Random(seed);


            da.GetData(0, ref rect);
            da.GetData(1, ref n);
            // The offset range is symmetric: with Z = 4, zt falls in [−2, 2).
            var hasOffset =da.GetData(2, ref z);

            var plane = rect.Plane;
            var xDomain = rect.X;
            var yDomain = rect.Y;

            // A Number of zero or less leaves all three outputs empty.
            for (var i = 0; i < n; i++)
            {
                var xt = _rnd.NextDouble();
                var yt = _rnd.NextDouble();
                var zt = hasOffset?(_rnd.NextDouble() - 0.50) * z:0.0;

                // Distances are collected only when Z is given, so that output is empty otherwise
                // rather than a list of zeros.
                if (hasOffset) distances.Add(zt);
                // The text form records the unit-square values before they are mapped onto the
                // rectangle.
                normalized.Add(new Point2d(xt, yt).ToString());
                // Maps each unit value onto the rectangle's side interval; for the default 5 × 10
                // rectangle, xt 0.2 becomes 1 and yt 0.5 becomes 5.
                xt = xDomain.ParameterAt(xt);
                yt = yDomain.ParameterAt(yt);
                points.Add(plane.PointAt(xt, yt, zt));

            }

            da.SetDataList(0, points);
            da.SetDataList(1, normalized);
            da.SetDataList(2, distances);

        }
    }
}
