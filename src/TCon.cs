/*
 * A value type for a connection between two integer endpoints A and B, with flags for a
 * self-connection and for both ends sharing a level.
 */
using Grasshopper.Kernel.Types;

namespace Heteroptera
{
    public struct TCon
    {
        public int A;
        public int B;
        public bool IsNormal;
        public bool SameLevel;

        private bool Equals(TCon other)
        {
            return A == other.A && B == other.B;
        }

        
        /// <summary>
        /// An order-blind match, unlike ==, which compares A and B in order: (2, 5) and (5, 2) are
        /// Semi but not equal.
        /// </summary>
        public bool Semi(TCon t)
        {
            return (A == t.A && B == t.B) || (A == t.B && B == t.A);
        }

        public TCon Reverse()
        {
            return new TCon(B, A);
        }

        public static bool operator ==( TCon n, TCon m)
        {
            return n.Equal(m);
        }
        public static bool operator !=( TCon n, TCon m)
        {
            return !n.Equal(m);
        }
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is TCon && Equals((TCon)obj);
        }

        public override int GetHashCode()
        {
            unchecked { return (A * 397) ^ B; }
        }

        public bool Equal(TCon other)
        {
            return A == other.A && B == other.B;
        }

        

        /// <summary>
        /// Sorts the ends so A is the smaller: new TCon(5, 2, true) gives A = 2 and B = 5. IsNormal
        /// is false only when both ends are the same.
        /// </summary>
        public TCon(int a, int b,bool  sameLevel )
        {
            
            this.SameLevel = sameLevel;
            IsNormal = !(a == b);
            A = a > b ? b : a;
            B = a > b ? a : b;
        }

        /// <summary>
        /// Keeps the given order and leaves IsNormal and SameLevel false, so direction is
        /// preserved, as Toposet's edge list relies on.
        /// </summary>
        public TCon(int a, int b) : this()
        {
            B = b;
            A = a;
        }
    }
}
