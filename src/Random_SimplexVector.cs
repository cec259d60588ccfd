/*
 * Samples a seeded three-channel simplex noise field at each input point, either in 3D or with
 * time as a fourth dimension, and outputs the noise vectors plus one colour per vector. The noise
 * object is rebuilt each solution from the position-based Seed, and SolveInstance then sets its
 * Scale from the input before evaluating.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Heteroptera.Properties;
using Rhino.Geometry;

namespace Heteroptera
{
    public class Random_SimplexVector : Random_Component
    {
        SimplexNoiseVector Noise;

        public Random_SimplexVector()
            : base("Simplex-Noise Vectors", "SimplexVector",
                "Generates a Simplex-Noise Vector set")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.quinary;

        protected override void BeforeSolveInstance()
        {
            base.BeforeSolveInstance();
            // The scale passed here is overwritten in SolveInstance before any evaluation.
            Noise = new SimplexNoiseVector(Seed, 1);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "List of sample points", GH_ParamAccess.list);
            pManager.AddNumberParameter("Time", "t", "(Optional) t parameter as 4th dimension", GH_ParamAccess.item);
            pManager.AddNumberParameter("Scale", "S", Resources.rds_SimplexScale,
                GH_ParamAccess.item, 1);
            pManager[1].Optional = true;
            pManager[2].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_VectorParam("Vector", "V", "Simplex Noise Vectors", GH_ParamAccess.list);
            pManager.Register_ColourParam("Color", "C", "Simplex Noise Color", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double t = 0;
            double scale = 1;
            DA.GetData(2, ref scale);
            // Scales under 0.001 end the solve with no outputs set, which keeps the division by
            // Scale inside the noise away from zero.
            if (scale < 0.001) return;
            Noise.Scale = scale;
            var points = new List<Point3d>();
            DA.GetDataList(0, points);
            // A supplied Time switches every point to the four-dimensional evaluation; otherwise
            // the 3D one is used.
            var vectors = DA.GetData(1, ref t)
                ? points.Select(p => Noise.Evaluate(p, t))
                : points.Select(p => Noise.Evaluate(p));
            DA.SetDataList(0, vectors);
            // Colours come from the same query, so the two output lists match in length and order.
            DA.SetDataList(1, vectors.Select(v => new VectorX(v).TensColor()));
        }

        protected override Bitmap Icon => Resources.r_SimplexVector;

        public override Guid ComponentGuid => new Guid("f0df6e5a-955b-4129-aacb-954c5701254a");
    }
}
