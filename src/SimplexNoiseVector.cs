/*
 * Combines three independently seeded simplex noise fields into one vector, one field per
 * component. Every input is divided by Scale before sampling.
 */
using Rhino.Geometry;

namespace Heteroptera
{
    public class SimplexNoiseVector
    {
        public SimplexNoise X;
        public SimplexNoise Y;
        public SimplexNoise Z;
        public double Scale;

        public SimplexNoiseVector(int seed, double scale)
        {
            Scale = scale;
            // Different seed offsets keep the three channels apart; seed 10 gives 588, 1746 and
            // 1472.
            X = new SimplexNoise(seed * 51 + 78);
            Y = new SimplexNoise(seed + 1736);
            Z = new SimplexNoise(seed + 1462);
        }

        public Vector3d Evaluate(double x, double y, double z, double w)
        {
            // A larger Scale stretches the pattern: Scale 2 samples point (4, 6, 8) at (2, 3, 4).
            // Time is divided too, so it varies on the same scale as space.
            x /= Scale;
            y /= Scale;
            z /= Scale;
            w /= Scale;
            return new Vector3d(X.Evaluate(x, y, z, w), Y.Evaluate(x, y, z, w), Z.Evaluate(x, y, z, w));
        }

        public Vector3d Evaluate(double x, double y, double z)
        {
            x /= Scale;
            y /= Scale;
            z /= Scale;
            return new Vector3d(X.Evaluate(x, y, z), Y.Evaluate(x, y, z), Z.Evaluate(x, y, z));
        }

        public Vector3d Evaluate(Point3d p)
        {
            return Evaluate(p.X, p.Y, p.Z);
        }

        public Vector3d Evaluate(Point3d p, double t)
        {
            return Evaluate(p.X, p.Y, p.Z, t);
        }

        public Vector3d Evaluate(double x, double y)
        {
            x /= Scale;
            y /= Scale;
            return new Vector3d(X.Evaluate(x, y), Y.Evaluate(x, y), Z.Evaluate(x, y));
        }

        public Vector3d Evaluate(double x)
        {
            x /= Scale;
            // The one-argument form samples the 2D fields along the line y = 0.
            return new Vector3d(X.Evaluate(x, 0), Y.Evaluate(x, 0), Z.Evaluate(x, 0));
        }
    }
}
