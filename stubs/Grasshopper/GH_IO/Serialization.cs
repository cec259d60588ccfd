// Stand-in for GH_IO (Grasshopper's file IO), written for Heteroptera: a chunk of named, typed values that
// components and the document write to and read back from, as copy/paste and saving do.
using System;
using System.Collections.Generic;

namespace GH_IO.Serialization
{
    /// <summary>
    /// Grasshopper's GH_IWriter also declares members such as CreateChunk and SetGuid, which this
    /// stub leaves out.
    /// </summary>
    public interface GH_IWriter
    {
        void SetBoolean(string name, bool value);
        void SetInt32(string name, int value);
        void SetInt32(string name, int index, int value);
        void SetDouble(string name, double value);
        void SetString(string name, string value);
        void SetByteArray(string name, byte[] value);
    }

    public interface GH_IReader
    {
        bool ItemExists(string name);
        bool GetBoolean(string name);
        int GetInt32(string name);
        int GetInt32(string name, int index);
        double GetDouble(string name);
        string GetString(string name);
        byte[] GetByteArray(string name);
        bool TryGetDouble(string name, ref double value);
        IEnumerable<string> ItemNames { get; }
    }

    /// <summary>An in-memory archive chunk: typed items by name (and index).</summary>
    public partial class GH_LooseChunk : GH_IWriter, GH_IReader
    {
        private readonly Dictionary<string, object> _items = new Dictionary<string, object>();
        public GH_LooseChunk(string name) { Name = name; }
        public string Name { get; }

        private static string Key(string name, int index) => name + "[" + index + "]";
        private T Get<T>(string key)
        {
            if (!_items.TryGetValue(key, out var v)) throw new KeyNotFoundException($"Item '{key}' does not exist in chunk '{Name}'");
            return (T)v;
        }

        public void SetBoolean(string name, bool value) => _items[name] = value;
        public void SetInt32(string name, int value) => _items[name] = value;
        public void SetInt32(string name, int index, int value) => _items[Key(name, index)] = value;
        public void SetDouble(string name, double value) => _items[name] = value;
        public void SetString(string name, string value) => _items[name] = value;
        public void SetByteArray(string name, byte[] value) => _items[name] = value;

        public bool ItemExists(string name) => _items.ContainsKey(name);
        public bool GetBoolean(string name) => Get<bool>(name);
        public int GetInt32(string name) => Get<int>(name);
        public int GetInt32(string name, int index) => Get<int>(Key(name, index));
        public double GetDouble(string name) => Get<double>(name);
        public string GetString(string name) => Get<string>(name);
        public byte[] GetByteArray(string name) => Get<byte[]>(name);
        public bool TryGetDouble(string name, ref double value)
        {
            if (!(_items.TryGetValue(name, out var v) && v is double d)) return false;
            value = d;
            return true;
        }
        public IEnumerable<string> ItemNames => _items.Keys;
    }
}
