/*
 * Builds a directed edge list from neighbour lists, where Pt[node] holds the nodes joined to that
 * node, and walks the list to find closed loops. Setting Pt rebuilds both _connections and
 * Address. _connections holds one TCon per node–neighbour pair, in input order. Address maps each
 * node to the index of its first outgoing edge. Nextindex, which Topology and Regions are built
 * on, turns one edge into the edges that leave its end node without turning back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Heteroptera
{
    
    public partial class Toposet
    {
        public Dictionary<int, int> Address;
        private List<TCon> _connections;
        private List<List<int>> _pt;

        public Toposet(List<List<int>> pt)
        {
            Pt = pt;
        }

        public List<int> Addresses
        {
            get { return Address.Values.ToList(); }
        }

        public List<TCon> Network
        {
            get { return _connections.ToList(); }
        }

        public List<List<int>> Pt
        {
            get { return _pt; }
            set
            {
                _connections = new List<TCon>();
                Address = new Dictionary<int, int>();
                _pt = value;
                // Example: Pt = [[1,2],[0,2],[0,1]] gives edges (0,1), (0,2), (1,0), (1,2), (2,0),
                // (2,1) and Address {0:0, 1:2, 2:4}.
                int address = 0, node = -1;
                foreach (var neighbors in _pt)
                {
                    ++node;
                    Address.Add(node, address);
                    foreach (var neighbor in neighbors)
                    {
                        ++address;
                        _connections.Add(new TCon(node,neighbor));
                    }
                }
            }
        }

        public TCon this[int i]
        {
            get { return _connections[i]; }
            set { _connections[i] = value; }
        }

        public List<TCon> Next(int n)
        {
            return Nextindex(n)
                .Select(i => _connections[i]).ToList();
        }

        /// <summary>
        /// For edge (0,1) in the example, node 1's edges are indices 2 and 3. A = 0 sits at
        /// position 0 of Pt[1], so index 2, the way back, is removed and [3] is returned. Every
        /// edge must also be listed in reverse; otherwise IndexOf gives -1 and RemoveAt throws.
        /// </summary>
        public List<int> Nextindex(int n)
        {
            var con = _connections[n];

            var neighbors = _pt[con.B];
            var i = neighbors.IndexOf(con.A);
            var list = Enumerable.Range(Address[con.B], neighbors.Count).ToList();
            list.RemoveAt(i);
            return list;
        }

        public List<List<int>> Topology()
        {
            var topology = new List<List<int>>();
            var n = 0;
            while (n < _connections.Count)
            {
                topology.Add(Nextindex(n));
                ++n;
            }
            return topology;
        }

        /// <summary>
        /// Returns loops of up to n edges, keyed by length and stored as the start node of each
        /// edge; n below 3 gives an empty result. c[k] holds open paths of k edge indices, and p
        /// marks edges not yet used by a stored loop.
        /// </summary>
        public Dictionary<int, List<int[]>> Regions(int n)
        {
            var d = new Dictionary<int, List<int[]>>();
            if (n < 3)
                return d;
            var p = Enumerable.Range(0, _connections.Count)
                .ToDictionary(i => i, i => true);
            var c = new Dictionary<int, List<int[]>>() {
                {1,
                    Enumerable.Range(0,_connections.Count)
                        .Select(u => new[] {u}).ToList()
                }
            };
            var l = 0;
            while (l < n)
            {
                var a1 = l + 1;
                var a2 = l + 2;
                d.Add(a1, new List<int[]>());
                c[a2] = new List<int[]>();
                foreach (var numbers in c[a1])
                {
                    var i = numbers[l];

                    foreach (var item in Nextindex(i).Where(st => p[st]))
                    {

                        // Reaching the path's first edge again closes a loop of a1 edges. In the
                        // example, path 0, 3, 4 continues to edge 0 and saves nodes [0, 1, 2]
                        // under key 3. The loop is stored, and its edges marked used, only if
                        // Subarray returns false against every loop already in d.
                        if (numbers[0] == item)
                        {
                            var save = numbers.Select(o => _connections[o].A).ToArray();


                            if (d.Keys.SelectMany(t => d[t]).ToList().Exists(u => Subarray(save, u)) == false)
                            {
                                d[a1].Add(save);
                                foreach (var u in numbers)
                                    p[u] = false;
                            }
                        }
                        else
                        {
                            var pack = new int[a2];
                            numbers.CopyTo(pack, 0);
                            pack[a1] = item;
                            c[a2].Add(pack);
                        }
                    }
                }
       
                ++l;
            }

            return d;
        }
    }
}
