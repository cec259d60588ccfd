/*
 * Noise field element with two modes chosen by Distance. With Distance 0, simplex vector noise is
 * scaled by Charge everywhere. With a set Distance, that noise is further weighted by
 * VectorX.Gaussian of the distance to Location. The constructors and Read fix the mode by setting
 * the Evaluate delegate, which Force calls. Write and Read keep the parameters in a document, and
 * the noise generator is rebuilt from Seed and Scale rather than stored.
 */
using System;
using GH_IO.Serialization;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Heteroptera
{
    class Field_Noise : GH_FieldElement
    {
        private SimplexNoiseVector Noise;
        /// <summary>
        /// Holds InfinitEval or AttractorEval; Force forwards each query to whichever is current.
        /// </summary>
        public Func<Point3d, Vector3d> Evaluate;

        //Attractor用
        public Field_Noise(int seed, double scale, double dist, Point3d source, double charge)
        {

          Distance = dist;
            Location= source;
            IsLimited = false;
            Limits = Box.Empty;
            Charge = charge;
            Scale = scale;
            Seed = seed;
            Noise = new SimplexNoiseVector(seed, scale);
            Evaluate = AttractorEval;
        }


        //通常用
        public Field_Noise(int seed, double scale, double charge)
        {
            Distance = 0;
            Location = Point3d.Unset;
            IsLimited = false;
            Limits = Box.Empty;
            Scale = scale;
            Charge = charge;
            Seed = seed;
            Noise = new SimplexNoiseVector(seed, scale);
            Evaluate = InfinitEval;

        }

        public override IGH_FieldElement Duplicate()
        {
            // A Distance of 0 picks the unbounded constructor; any other value rebuilds attractor
            // mode at the same Location.
            return Distance == 0
              ? new Field_Noise(Seed, Scale, Charge)
              : new Field_Noise(Seed, Scale, Distance, Location, Charge);
        }

        public Point3d Location { get; set; }
        public int Seed { get; private set; }
        public double Charge { get; set; }
        public double Distance { get; set; }
        public double Scale { get; set; }
        public override Guid ElementGuid => new Guid("{8A25EA79-D615-4C9B-BAE3-5815A03981BB}");

        /// <summary>
        /// A single-point box at Location; in unbounded mode Location is Unset.
        /// </summary>
        public override BoundingBox BoundingBox => new BoundingBox(Location, Location);

        public override bool IsCoincident(Point3d point, double tolerance)
        {
            return Location.DistanceTo(point) <= tolerance;
        }
        public override Vector3d Force(Point3d location)
        {
            return Evaluate(location);
        }

        private Vector3d InfinitEval(Point3d p)
        {
            return Noise.Evaluate(p) * Charge;
        }

        private Vector3d AttractorEval(Point3d p)
        {
            // The noise vector is scaled by VectorX.Gaussian of the point's distance from
            // Location, with Distance as the second argument.
            return InfinitEval(p) * VectorX.Gaussian(p.DistanceTo(Location), Distance);
        }

        //  Attractorのときの変数をファイルに書き込む
        public override bool Write(GH_IWriter writer)
        {
            writer.SetDouble("Distance", Distance);
            writer.SetDouble("Charge", Charge);
            writer.SetInt32("Seed", Seed);
            writer.SetDouble("Scale", Scale);
            // Location is written only when Distance is positive, and Read depends on that to pick
            // the mode.
            if (Distance > 0)
            {
                writer.SetDouble("X", Location.X);
                writer.SetDouble("Y", Location.Y);
                writer.SetDouble("Z", Location.Z);
            }
            return base.Write(writer);
        }

        //  ファイルからデータを読み込む
        public override bool Read(GH_IReader reader)
        {
            Charge = reader.GetDouble("Charge");
            Scale = reader.GetDouble("Scale");
            Seed = reader.GetInt32("Seed");
            // The generator is not stored, so it is rebuilt from the restored Seed and Scale.
            Noise = new SimplexNoiseVector(Seed, Scale);

            Distance = reader.GetDouble("Distance");
            // A positive Distance without saved coordinates falls back to unbounded mode, and
            // Distance is reset to 0 so that Duplicate and later writes match that mode.
            if (Distance > 0 && reader.ItemExists("X"))
            {
                Location = new Point3d(
                                       reader.GetDouble("X"),
                                       reader.GetDouble("Y"),
                                       reader.GetDouble("Z"));
                Evaluate = AttractorEval;
            }
            else
            {
                Distance = 0;
                Location = Point3d.Unset;
                Evaluate = InfinitEval;
            }

            return base.Read(reader);
        }

    }
}
