using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Heteroptera
{
    /// <summary>
    /// Shared numeric helpers of the components
    /// </summary>
    public static class Heterotools
    {
        /// <summary>
        /// Maps values between 0~1, by the minimum and the maximum of the list
        /// </summary>
        public static List<double> Normalize(this List<double> x)
        {
            // Min and Max throw on an empty list, so an empty list is returned as is.
            return x.Count == 0 ? x : x.Normalize(x.Min(), x.Max());
        }

        /// <summary>
        /// Maps values between 0~1, by the given minimum and maximum
        /// </summary>
        public static List<double> Normalize(this List<double> x, double min, double max)
        {
            // Changes the list in place and returns it, e.g. {2, 4, 6} becomes {0, 0.5, 1}. When
            // min equals max, everything becomes 0. Values outside min and max fall outside 0 to
            // 1.
            for (var i = 0; i < x.Count; i++) x[i] = max == min ? 0 : (x[i] - min) / (max - min);
            return x;
        }

        /// <summary>
        /// Bounds a value between 0~1
        /// </summary>
        public static double Bound(double x)
        {
            return x < 0 ? 0 : x > 1 ? 1 : x;
        }

        /// <summary>
        /// Turns weights into consecutive domains that share [0,1] in proportion to the weights
        /// </summary>
        public static List<Interval> Sumerdoms(List<double> weights)
        {
            var sum = weights.Sum();
            var start = 0.0;
            // start advances inside the lambda, so each domain begins where the last ended, e.g.
            // {1, 3} gives [0, 0.25] and [0.25, 1].
            return weights.Select(w => new Interval(start / sum, (start += w) / sum)).ToList();
        }

        /// <summary>
        /// The index of the first domain that holds the value
        /// </summary>
        public static int Domfinder(List<Interval> domains, double value)
        {
            // Neighbouring domains share their ends, so a boundary value goes to the earlier
            // domain. -1 means none holds it.
            return domains.FindIndex(i => i.IncludesParameter(value));
        }
    }

    /// <summary>
    /// A key and an item
    /// </summary>
    public class KeyedItem<TKey, TItem>
    {
        public KeyedItem(TKey key, TItem item)
        {
            Key = key;
            Item = item;
        }

        public TKey Key { get; }
        public TItem Item { get; }
    }

    /// <summary>
    /// A value and its number
    /// </summary>
    public class NumberedValue<T1, T2>
    {
        public NumberedValue(T1 value, T2 number)
        {
            Value = value;
            Number = number;
        }

        public readonly T1 Value;
        public readonly T2 Number;
    }
}
