// Stand-in for Grasshopper, written for Heteroptera: the document objects (components and parameters) with
// their value table, right-click menus, runtime messages and expiry.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;

namespace Grasshopper.Kernel
{
    public enum GH_Exposure
    {
        hidden = -1, primary = 2, secondary = 4, tertiary = 8, quarternary = 16, quinary = 32, senary = 64,
        septenary = 128, obscure = 65536
    }
    public enum GH_ParamAccess { item, list, tree }
    public enum GH_ParamKind { unknown, input, output, floating }
    public enum GH_RuntimeMessageLevel { Blank, Remark, Warning, Error }
    public enum GH_SolutionPhase { Blank, Collecting, Collected, Computing, Computed, Failed }

    public partial class GH_InstanceDescription
    {
        public GH_InstanceDescription() { }
        public GH_InstanceDescription(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name; NickName = nickname; Description = description; Category = category; SubCategory = subCategory;
        }
        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public Guid InstanceGuid { get; internal set; } = Guid.NewGuid();
    }

    public interface IGH_DocumentObject
    {
        string Name { get; set; }
        string NickName { get; set; }
        string Description { get; set; }
        string Category { get; set; }
        string SubCategory { get; set; }
        Guid InstanceGuid { get; }
        Guid ComponentGuid { get; }
        GH_Exposure Exposure { get; }
        IGH_Attributes Attributes { get; set; }
        void CreateAttributes();
        GH_Document OnPingDocument();
        void ExpireSolution(bool recompute);
        bool AppendMenuItems(ToolStripDropDown menu);
        bool Write(GH_IWriter writer);
        bool Read(GH_IReader reader);
    }

    public abstract partial class GH_DocumentObject : GH_InstanceDescription, IGH_DocumentObject
    {
        private const string ValuePrefix = "Value:";
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        protected IGH_Attributes m_attributes;
        internal GH_Document Document;

        protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { }

        public abstract Guid ComponentGuid { get; }
        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        protected virtual Bitmap Icon => null;

        public IGH_Attributes Attributes
        {
            get => m_attributes;
            set => m_attributes = value;
        }
        public abstract void CreateAttributes();
        public virtual GH_Document OnPingDocument() => Document;
        public abstract void ExpireSolution(bool recompute);

        // The value table: named settings that menus change and the file keeps.
        private T Get<T>(string name, T @default) => _values.TryGetValue(name, out var v) && v is T t ? t : @default;
        public bool GetValue(string name, bool @default) => Get(name, @default);
        public int GetValue(string name, int @default) => Get(name, @default);
        public double GetValue(string name, double @default) => Get(name, @default);
        public string GetValue(string name, string @default) => Get(name, @default);
        public void SetValue(string name, bool value) => _values[name] = value;
        public void SetValue(string name, int value) => _values[name] = value;
        public void SetValue(string name, double value) => _values[name] = value;
        public void SetValue(string name, string value) => _values[name] = value;

        /// <summary>Grasshopper records an undo step here; the stand-in has no undo stack to add it to.</summary>
        public Guid RecordUndoEvent(string name) => Guid.NewGuid();

        public virtual bool Write(GH_IWriter writer)
        {
            writer.SetString("Name", Name);
            writer.SetString("NickName", NickName);
            foreach (var kv in _values)
                switch (kv.Value)
                {
                    case bool b: writer.SetBoolean(ValuePrefix + "bool:" + kv.Key, b); break;
                    case int i: writer.SetInt32(ValuePrefix + "int:" + kv.Key, i); break;
                    case double d: writer.SetDouble(ValuePrefix + "double:" + kv.Key, d); break;
                    case string s: writer.SetString(ValuePrefix + "string:" + kv.Key, s); break;
                }
            return true;
        }

        public virtual bool Read(GH_IReader reader)
        {
            if (reader.ItemExists("NickName")) NickName = reader.GetString("NickName");
            foreach (var item in reader.ItemNames.Where(n => n.StartsWith(ValuePrefix)).ToList())
            {
                var typeAndName = item.Substring(ValuePrefix.Length);
                var colon = typeAndName.IndexOf(':');
                var name = typeAndName.Substring(colon + 1);
                switch (typeAndName.Substring(0, colon))
                {
                    case "bool": _values[name] = reader.GetBoolean(item); break;
                    case "int": _values[name] = reader.GetInt32(item); break;
                    case "double": _values[name] = reader.GetDouble(item); break;
                    case "string": _values[name] = reader.GetString(item); break;
                }
            }
            return true;
        }

        // Right-click menus.
        public virtual bool AppendMenuItems(ToolStripDropDown menu)
        {
            // Only the object's own additional items are added here, so the menu holds nothing
            // else; Grasshopper also puts its standard entries around them, such as the name,
            // preview and enable items.
            AppendAdditionalMenuItems(menu);
            return true;
        }
        public virtual void AppendAdditionalMenuItems(ToolStripDropDown menu) { }

        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text) =>
            Menu_AppendItem(menu, text, null, true, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click) =>
            Menu_AppendItem(menu, text, click, true, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled) =>
            Menu_AppendItem(menu, text, click, enabled, false);
        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, bool enabled, bool @checked)
        {
            var item = new ToolStripMenuItem(text) { Enabled = enabled, Checked = @checked };
            if (click != null) item.Click += click;
            menu.Items.Add(item);
            return item;
        }
        public static ToolStripSeparator Menu_AppendSeparator(ToolStrip menu)
        {
            var separator = new ToolStripSeparator();
            menu.Items.Add(separator);
            return separator;
        }
    }

    public interface IGH_ActiveObject : IGH_DocumentObject
    {
        bool Locked { get; set; }
        GH_SolutionPhase Phase { get; set; }
        GH_RuntimeMessageLevel RuntimeMessageLevel { get; }
        IList<string> RuntimeMessages(GH_RuntimeMessageLevel level);
        void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text);
        void ClearRuntimeMessages();
        void ClearData();
        void CollectData();
        void ComputeData();
        void AddedToDocument(GH_Document document);
    }

    public abstract partial class GH_ActiveObject : GH_DocumentObject, IGH_ActiveObject
    {
        private readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> _messages =
            new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();

        protected GH_ActiveObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { }

        public bool Locked { get; set; }
        /// <summary>Whether the object's preview is hidden.</summary>
        public bool Hidden { get; set; }
        public GH_SolutionPhase Phase { get; set; }

        public virtual void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text) =>
            _messages.Add(new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text));
        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) =>
            _messages.Where(m => m.Key == level).Select(m => m.Value).ToList();
        public GH_RuntimeMessageLevel RuntimeMessageLevel =>
            _messages.Count == 0 ? GH_RuntimeMessageLevel.Blank : _messages.Max(m => m.Key);
        public void ClearRuntimeMessages() => _messages.Clear();

        public virtual void ClearData()
        {
            ClearRuntimeMessages();
            Phase = GH_SolutionPhase.Blank;
        }
        public abstract void CollectData();
        public abstract void ComputeData();
        public virtual void AddedToDocument(GH_Document document) { }

        /// <summary>Objects downstream of this one, which must expire with it.</summary>
        internal abstract IEnumerable<IGH_ActiveObject> Downstream();

        protected internal virtual void ExpireDownStreamObjects()
        {
            foreach (var r in Downstream())
                if (r.Phase != GH_SolutionPhase.Blank) r.ExpireSolution(false);
        }

        /// <summary>Clears the data and expires everything downstream; with recompute a new solution runs now.
        /// During a solution the document decides when the object expires.</summary>
        public override void ExpireSolution(bool recompute)
        {
            var document = OnPingDocument();
            if (document != null && document.IsSolving)
            {
                document.ExpireDuringSolution(this);
                return;
            }
            Expire();
            if (recompute) document?.NewSolution(false);
        }

        internal void Expire()
        {
            ClearData();
            ExpireDownStreamObjects();
        }
    }
}
