using System.Collections.Generic;
using System.Linq;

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
        public static IEnumerable<double> Normalize(this IEnumerable<double> x)
        {
            var list = x.ToList();
            return list.Count == 0 ? list : list.Normalize(list.Min(), list.Max());
        }

        /// <summary>
        /// Maps values between 0~1, by the given minimum and maximum
        /// </summary>
        public static IEnumerable<double> Normalize(this IEnumerable<double> x, double min, double max)
        {
            return x.Select(v => (v - min) / (max - min)).ToList();
        }
    }
}
