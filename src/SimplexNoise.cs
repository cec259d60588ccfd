/*
 * Produces seeded simplex noise in two, three and four dimensions. The constructor shuffles 0..255
 * with a Random of the given seed into a doubled permutation table. Each Evaluate skews the point
 * onto a grid and finds the cell and the simplex holding it. It then hashes every corner through
 * the table to a gradient, sums each corner's falloff-weighted dot product via Corner, and scales
 * the sum. The instance holds only the table, which no Evaluate changes.
 */
using System;
using System.Linq;

namespace Heteroptera
{
    /// <summary>
    /// Seeded simplex (gradient) noise in 2, 3 and 4 dimensions: smooth, deterministic for a seed,
    /// with values about [-1,1]
    /// </summary>
    public class SimplexNoise
    {
        /// <summary>
        /// The twelve cube-edge directions serve as gradients in 2D and 3D. Dot reads only as many
        /// components as there are offsets, so 2D ignores the third.
        /// </summary>
        static readonly int[][] Grad3 =
        {
            new[] {1, 1, 0}, new[] {-1, 1, 0}, new[] {1, -1, 0}, new[] {-1, -1, 0}, new[] {1, 0, 1}, new[] {-1, 0, 1},
            new[] {1, 0, -1}, new[] {-1, 0, -1}, new[] {0, 1, 1}, new[] {0, -1, 1}, new[] {0, 1, -1}, new[] {0, -1, -1}
        };

        static readonly int[][] Grad4 = Enumerable.Range(0, 32).Select(i =>
        {
            // the 32 edges of a 4D hypercube: one coordinate 0, the others ±1
            var zero = i / 8;
            // i / 8 picks the zero axis, and bits 0 to 2 of i give the other signs. For example, i
            // = 13 gives zero = 1 and signs -1, +1, -1, so g = {-1, 0, 1, -1}.
            var signs = new[] {(i & 1) == 0 ? 1 : -1, (i & 2) == 0 ? 1 : -1, (i & 4) == 0 ? 1 : -1};
            var g = new int[4];
            for (int k = 0, s = 0; k < 4; k++) g[k] = k == zero ? 0 : signs[s++];
            return g;
        }).ToArray();

        /// <summary>
        /// The table is twice 256 long, so nested lookups such as ii + 1 + _perm[...] (at most 511)
        /// need no wrap.
        /// </summary>
        readonly int[] _perm = new int[512];

        public SimplexNoise(int seed)
        {
            var p = Enumerable.Range(0, 256).ToArray();
            var rnd = new Random(seed);
            // A Fisher–Yates shuffle driven only by the seed, so a given seed yields the same
            // table on each construction.
            for (var i = 255; i > 0; i--)
            {
                var j = rnd.Next(i + 1);
                var t = p[i];
                p[i] = p[j];
                p[j] = t;
            }
            for (var i = 0; i < 512; i++) _perm[i] = p[i & 255];
        }

        /// <summary>
        /// Casting truncates toward zero, so negatives are stepped down: -1.5 gives -2, while 1.5
        /// gives 1.
        /// </summary>
        static int Floor(double x) => x >= 0 ? (int) x : (int) x - 1;
        static double Dot(int[] g, params double[] v) => v.Select((c, i) => g[i] * c).Sum();

        /// <summary>
        /// The contribution of one simplex corner at offset d with gradient g
        /// </summary>
        static double Corner(int[] g, double falloff, params double[] d)
        {
            // Each corner weighs in by (falloff − |d|²)⁴ times g·d and contributes nothing once
            // |d|² passes the falloff. This keeps the noise smooth and local.
            var t = falloff - d.Sum(c => c * c);
            return t < 0 ? 0 : t * t * t * t * Dot(g, d);
        }

        public double Evaluate(double x, double y)
        {
            // F2 skews the plane so simplex cells become unit squares; G2 unskews the cell origin
            // back.
            var f2 = 0.5 * (Math.Sqrt(3.0) - 1.0);
            var g2 = (3.0 - Math.Sqrt(3.0)) / 6.0;
            var s = (x + y) * f2;
            int i = Floor(x + s), j = Floor(y + s);
            var t = (i + j) * g2;
            double x0 = x - (i - t), y0 = y - (j - t);
            // x0 > y0 means the lower triangle of the cell, whose middle corner is (1,0);
            // otherwise the middle corner is (0,1).
            int i1 = x0 > y0 ? 1 : 0, j1 = 1 - i1;
            double x1 = x0 - i1 + g2, y1 = y0 - j1 + g2, x2 = x0 - 1 + 2 * g2, y2 = y0 - 1 + 2 * g2;
            // Masking wraps negative cells too: cell -1 gives 255.
            int ii = i & 255, jj = j & 255;
            var n = Corner(Grad3[_perm[ii + _perm[jj]] % 12], 0.5, x0, y0)
                    + Corner(Grad3[_perm[ii + i1 + _perm[jj + j1]] % 12], 0.5, x1, y1)
                    + Corner(Grad3[_perm[ii + 1 + _perm[jj + 1]] % 12], 0.5, x2, y2);
            // 70 scales the sum to roughly [-1,1].
            return 70.0 * n;
        }

        public double Evaluate(double x, double y, double z)
        {
            const double f3 = 1.0 / 3.0, g3 = 1.0 / 6.0;
            var s = (x + y + z) * f3;
            int i = Floor(x + s), j = Floor(y + s), k = Floor(z + s);
            var t = (i + j + k) * g3;
            double x0 = x - (i - t), y0 = y - (j - t), z0 = z - (k - t);
            // the order of the offsets ranks the corners of the simplex
            var order = new[] {0, 1, 2}.OrderByDescending(a => new[] {x0, y0, z0}[a]).ToArray();
            var first = new int[3];
            var second = new int[3];
            // For offsets (0.5, 0.2, 0.7) the order is {2,0,1}, so first is (0,0,1) and second is
            // (1,0,1).
            first[order[0]] = 1;
            second[order[0]] = 1;
            second[order[1]] = 1;
            int ii = i & 255, jj = j & 255, kk = k & 255;
            double n = 0;
            var steps = new[] {new int[3], first, second, new[] {1, 1, 1}};
            for (var c = 0; c < 4; c++)
            {
                var o = steps[c];
                var g = Grad3[_perm[ii + o[0] + _perm[jj + o[1] + _perm[kk + o[2]]]] % 12];
                // Corner c sits c·G3 further back; the last corner, (1,1,1), gets x0 − 1 + 0.5.
                n += Corner(g, 0.6, x0 - o[0] + c * g3, y0 - o[1] + c * g3, z0 - o[2] + c * g3);
            }
            return 32.0 * n;
        }

        public double Evaluate(double x, double y, double z, double w)
        {
            var f4 = (Math.Sqrt(5.0) - 1.0) / 4.0;
            var g4 = (5.0 - Math.Sqrt(5.0)) / 20.0;
            var s = (x + y + z + w) * f4;
            int i = Floor(x + s), j = Floor(y + s), k = Floor(z + s), l = Floor(w + s);
            var t = (i + j + k + l) * g4;
            var d0 = new[] {x - (i - t), y - (j - t), z - (k - t), w - (l - t)};
            // As in 3D, the axes ranked by offset decide the path through the simplex from corner
            // (0,0,0,0) to (1,1,1,1).
            var order = new[] {0, 1, 2, 3}.OrderByDescending(a => d0[a]).ToArray();
            int ii = i & 255, jj = j & 255, kk = k & 255, ll = l & 255;
            double n = 0;
            var o = new int[4];
            for (var c = 0; c < 5; c++)
            {
                // Each further corner sets one more axis, largest offset first, so o steps from
                // 0000 to 1111 over the five corners.
                if (c > 0) o[order[c - 1]] = 1;
                var g = Grad4[_perm[ii + o[0] + _perm[jj + o[1] + _perm[kk + o[2] + _perm[ll + o[3]]]]] % 32];
                n += Corner(g, 0.6, d0[0] - o[0] + c * g4, d0[1] - o[1] + c * g4, d0[2] - o[2] + c * g4, d0[3] - o[3] + c * g4);
            }
            // 27 (like 32 in 3D) scales the sum to roughly [-1,1].
            return 27.0 * n;
        }
    }
}
