/*
 * Holds a set of distinct vectors and compares or combines them. Callers can rank elements by how
 * closely their direction matches a query vector, take the best match, or reduce the set to a sum
 * or an average. ElementMatch carries an element's index, length and unit direction together with
 * its alignment to the query.
 */
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Heteroptera
{
    public class MetaVector
    {
        public MetaVector(IEnumerable<Vector3d> vectors)
        {
            // Distinct uses Vector3d's own equality, so only exactly equal vectors collapse.
            Elements = vectors.Distinct().ToArray();
        }

        public Vector3d[] Elements { get; }

        public override string ToString()
        {
            switch (Elements.Length)
            {
                case 0:
                    return "Empty " + Properties.Resources.gn_MetaV;
                case 1:
                    return "A single element " + Properties.Resources.gn_MetaV;
                default:
                    return $"{Properties.Resources.gn_MetaV} with {Elements.Length} elements";    
            }
        }


        public ElementMatch ClosestTo(Vector3d vector) => SortBy(vector)[0];

        /// <summary>
        /// Product is the cosine between element and v, so the best-aligned element comes first.
        /// For example, elements (1,0,0) and (0,2,0) against v=(0,3,0) score 0 and 1, so index 1
        /// leads.
        /// </summary>
        public List<ElementMatch> SortBy(Vector3d v) =>
        Elements.Select((i, c) => new ElementMatch(i,c,v)).OrderByDescending(i=>i.Product).ToList();

        public Vector3d Sum() => Elements.Aggregate(Vector3d.Add);

        /// <summary>
        /// Keeps the summed direction but takes the mean element length. For example, (2,0,0) and
        /// (0,4,0) sum to (2,4,0), whose length is about 4.47. The mean length is 3, giving about
        /// (1.34,2.68,0).
        /// </summary>
        public Vector3d Average()
        {
            var sum = Sum();
            var avrg = Elements.Average(i=>i.Length);

            return avrg / sum.Length * sum;
        }
        class VectorEqualityComparer : EqualityComparer<Vector3d>
        {
            private double Epsilon;
            public VectorEqualityComparer(double epsilon)
            {
                Epsilon = epsilon;
            }

            public override bool Equals(Vector3d x, Vector3d y)
            {
                return x.EpsilonEquals(y, Epsilon);
            }

            public override int GetHashCode(Vector3d v)
            {
                return (int) (103 * v.X) * 23 + (int) (v.Y * 23) ^ (int) (v.Y * 283.0);
            }
        }
        public class ElementMatch
        {
            public double Size;
            public Vector3d UnitVector;
            public double Product;
            public double InputSize;
            public int Index;
            public ElementMatch(Vector3d vec, int index, Vector3d other)
            {
                Index = index;
                Size = vec.Length;
                InputSize = other.Length;
                UnitVector = vec / Size;
                // Dividing the dot product of the unit element and other by other's length yields
                // the cosine of their angle, in [-1,1].
                Product = (UnitVector * other) / other.Length;
            }
            /// <summary>
            /// ProjectedVector is other projected onto this element's direction. ScaledVector keeps
            /// that direction with length Size times InputSize.
            /// </summary>
            public Vector3d ProjectedVector => UnitVector * (Product * InputSize);
            public Vector3d ScaledVector => UnitVector * (Size * InputSize);
        }

    }
}
