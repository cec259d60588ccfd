/*
 * Static helpers for graph topology held as integer indices in Grasshopper components. They
 * convert between pair lists (TCon or int[]), per-node neighbor lists and GH_Structure trees, and
 * they index points, doubles and pairs by appending unseen values to a lookup list. Cleansingles
 * strips dangling chains. The Anglesorter overloads order each node's neighbors by angle around it
 * in a fitted or given plane, producing keyed lists of the shape Region walks to collect closed
 * loops. No state is shared between calls, but several methods modify the lists passed to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

//Grasshopper
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

//Rhino
using Rhino;
using Rhino.Collections;
using Rhino.Geometry;
using Rhino.Geometry.Collections;


namespace Heteroptera
{
    /// <summary>
    /// Apart from the private Subseq and Subarray instance helpers, every member is static.
    /// </summary>
    class Networktools
    {
        //change pack tree return data back to processable one
        public static string CtDef = "Topology of connections related to nodes (index pair)";
        public static string PtDef = "Topology lists of each node (all conncetions by each node)";
       
        //半行刺角必须先清完才能行动
        public static Dictionary<int, List<int>> Cleansingles(List<List<int>> pt, out List<int> singles)
        {
            // Repeatedly peels off nodes with exactly one neighbor, so whole dangling chains
            // disappear, not just their tips; singles collects every node peeled. Example: pt =
            // [[1],[0,2],[1]] gives singles = [0,2] in the first round; node 1 then loses both
            // entries and is dropped as empty, so the result is empty, and node 1 is not listed in
            // singles. Nodes that start with no neighbors, and cycles, stay in the result.
            singles = new List<int>();
            
            var count = 0;
            // Keys are list positions 0..pt.Count-1, and the values are the caller's own inner
            // lists, so the removals below also change pt's lists.
            var dict = pt.ToDictionary(i => count++, i => i);
            
            while (true)
            {
                // ToList snapshots the degree-one keys before the loop below modifies the
                // dictionary.
                var changes = dict.Where(i => i.Value.Count == 1).ToList().Select(i => i.Key).ToList();
                if (changes.Count <= 0) break;
                singles.AddRange(changes);
                foreach (var item in changes)
                {
                    // Skips a key already removed in this round. This happens when two degree-one
                    // nodes point at each other: the first removes its partner as an emptied
                    // owner, and both still end up in singles.
                    if (dict.ContainsKey(item))
                    {
                        // A degree-one node's only entry is the neighbor it hangs from. That
                        // neighbor loses its back-reference and is dropped once it has no entries
                        // left.
                        var owner = dict[item][0];
                        dict[owner].Remove(item);
                        if (dict[owner].Count == 0)
                            dict.Remove(owner);
                        dict.Remove(item);
                    }
                }
            }

            return dict;
        }

        /// <summary>
        /// Flattens a tree into one list of values per branch, in the order the structure holds its
        /// branches. Paths are discarded, so a branch's position in the result replaces its path.
        /// </summary>
        public static List<List<int>> Tree2Pack(GH_Structure<GH_Integer> T)
        {
            var pack = new List<List<int>>();
            T.Branches.ToList().ForEach(i => pack.Add(i.Select(j => j.Value).ToList()));
            return pack;
        }

        /// <summary>
        /// Returns one list per requested path, in the given order. EnsurePath adds an empty branch
        /// to T for any path it lacks, so that path yields an empty list.
        /// </summary>
        public static List<List<int>> Tree2Pack(GH_Structure<GH_Integer> T, List<GH_Path> paths)
        {
            return paths.Select(i => T.EnsurePath(i).Select(j => j.Value).ToList()).ToList();
        }

        /// <summary>
        /// One plane fitted through all nodes is reused at every node, so the angular order assumes
        /// the network lies roughly in that plane.
        /// </summary>
        public static Dictionary<int, List<int>> Planesorter(List<Point3d> nodes, Dictionary<int, List<int>> unsorted)
        {
            Plane.FitPlaneToPoints(nodes, out Plane plane);
            return Anglesorter(nodes, unsorted, plane);
        }

        /// <summary>
        /// Orders each node's neighbors counterclockwise about the plane normal. The plane is moved
        /// to the node, each neighbor is projected to plane coordinates (s,t), and Atan2(t,s) gives
        /// an angle in (-π, π]. Example: neighbors at (0,-1), (1,0), (0,1), (-1,0) get -π/2, 0, π/2
        /// and π, and stay in that order. A neighbor repeated in one list makes angles.Add throw.
        /// </summary>
        public static Dictionary<int, List<int>> Anglesorter(List<Point3d> nodes, Dictionary<int, List<int>> unsorted, Plane plane)
        {
            var dic = new Dictionary<int, List<int>>();
            foreach (var n in unsorted.Keys)
            {
                // Plane is a struct, so moving the origin changes only this local copy, not the
                // caller's plane.
                plane.Origin = nodes[n];
                var angles = new Dictionary<int, double>();
                foreach (var p in unsorted[n])
                {
                    plane.ClosestParameter(nodes[p], out double s, out double t);
                    var angle = Math.Atan2(t, s);
                    angles.Add(p, angle);
                }
                var sorted = unsorted[n].OrderBy(item => angles[item]).ToList();
                dic.Add(n, sorted);
            }

            return dic;
        }

        /// <summary>
        /// Group go in clock-wise direction, with no edge point simply pass on normal
        /// However if some nodes are pass to, it will consider correctional square
        /// </summary>
        public static Dictionary<int, List<int>> Anglesorter(List<Point3d> nodes, Dictionary<int, List<int>> unsorted)
        {
            // Fits a separate plane at each node, so the network may curve. Because the sign of a
            // fitted normal is arbitrary, nodes are visited in connected order and each one is
            // made to agree with an already processed neighbor; normals keeps each processed
            // node's final normal for that comparison. unsorted needs at least one key, since
            // remains[0] is read before the loop.
            const double PI_over_2 = Math.PI / 2;
            var normals = new Dictionary<int, Vector3d>();

            //for note mark that isn't holded be others.
            var remains = unsorted.Keys.ToList();
            var result = new Dictionary<int, List<int>>();
            var current = remains[0];
            var last_index = -1;
            //passElse
            var chosenPath = new HashSet<int>();

            do
            {
                var origin = nodes[current];
                var neighbors = unsorted[current].Select(i => nodes[i]).ToList();
                // The node itself is included in the fit along with its neighbors.
                neighbors.Add(nodes[current]);

                // Neighbors are moved to unit distance from the node before fitting, so near and
                // far neighbors weigh equally in the plane's tilt.
                Plane.FitPlaneToPoints(
                        neighbors.Select(i =>
                        {
                            var u = i - origin;
                            u.Unitize();
                            return origin + u;
                        }).ToList(), out Plane plane);
                var normal = plane.Normal;                
                plane.Origin = origin;

                var angles = new Dictionary<int, double>();
                foreach (var p in unsorted[current])
                {
                    plane.ClosestParameter(nodes[p], out double s, out double t);
                    var angle = Math.Atan2(t, s);

                    angles.Add(p, angle);
                }
               
                var sorted = unsorted[current].OrderBy(item => angles[item]).ToList();

                if (last_index > -1)
                {
                    // A normal more than 90° from the reference neighbor's means this plane is
                    // upside down relative to it. Reversing the sorted list flips the rotation
                    // sense, and reversing the normal keeps the stored orientation consistent for
                    // later nodes.
                    if (Vector3d.VectorAngle(normal, normals[last_index]) > PI_over_2)
                    {
                        sorted.Reverse();
                        normal.Reverse();
                    }
                }

                // The corrected normal is stored so that nodes visited later compare against it.
                normals.Add(current, normal);
                result.Add(current, sorted);
                chosenPath.UnionWith(unsorted[current]);
                remains.Remove(current);
                //the point comes from unmarked area
                var roller = chosenPath.Intersect(remains).ToList();
                if (roller.Count > 0)
                {
                    current = roller[0];
                    // Find returns the first neighbor of the new node that is already processed.
                    // With symmetric neighbor lists one exists, because the node was reached from
                    // a processed neighbor.
                    last_index = unsorted[current].Find(i => !remains.Contains(i));
                }
                else
                {
                    // No unprocessed node touches the processed ones, so a new connected part
                    // starts without a reference normal and keeps whatever orientation its fit
                    // gives.
                    if (remains.Count > 0)
                    {
                        current = remains[0];
                        last_index = -1;
                    }
                }
            } while (remains.Count > 0);

            return result;
        }

        /// <summary>
        /// Anglesorter using Rhino.Vector3d to perform pseudo 360 degree sorting
        /// It does not have absolute precision, but can efficiently distribute points
        /// It functions as a common clock-wise sorting.
        /// </summary>
        public static Dictionary<int, List<int>> Anglesorter(List<Point3d> nodes, Dictionary<int, List<int>> unsorted, Vector3d v)
        {
            // Also fits a local plane at each node, but orients every plane independently against
            // v, so the visiting order does not change the result. When the fitted normal is more
            // than 90° from v, Flip swaps the plane's X and Y axes and reverses its normal. The
            // Atan2 angles then run the other way, so each node's neighbors are ordered
            // counterclockwise as seen from the side v points to.
            const double PI_over_2 = Math.PI / 2;
            var normals = new Dictionary<int, Vector3d>();

            //for note mark that isn't holded be others.
            var remains = unsorted.Keys.ToList();
            var result = new Dictionary<int, List<int>>();
            var current = remains[0];
            //passElse
            var chosenPath = new HashSet<int>();

            do
            {
                var origin = nodes[current];
                var neighbors = unsorted[current].Select(i => nodes[i]).ToList();
                neighbors.Add(nodes[current]);

                Plane.FitPlaneToPoints(
                        neighbors.Select(i =>
                        {
                            var u = i - origin;
                            u.Unitize();
                            return origin + u;
                        }).ToList(), out Plane plane);
                var normal = plane.Normal;
                plane.Origin = nodes[current];
                if (Vector3d.VectorAngle(normal, v) > PI_over_2)
                {
                    plane.Flip();
                }

                var angles = new Dictionary<int, double>();
                foreach (var p in unsorted[current])
                {
                    plane.ClosestParameter(nodes[p], out double s, out double t);
                    var angle = Math.Atan2(t, s);
                    angles.Add(p, angle);
                }

                var sorted = unsorted[current].OrderBy(item => angles[item]).ToList();

                normals.Add(current, normal);
                result.Add(current, sorted);
                chosenPath.UnionWith(unsorted[current]);
                remains.Remove(current);
                //the point comes from unmarked area
                var roller = chosenPath.Intersect(remains).ToList();
                if (roller.Count > 0)
                {
                    current = roller[0];
                }
                else
                {
                    if (remains.Count > 0) current = remains[0];
                }
            } while (remains.Count > 0);
            return result;
        }

        /// <summary>
        /// Traces closed loops from cyclically ordered neighbor lists, treating each ordered pair
        /// (node, neighbor) as a one-way edge that at most one kept loop can use. A walk leaves a
        /// start node along its first unused edge. At each arrival it turns to the neighbor that
        /// follows, in the arrival node's list, the node it came from. With consistently ordered
        /// lists, each walk therefore goes around one face. The order is read back from each inner
        /// dictionary's Keys, relying on it to list neighbors as they were inserted.
        /// </summary>
        public static List<List<int>> Region(Dictionary<int, List<int>> sortedlist)
        {
            var regions = new List<List<int>>();

            var sortedDictionary = new Dictionary<int, Dictionary<int, bool>>();
            var counter = 0;
            int maximumcounter = 0;

            sortedlist.ToList().ForEach(sorted =>
            {
                // Every one-way edge starts as available (true). A neighbor repeated in one list
                // makes ToDictionary throw.
                sortedDictionary.Add(sorted.Key, sorted.Value.ToDictionary(t => t, t => true));
            });

            foreach (int currentpoint in sortedDictionary.Keys)
            {
                bool isClosed = true;
                maximumcounter = 0;
                // Keeps starting walks from this node while it has an unused outgoing edge;
                // maximumcounter caps this at 2000 walks per node.
                while (sortedDictionary[currentpoint].Any(u => u.Value) && maximumcounter++ < 2000)
                {

                
                    var temppath = new List<int>();
                    var whereweare = currentpoint;
                    var next = sortedDictionary[currentpoint].Keys.First(item => sortedDictionary[currentpoint][item]);
                    // cache records every edge the walk takes, starting with the first, so a
                    // finished loop can mark them all as used.
                    var cache = new List<Tuple<int, int>>() { new Tuple<int, int>(whereweare, next) };

                    counter = 0;
                    isClosed = true;
                    do
                    {
                        temppath.Add(whereweare);
                        // turnIndex is the position after the arrival-from node in next's list,
                        // wrapping to 0 at the end. Example: next's list is [4,7,9] and the walk
                        // arrives from 9, so the index is 2+1 = 3, which equals Count, so the walk
                        // continues to 4.
                        int turnIndex = sortedDictionary[next].Keys.ToList().IndexOf(whereweare) + 1;
                        whereweare = next;
                        if (turnIndex == sortedDictionary[next].Count) { turnIndex = 0; }
                        int candidate = sortedDictionary[whereweare].Keys.ElementAt(turnIndex);

                        // The walk is marked open if the turn leads into an edge already used by a
                        // kept loop, or once 20 turns have been taken, so longer loops are never
                        // reported.
                        if (sortedDictionary[whereweare][candidate] && counter++ < 20)
                        {
                            next = candidate;
                            cache.Add(new Tuple<int, int>(whereweare, next));
                        }
                        else { isClosed = false; }
                    }
                    while (whereweare != currentpoint && isClosed != false);

                    // Loops of one or two nodes, back and forth along one connection, are not
                    // kept. Only a kept loop marks its edges as used; otherwise just the first
                    // edge is retired, so the next walk from this node tries a different edge.
                    if (isClosed && temppath.Count > 2)
                    {
                        regions.Add(temppath);

                    foreach (var h in cache)
                    {
                            sortedDictionary[h.Item1][h.Item2] = false;
                    }
                }
                    else { sortedDictionary[currentpoint][cache[0].Item2] = false; }
            }
            }
            return regions;
        }

        /// <param name="number">![range]: 0-inf, the order of topology</param>
        /// <param name="tp">the topo list</param>
        public static Dictionary<int, List<List<int>>> Toporegion(int number, List<List<int>> tp)
        {
            // Grows paths link by link for number + 1 rounds and records those that come back to
            // their start; regions[n] lists the node sequences closed in round n. Each node seeds
            // one path from its first neighbor only, so every list in tp must be non-empty, and
            // every neighbor index must itself index tp.
            var regions = new Dictionary<int, List<List<int>>> { };
            var pathnet = new List<int[]> { };

            // topo is a copy of the lists; only its first entries are read, to seed the paths.
            var topo = tp.Select(i => i.ToList()).ToList();
            var consider = topo.Select((t, i) => new List<TCon> { new TCon(i, t[0]) }).ToList();
            var rolls = new List<TCon>();

            //record all lines
            int j = 0;
            while (j < tp.Count)
            {
                // rolls gets a TCon for every (node, neighbor) entry of tp, so with symmetric
                // lists both (j, c) and (c, j) are present. It is the pool of links a path may
                // still use.
                rolls.AddRange(tp[j].Select(c => new TCon(j, c)));
                j++;
            }

            var grown = new List<List<TCon>>();

            for (int n = 0; n <= number; n++)
            {
                regions.Add(n, new List<List<int>>());

                foreach (var path in consider)
                {
                    var start = path[0].A;
                    var pointer = path.Last().B;

                    foreach (var point in tp[pointer])
                    {
                        var tempTCon = path.ToList();
                        var link = new TCon(pointer, point);
                        // An extension is allowed when some entry of rolls matches the link by
                        // TCon.Equal and the neighbor differs from path.Last().A. Nodes further
                        // back may be revisited.
                        if (rolls.Exists(q => q.Equal(link)) && point != path.Last().A)
                        {
                            tempTCon.Add(link);
                            // On closing, the path's node list is recorded and the links of path
                            // are removed from rolls so later extensions cannot reuse them. The
                            // closing link itself stays, and the closed path still goes into grown
                            // and keeps growing.
                            if (point == start)
                            {
                                regions[n].Add(tempTCon.Select(x => x.A).ToList());

                                foreach (var m in path) { rolls.Remove(m); }
                            }
                            grown.Add(tempTCon);
                        }
                    }
                }
                // Only this round's extensions survive; a path with no allowed extension is
                // dropped. The number of paths can multiply each round with node degree.
                consider = grown;
                grown = new List<List<TCon>>();
            }

            return regions;
        }

        /// <summary>
        /// Returns the index of the first largest value, since the strict &gt; keeps the earlier
        /// index on ties: [3,5,5] gives 1. An empty list throws when val[0] is read.
        /// </summary>
        public static int Maxindex(List<double> val)
        {
            var max = val[0];
            var maxIndex = 0;
            for (int i = 0; i < val.Count; i++)
            {
                if (val[i] > max)
                {
                    max = val[i];
                    maxIndex = i;
                }
            }
            return maxIndex;
        }

        /// <summary>
        /// Returns the index of the first point matching ip within tol on each coordinate
        /// (EpsilonEquals), or appends ip and returns its new index. Repeated calls thus build a
        /// list of points that are distinct up to tol.
        /// </summary>
        public static int IndexOfPoint(ref List<Point3d> P, Point3d ip, double tol)
        {
            var index = P.FindIndex(p => ip.EpsilonEquals(p, tol));
            if (index == -1)
            {
                P.Add(ip);
                index = P.Count - 1;
            }
            return index;
        }

        #region 基本数据转换
        /// <summary>
        /// Emits one TCon per connection, only from the lower-indexed side (counter &lt; proj), so
        /// a symmetric pair appears once and self-references are dropped. Example: [[1,2],[0],[0]]
        /// gives TCon(0,1) and TCon(0,2).
        /// </summary>
        public static List<TCon> P2C(List<List<int>> p)
        {
            var cons = new List<TCon> { };
            var counter = 0;
            foreach (var neighbors in p)
            {
                foreach (int proj in neighbors)
                {
                    if (counter < proj) cons.Add(new TCon(counter, proj));
                }
                counter++;
            }
            return cons;
        }

        /// <summary>
        /// Same rule for a keyed dictionary, giving [node, neighbor] arrays with node &lt;
        /// neighbor, in key order.
        /// </summary>
        public static List<int[]> P2C(Dictionary<int, List<int>> p)
        {
            var pairs = new List<int[]>();
            foreach (var node in p.Keys)
            {
                foreach (var proj in p[node])
                {
                    if (node < proj) pairs.Add(new int[] { node, proj });
                }
            }
            return pairs;
        }

        /// <summary>
        /// Sizes the result as one more than the largest B. An empty c makes Max throw, and c is
        /// reordered through ref.
        /// </summary>
        public static List<List<int>> C2P(ref List<TCon> c)
        {
            var count = c.Max(i => i.B) + 1;

            return C2P(ref c, count);
        }

        /// <summary>
        /// Sorts a copy, so the caller's list keeps its order.
        /// </summary>
        public static List<List<int>> C2P(List<TCon> c, int n)
        {
            var copy = c.ToList();
            return C2P(ref copy, n);
        }

        /// <summary>
        /// Transfer connection to correspondence, !Repeat correspondence to Complete Dictionary, most import!
        /// </summary>
        public static List<List<int>> C2P(ref List<TCon> c, int n)
        {
            // Builds symmetric neighbor lists: each connection adds each end to the other's list,
            // then every list is sorted ascending. Every A and B must be below n, and n must be at
            // least 1 for Keys.Max. Example: entries (0,2) and (0,1) with n = 3 give
            // [[1,2],[0],[0]]. A connection listed twice leaves the neighbor twice in both lists.
            var dic = new Dictionary<int, List<int>>();

            for (int i = 0; i < n; i++)
            {
                dic.Add(i, new List<int>());
            }

            // The sorted order is written back to the caller's list through ref.
            c = c.OrderBy(k => k.A).ThenBy(f => f.B).ToList();

            foreach (var cs in c)
            {
                dic[cs.A].Add(cs.B);
                dic[cs.B].Add(cs.A);
            }

            //list all element, sort lists inside it
            dic.Keys.ToList().ForEach(i =>
            {
                dic[i].Sort();
            });

            var topology = new List<List<int>> { };

            //make up by find maximum count of point
            var count = dic.Keys.Max() + 1;
            for (int i = 0; i < count; i++)
            {
                topology.Add(dic.ContainsKey(i) ? dic[i] : new List<int>());
            }

            return topology;
        }
        #endregion
        

        #region 储存数据相关
        /// <summary>
        /// Check the sequence of A & B on TCon, which is cacluted by ConMake/PtMake
        /// </summary>
        public static void Checksort(ref int[] a)
        {
            // Puts the first two entries in ascending order in place; any further entries are
            // ignored.
            if (a[0] <= a[1])
                return;
            else
            {
                var x = a[0]; a[0] = a[1]; a[1] = x;
            }
        }

        /// <summary>
        /// Swaps the two variables so that a &lt;= b afterward.
        /// </summary>
        public static void Checksort(ref int a, ref int b)
        {
            if (a <= b)
                return;
            else
            {
                var x = a; a = b; b = x;
            }
        }

        /// <summary>
        /// Reorders the given array itself and returns that same array, so the caller's array
        /// changes too.
        /// </summary>
        public static int[] Checksort(int[] a)
        {
            if (a[0] <= a[1])
            {
                return a;
            }
            else
            {
                var x = a[0]; a[0] = a[1]; a[1] = x;
                return a;
            }
        }

        /// <summary>
        /// Sorting distinct and ordered, delete repeat, but not change as what previous function C2P like 
        /// </summary>
        public static List<List<int>> Distinct(List<List<int>> x)
        {
            // Keeps an entry only if no later entry has the same elements in the same order, so
            // the last occurrence of each survives. Example: [[1,2],[3],[1,2]] gives [[3],[1,2]],
            // while [1,2] and [2,1] both stay. The cost grows with the square of the count.
            var distinct = new List<List<int>>() { };
            for (int i = 0; i < x.Count; i++)
            {
                if (!x.Skip(i + 1).Any(k => k.SequenceEqual(x[i])))  //Any == Exists
                {
                    distinct.Add(x[i]);
                }
            }
            return distinct;
        }


        /// <summary>
        /// Sorting distinct and ordered, delete repeat, but not change as what previous function C2P like 
        /// </summary>
        public static List<int[]> Distinct(List<int[]> x)
        {
            // Same last-occurrence rule for arrays.
            var distinct = new List<int[]>() { };
            for (int i = 0; i < x.Count; i++)
            {
                if (!x.Skip(i + 1).Any(k => k.SequenceEqual(x[i])))  //Any == Exists
                {
                    distinct.Add(x[i]);
                }
            }
            return distinct;
        }

        /// <summary>
        /// Finder only works with point
        /// Same as sorting lists
        /// It's a Hash later idexer
        /// </summary>
        public static int Finder(ref Point3dList pp, Point3d p)
        {
            // Exact-match lookup that appends p when absent and returns its index, so equal points
            // share one index.
            var a = pp.IndexOf(p);
            if (a != -1)
            {
                return a; 
            }
            else
            {
                a = pp.Count;
                pp.Add(p);
                return a;
            }
        }

        /// <summary>
        /// Finder only works with point
        /// </summary>
        public static int Finder(ref List<Point3d> pp, Point3d p)
        {
            // Same exact-match-or-append rule for a List<Point3d>.
            var a = pp.IndexOf(p);
            if (a != -1)
            {
                return a;
            }
            else
            {
                a = pp.Count;
            pp.Add(p);
            return a;
        }
        }

        /// <summary>
        /// Epson Check for 3dpts
        /// </summary>
        public static int Finder(ref List<Point3d> pp, Point3d p, double tolerance)
        {
            // Uses a per-coordinate tolerance instead of exact equality and returns the first
            // point within it.
            var a = pp.FindIndex(i => i.EpsilonEquals(p,tolerance));
            if (a != -1)
            {
                return a;
            }
            else
            {
                a = pp.Count;
                pp.Add(p);
                return a;
            }
        }

        /// <summary>
        /// Finder works with list<int>
        /// </summary>
        public static int Finder(ref List<int[]> pp, int[] p)
        {
            // Treats a pair and its reverse as equal, so [2,5] finds a stored [5,2]. When absent,
            // the caller's array itself is stored, so later changes to it show in the list.
            var a = pp.FindIndex(x => x.SequenceEqual(p) || x.SequenceEqual(p.Reverse()));
            if (a != -1)
            {
                return a;
            }
            else
            {
                a = pp.Count;
                pp.Add(p);
                return a;
            }
        }

        /// <summary>
        /// Uses exact equality, so values that differ only by rounding get separate indices.
        /// </summary>
        public static int Finder(List<double> set, double a)
        {
            var i = set.IndexOf(a);
            if (i == -1)
            {
                i = set.Count;
                set.Add(a);
            }
            return i;
        }


        #endregion

        #region 前处理几何

        /// <summary>
        /// One line per connection between the indexed points; every index must lie inside points.
        /// </summary>
        public static List<Line> Liner(List<Point3d> points, List<TCon> cons)
        {
            return cons.Select(i => new Line(points[i.A], points[i.B])).ToList();
        }
        
        /// <summary>
        /// Only the first two entries of con are used.
        /// </summary>
        public static Line Liner(List<Point3d> points, int[] con)
        {
            return new Line(points[con[0]], points[con[1]]);
        }
        
        #endregion

        #region GH data tree conversion

        /// <summary>
        /// Pack the GH_structure to data-sheet
        /// </summary>
        public static List<List<int>> P2P(GH_Structure<GH_Integer> a)
        {
            // Puts each branch in the slot given by the last index of its path, so the result has
            // one more list than the largest last index, and slots with no branch stay empty.
            // Branches ending in the same index are concatenated: paths {0;2} and {1;2} both feed
            // list 2. An empty structure makes Max throw.
            var topology = new List<List<int>> { };
            int count = a.Paths.Select(i => i.Indices.Last()).Max();
            for (int i = 0; i <= count; i++)
            {
                topology.Add(new List<int>());
            }

            foreach (var path in a.Paths)
            {
                topology[path.Indices.Last()].AddRange(a.EnsurePath(path).Select(j => j.Value));
            }
            return topology;
        }

        /// <summary>
        /// Treee maker from List of int pair as connection table
        /// </summary>
        public static GH_Structure<GH_Integer> Treemaker(List<TCon> connections, GH_Path prepath)
        {
            // Each connection becomes its own two-item branch at prepath extended by 0, 1, 2 and
            // so on, in list order; pathindex advances inside the lambda.
            var tree = new GH_Structure<GH_Integer>();
            int pathindex = 0;
            connections.ForEach(b => tree.AppendRange(new GH_Integer[] { new GH_Integer(b.A), new GH_Integer(b.B) }, prepath.AppendElement(pathindex++)));
            return tree;
        }

        /// <summary>
        /// Tree maker from Lists of int
        /// </summary>
        public static GH_Structure<GH_Integer> Treemaker(List<List<int>> lists, GH_Path prepath)
        {
            // One branch per inner list, at prepath extended by a running index.
            var tree = new GH_Structure<GH_Integer>();
            int pathindex = 0;
            lists.ForEach(b => tree.AppendRange(b.Select(i => new GH_Integer(i)), prepath.AppendElement(pathindex++)));
            return tree;
        }

        /// <summary>
        /// Same layout for arrays: each array's values form one branch.
        /// </summary>
        public static GH_Structure<GH_Integer> Treemaker(List<int[]> connections, GH_Path prepath)
        {
            var tree = new GH_Structure<GH_Integer>();
            int pathindex = 0;
            connections.ForEach(conn => tree.AppendRange(conn.Select(i => new GH_Integer(i)).ToList(), prepath.AppendElement(pathindex++)));
            return tree;
        }

        #endregion

        #region subsequences
        /// <summary>
        /// Tests whether n appears in m as a contiguous run by comparing every window of n.Length
        /// items. Example: m = [1,2,3,4] and n = [2,3] give max = 2, with a match at i = 1. An
        /// empty n matches at once.
        /// </summary>
        private bool Subseq(int[] m, int[] n)
        {
            if (n.Length <= m.Length)
            {
                var max = m.Length - n.Length;
                for (int i = 0; i <= max; i++)
                {
                    var sub = this.Subarray(m, i, n.Length);
                    if (n.SequenceEqual(sub)) 
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Copies length items starting at start; Subseq keeps start + length within m.Length
        /// through max.
        /// </summary>
        private int[] Subarray(int[] m, int start, int length)
        {
            var sub = new int[length];
            for (int i = 0; i < length; i++)
            {
                sub[i] = m[start + i];
            }
            return sub;
        }
        #endregion

        /// <summary>
        /// Calls the copying C2P overload, so the caller's list is not reordered.
        /// </summary>
        [Obsolete]
        public static List<List<int>> C2P(List<TCon> ct)
        {
            var count = ct.Max(i => i.B) + 1;
            return C2P(ct, count);
        }
    }
}
