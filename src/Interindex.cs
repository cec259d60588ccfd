/*
 * A value type that names a node by level and by position within that level, with an extra
 * ConnectCount slot. Equality and hashing use only Level and Index, so two values that differ only
 * in ConnectCount compare equal.
 */
using System.Collections.Generic;
using System.Linq;

namespace Heteroptera
{
    public struct Interindex
    {
        public int Level, Index, ConnectCount;

        public bool Equals(Interindex other)
        {
            return Level == other.Level && Index == other.Index;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is Interindex && Equals((Interindex) obj);
        }

        public override int GetHashCode()
        {
            unchecked { return (Level*397) ^ Index; }
        }

        public Interindex(int level, int index)
        {
            Level = level;
            Index = index;
            ConnectCount = 0;
        }

        /// <summary>
        /// Values are ordered by Level first, then by Index within the same level.
        /// </summary>
        public static bool operator >(Interindex a, Interindex b)
        {
            return a.Level != b.Level ? a.Level > b.Level : a.Index > b.Index;
        }

        public static bool operator <(Interindex a, Interindex b)
        {
          
                return a.Level != b.Level ? a.Level < b.Level : a.Index < b.Index;
        
        }
        public static bool operator ==( Interindex a, Interindex b)
        {
            return a.Equals(b);
        }
        public static bool operator !=(Interindex a, Interindex b)
        {
            return !a.Equals(b);
        }

        /// <summary>
        /// Gives the position in a flat numbering where k holds each level's count: for k = [3, 4,
        /// 5], Level 2 and Index 1 give 3 + 4 + 1 = 8.
        /// </summary>
        public int OveralIndex(List<int> k)
        {
            return k.Take(Level).Sum() + Index;
        }
    }
}
