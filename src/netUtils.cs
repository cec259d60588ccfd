/*
 * Lets netCore's topology conversions be called as extension methods: P2P on an integer tree, P2C
 * on nested integer sequences and Treemaker on a connection list. Each passes its argument
 * straight to netCore.
 */
using System.Collections.Generic;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Heteroptera;

namespace netUtils
{
    /// <summary>
    /// netCore's topology conversions in extension form
    /// </summary>
    public static class NetUtils
    {
        public static List<List<int>> P2P(this GH_Structure<GH_Integer> t) => netCore.P2P(t);

        public static List<netCore.TCon> P2C(this IEnumerable<IEnumerable<int>> p) => netCore.P2C(p);

        public static GH_Structure<GH_Integer> Treemaker(this List<netCore.TCon> connections) => netCore.Treemaker(connections);
    }
}
