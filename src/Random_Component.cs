/*
 * Base for seeded random components that derives the seed from the component's canvas position, so
 * moving it changes the results and leaving it in place repeats them. Refresh rebuilds the
 * generator behind Rnd, while BeforeSolveInstance only updates Seed.
 */
using System;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Heteroptera
{
    public abstract class Random_Component : GH_Component
    {
        protected int Seed = 47;
        protected Random _rnd;


        public Random_Component(string name, string nickname, string description) : base(name, nickname, description,
            Properties.Resources.HeteroTitle, Properties.Resources.RandomSub)
        {
        }

        public Random_Component(string name, string nickname, string description, string sub) : base(name, nickname,
            description, Properties.Resources.HeteroTitle, sub)
        {
        }

        protected override void BeforeSolveInstance()
        {
            base.BeforeSolveInstance();
            var pivot = Attributes.Pivot;
            // Each coordinate is scaled and truncated to int before the XOR; pivot (100, 200)
            // gives 4300 ^ 130200 = 126036.
            Seed = ((int) (pivot.X*43)) ^ ((int) (pivot.Y*651));
        }

        protected void Refresh()
        {
            var pivot = Attributes.Pivot;
            Seed = ((int) (pivot.X*43)) ^ ((int) (pivot.Y*651));
            _rnd = new Random(Seed);
        }

        public override bool Read(GH_IReader reader)
        {
            return base.Read(reader);
        }

        public override void AddedToDocument(GH_Document document)
        {
            base.AddedToDocument(document);
            Refresh();
        }

        protected double Rnd(double s) => _rnd.NextDouble()*s;

        protected static Vector3d Pointer(double a, double b)
        {
            // Azimuth a and elevation b in radians give a unit vector, since cos²b(cos²a + sin²a)
            // + sin²b = 1; b = 0 stays in the XY plane.
            return new Vector3d(Math.Cos(a)*Math.Cos(b), Math.Sin(a)*Math.Cos(b), Math.Sin(b));
        }
    }
}
