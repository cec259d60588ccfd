// Stand-in for Grasshopper, written for Heteroptera: data trees (paths, branches) as Grasshopper keeps them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
    public enum GH_SimplificationMode { None, CollapseLeadingOverlaps, CollapseAllOverlaps, CullDuplicates }

    /// <summary>A branch address such as {0;2;1}.</summary>
    public partial class GH_Path : IComparable<GH_Path>, IEquatable<GH_Path>
    {
        private int[] _indices;
        public GH_Path() : this(new int[0]) { }
        public GH_Path(params int[] indices) { _indices = (int[])indices.Clone(); }
        public GH_Path(GH_Path other) : this(other._indices) { }
        public int[] Indices
        {
            get => (int[])_indices.Clone();
            set => _indices = (int[])value.Clone();
        }
        public int Length => _indices.Length;
        public int this[int index] => _indices[index];
        public GH_Path AppendElement(int element) => new GH_Path(_indices.Concat(new[] { element }).ToArray());
        public GH_Path CullElement() => new GH_Path(_indices.Take(Math.Max(0, _indices.Length - 1)).ToArray());
        public override string ToString() => "{" + string.Join(";", _indices) + "}";
        /// <summary>Takes the indices of a path written as {a;b;c}; false (unchanged) when the text is no path.</summary>
        public bool FromString(string path)
        {
            if (!TryParse(path, out var parsed)) return false;
            _indices = parsed._indices;
            return true;
        }

        public static bool TryParse(string text, out GH_Path path)
        {
            path = null;
            var t = text.Trim().TrimStart('{').TrimEnd('}');
            var parts = t.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            var idx = new int[parts.Length];
            for (var i = 0; i < parts.Length; i++)
                if (!int.TryParse(parts[i].Trim(), out idx[i])) return false;
            path = new GH_Path(idx);
            return true;
        }
        public int CompareTo(GH_Path other)
        {
            for (var i = 0; i < Math.Min(Length, other.Length); i++)
                if (_indices[i] != other._indices[i]) return _indices[i].CompareTo(other._indices[i]);
            return Length.CompareTo(other.Length);
        }
        public bool Equals(GH_Path other) => other is object && _indices.SequenceEqual(other._indices);
        public override bool Equals(object obj) => obj is GH_Path p && Equals(p);
        public override int GetHashCode() => _indices.Aggregate(17, (h, i) => h * 31 + i);
        public static bool operator ==(GH_Path a, GH_Path b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(GH_Path a, GH_Path b) => !(a == b);
    }

    /// <summary>What every data tree of a parameter offers, whatever its goo type.</summary>
    public interface IGH_Structure
    {
        IList<GH_Path> Paths { get; }
        int PathCount { get; }
        int DataCount { get; }
        bool IsEmpty { get; }
        IList get_Branch(int index);
        IList get_Branch(GH_Path path);
        IList EnsurePath(GH_Path path);
        void Flatten();
        IList<IList> StructureProxy { get; }
        IEnumerable<IGH_Goo> AllData(bool skipNulls);
        void Clear();
    }

    /// <summary>What every tree of plain values offers.</summary>
    public interface IGH_DataTree
    {
        IList<GH_Path> Paths { get; }
        IList get_Branch(int index);
    }

    /// <summary>A sorted set of paths, each with a list of goo.</summary>
    public partial class GH_Structure<T> : IGH_Structure, IEnumerable<T> where T : IGH_Goo
    {
        private readonly SortedList<GH_Path, List<T>> _data = new SortedList<GH_Path, List<T>>();

        public GH_Structure() { }

        public IList<GH_Path> Paths => _data.Keys;
        public IList<List<T>> Branches => _data.Values;
        public int PathCount => _data.Count;
        public int DataCount => _data.Values.Sum(b => b.Count);
        public bool IsEmpty => DataCount == 0;

        public List<T> EnsurePath(GH_Path path)
        {
            if (!_data.TryGetValue(path, out var list)) _data.Add(path, list = new List<T>());
            return list;
        }
        public List<T> get_Branch(GH_Path path) => _data.TryGetValue(path, out var l) ? l : null;
        public List<T> get_Branch(int index) => _data.Values[index];
        public List<T> this[int index] => _data.Values[index];
        public GH_Path get_Path(int index) => _data.Keys[index];
        public bool PathExists(GH_Path path) => _data.ContainsKey(path);
        /// <summary>The branches themselves, in path order.</summary>
        public IList<List<T>> StructureProxy => _data.Values;
        IList IGH_Structure.get_Branch(int index) => get_Branch(index);
        IList IGH_Structure.get_Branch(GH_Path path) => get_Branch(path);
        IList IGH_Structure.EnsurePath(GH_Path path) => EnsurePath(path);
        IList<IList> IGH_Structure.StructureProxy => _data.Values.Cast<IList>().ToList();
        public void Append(T data, GH_Path path) => EnsurePath(path).Add(data);
        public void AppendRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);
        public void Clear() => _data.Clear();
        public List<T> FlattenData() => _data.Values.SelectMany(b => b).ToList();
        public IEnumerable<IGH_Goo> AllData(bool skipNulls) =>
            FlattenData().Where(g => !skipNulls || g != null).Cast<IGH_Goo>();
        public IEnumerator<T> GetEnumerator() => FlattenData().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>All items in one branch {0}.</summary>
        public void Flatten()
        {
            var all = FlattenData();
            _data.Clear();
            AppendRange(all, new GH_Path(0));
        }

        /// <summary>Each item in a branch of its own: the branch path with the item index appended.</summary>
        public void Graft()
        {
            var old = _data.ToList();
            _data.Clear();
            foreach (var kv in old)
                for (var i = 0; i < kv.Value.Count; i++) Append(kv.Value[i], kv.Key.AppendElement(i));
        }

        /// <summary>Removes the path elements that all paths share (all overlaps), keeping at least one.</summary>
        public void Simplify(GH_SimplificationMode mode)
        {
            if (mode == GH_SimplificationMode.CullDuplicates)
            {
                foreach (var branch in _data.Values)
                {
                    var distinct = branch.GroupBy(g => g?.ScriptVariable()).Select(d => d.First()).ToList();
                    branch.Clear();
                    branch.AddRange(distinct);
                }
                return;
            }
            if (mode == GH_SimplificationMode.None || _data.Count < 2) return;
            var old = _data.ToList();
            var length = old.Min(kv => kv.Key.Length);
            // Here CollapseLeadingOverlaps is handled like CollapseAllOverlaps: a shared element
            // anywhere is removed, not only a leading run as in Grasshopper. For example, {0;1;0}
            // and {0;2;0} become {1} and {2}, where Grasshopper's leading collapse gives {1;0} and
            // {2;0}.
            var keep = Enumerable.Range(0, length).Where(i => old.Any(kv => kv.Key[i] != old[0].Key[i])).ToList();
            if (keep.Count == 0) keep.Add(length - 1);
            _data.Clear();
            foreach (var kv in old)
            {
                var indices = keep.Select(i => kv.Key[i]).Concat(kv.Key.Indices.Skip(length));
                AppendRange(kv.Value, new GH_Path(indices.ToArray()));
            }
        }

        /// <summary>Appends the other structure's branches to the branches of the same paths.</summary>
        public void MergeStructure(GH_Structure<T> other)
        {
            foreach (var kv in other._data) AppendRange(kv.Value, kv.Key);
        }

        /// <summary>A copy with its own branches holding the same goo.</summary>
        public GH_Structure<T> ShallowDuplicate()
        {
            var copy = new GH_Structure<T>();
            foreach (var kv in _data) copy.AppendRange(kv.Value, kv.Key);
            return copy;
        }

        /// <summary>A copy with its own branches and duplicated goo.</summary>
        public GH_Structure<T> Duplicate()
        {
            var copy = new GH_Structure<T>();
            foreach (var kv in _data)
                copy.AppendRange(kv.Value.Select(g => g == null ? g : (T)g.Duplicate()), kv.Key);
            return copy;
        }

        public override string ToString() => $"{PathCount} branches, {DataCount} items";
    }
}

namespace Grasshopper
{
    using Grasshopper.Kernel.Data;

    /// <summary>Grasshopper's tree of plain values (not goo).</summary>
    public partial class DataTree<T> : IGH_DataTree
    {
        private readonly SortedList<GH_Path, List<T>> _data = new SortedList<GH_Path, List<T>>();
        public IList<GH_Path> Paths => _data.Keys;
        public IList<List<T>> Branches => _data.Values;
        public int DataCount => _data.Values.Sum(b => b.Count);
        public List<T> EnsurePath(GH_Path path)
        {
            if (!_data.TryGetValue(path, out var list)) _data.Add(path, list = new List<T>());
            return list;
        }
        public void Add(T data, GH_Path path) => EnsurePath(path).Add(data);
        public void AddRange(IEnumerable<T> data, GH_Path path) => EnsurePath(path).AddRange(data);
        /// <summary>Adds to the last branch, or to a new branch {0} in an empty tree.</summary>
        public void AddRange(IEnumerable<T> data) => AddRange(data, _data.Count == 0 ? new GH_Path(0) : _data.Keys[_data.Count - 1]);
        /// <summary>Appends the other tree's branches to the branches of the same paths.</summary>
        public void MergeTree(DataTree<T> other)
        {
            foreach (var kv in other._data) AddRange(kv.Value, kv.Key);
        }
        IList IGH_DataTree.get_Branch(int index) => _data.Values[index];
        public List<T> Branch(GH_Path path) => _data.TryGetValue(path, out var l) ? l : null;
        public List<T> EnsurePath(params int[] path) => EnsurePath(new GH_Path(path));
        public List<T> Branch(params int[] path) => Branch(new GH_Path(path));
        public List<T> AllData() => _data.Values.SelectMany(b => b).ToList();
    }
}
