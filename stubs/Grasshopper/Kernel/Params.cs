// Stand-in for Grasshopper, written for Heteroptera: parameters, their wires (sources), persistent data and the
// data they collect, cast into their own goo type.
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public enum GH_DataMapping { None, Flatten, Graft }

    public interface IGH_Param : IGH_ActiveObject
    {
        GH_DataMapping DataMapping { get; set; }
        bool Reverse { get; set; }
        bool Simplify { get; set; }
        GH_ParamAccess Access { get; set; }
        bool Optional { get; set; }
        GH_ParamKind Kind { get; }
        Type Type { get; }
        string TypeName { get; }
        IList<IGH_Param> Sources { get; }
        IList<IGH_Param> Recipients { get; }
        IGH_Structure VolatileData { get; }
        int VolatileDataCount { get; }
        int SourceCount { get; }
        bool MutableNickName { get; set; }
        void AddSource(IGH_Param source);
        void RemoveSource(IGH_Param source);
        void RemoveAllSources();
        void AddVolatileData(GH_Path path, IGH_Goo data);
        /// <summary>Sets the persistent data from plain values or goo, one list a branch.</summary>
        bool SetPersistentValues(IList<IList<object>> branches);
    }

    /// <summary>How a component takes a parameter as its input or output.</summary>
    internal interface IGH_OwnedParam
    {
        void Own(GH_Component owner, GH_ParamKind kind);
    }

    public abstract partial class GH_Param<T> : GH_ActiveObject, IGH_Param, IGH_OwnedParam where T : class, IGH_Goo
    {
        protected GH_Structure<T> m_data = new GH_Structure<T>();
        private readonly List<IGH_Param> _sources = new List<IGH_Param>();
        private readonly List<IGH_Param> _recipients = new List<IGH_Param>();
        internal GH_Component Owner;
        internal GH_ParamKind m_kind = GH_ParamKind.floating;

        protected GH_Param(string name, string nickname, string description, string category, string subCategory, GH_ParamAccess access)
            : base(name, nickname, description, category, subCategory) { Access = access; }
        protected GH_Param(GH_InstanceDescription tag) : this(tag.Name, tag.NickName, tag.Description, tag.Category, tag.SubCategory, GH_ParamAccess.item) { }

        void IGH_OwnedParam.Own(GH_Component owner, GH_ParamKind kind)
        {
            Owner = owner;
            m_kind = kind;
        }

        public GH_ParamAccess Access { get; set; }
        public bool Optional { get; set; }
        public GH_DataMapping DataMapping { get; set; }
        public bool MutableNickName { get; set; } = true;
        public Grasshopper.GUI.Canvas.GH_ParamWireDisplay WireDisplay { get; set; }
        public bool Reverse { get; set; }
        public bool Simplify { get; set; }
        public GH_ParamKind Kind => m_kind;
        public Type Type => typeof(T);
        public virtual string TypeName => typeof(T).Name.Replace("GH_", "");
        public IList<IGH_Param> Sources => _sources;
        public IList<IGH_Param> Recipients => _recipients;
        public int SourceCount => _sources.Count;
        public GH_Structure<T> VolatileData => m_data;
        IGH_Structure IGH_Param.VolatileData => m_data;
        public int VolatileDataCount => m_data.DataCount;

        public override void CreateAttributes() => m_attributes = new Attributes.GH_FloatingParamAttributes(this);

        public void AddSource(IGH_Param source)
        {
            if (_sources.Contains(source)) return;
            _sources.Add(source);
            source.Recipients.Add(this);
            ExpireSolution(false);
        }
        public void RemoveSource(IGH_Param source)
        {
            if (!_sources.Remove(source)) return;
            source.Recipients.Remove(this);
            ExpireSolution(false);
        }
        public void RemoveAllSources()
        {
            foreach (var s in _sources) s.Recipients.Remove(this);
            _sources.Clear();
            ExpireSolution(false);
        }

        internal override IEnumerable<IGH_ActiveObject> Downstream()
        {
            if (Owner != null && m_kind == GH_ParamKind.input) return new IGH_ActiveObject[] { Owner };
            return _recipients.Select(GH_Document.TopLevel);
        }

        public override void ClearData()
        {
            base.ClearData();
            m_data.Clear();
        }

        /// <summary>A goo of this parameter's type made from any value; null when it can't be cast.</summary>
        protected virtual T InstantiateT() => Activator.CreateInstance<T>();
        internal T Cast(object data)
        {
            if (data == null) return null;
            if (data is T t) return t;
            if (typeof(T).IsInterface && GH_Convert.ToGoo(data) is T wrapped) return wrapped;
            if (typeof(T) == typeof(IGH_GeometricGoo) && GH_Convert.ToGeometricGoo(data) is T geometry) return geometry;
            var goo = typeof(T).IsInterface ? null : InstantiateT();
            if (goo != null && (goo.CastFrom(data) || data is GH_ObjectWrapper w && goo.CastFrom(w.Value))) return goo;
            if (data is IGH_Goo source && source.CastTo(out T cast)) return cast;
            var from = data is IGH_Goo g ? g.TypeName : data.GetType().Name;
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {from} to {TypeName}");
            return null;
        }

        public void AddVolatileData(GH_Path path, IGH_Goo data) => m_data.Append(Cast(data), path);

        /// <summary>Gathers the data of the sources (cast to T), or this parameter's own persistent data.</summary>
        public override void CollectData()
        {
            m_data.Clear();
            if (_sources.Count == 0) CollectPersistentData();
            else CollectSourceData();
            if (Reverse) foreach (var branch in m_data.Branches) branch.Reverse();
            if (Simplify) m_data.Simplify(GH_SimplificationMode.CollapseAllOverlaps);
            if (DataMapping == GH_DataMapping.Flatten) m_data.Flatten();
            if (DataMapping == GH_DataMapping.Graft) m_data.Graft();
            OnVolatileDataCollected();
        }

        /// <summary>Called once the data are collected, before anything reads them.</summary>
        protected virtual void OnVolatileDataCollected() { }

        public override GH_Document OnPingDocument() => Owner?.OnPingDocument() ?? base.OnPingDocument();

        private void CollectSourceData()
        {
            foreach (var source in _sources)
            {
                var data = source.VolatileData;
                for (var b = 0; b < data.PathCount; b++)
                {
                    var branch = m_data.EnsurePath(data.Paths[b]);
                    foreach (var item in data.get_Branch(b))
                        branch.Add(Cast(item));
                }
            }
        }
        protected virtual void CollectPersistentData() { }

        public virtual bool SetPersistentValues(IList<IList<object>> branches) => false;

        /// <summary>A free-floating parameter collects its data and passes them on.</summary>
        public override void ComputeData()
        {
            CollectData();
            Phase = GH_SolutionPhase.Computed;
        }
    }

    public abstract partial class GH_PersistentParam<T> : GH_Param<T> where T : class, IGH_Goo
    {
        private GH_Structure<T> _persistent = new GH_Structure<T>();
        protected GH_PersistentParam(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory, GH_ParamAccess.item) { }
        protected GH_PersistentParam(GH_InstanceDescription tag) : base(tag) { }

        public GH_Structure<T> PersistentData => _persistent;
        public void SetPersistentData(params object[] values)
        {
            _persistent.Clear();
            foreach (var v in values) _persistent.Append(Cast(v), new GH_Path(0));
        }
        public override bool SetPersistentValues(IList<IList<object>> branches)
        {
            _persistent.Clear();
            for (var b = 0; b < branches.Count; b++)
                foreach (var v in branches[b])
                {
                    var goo = Cast(v);
                    if (goo == null) return false;
                    _persistent.Append(goo, new GH_Path(b));
                }
            ExpireSolution(false);
            return true;
        }
        protected override void CollectPersistentData()
        {
            foreach (var path in _persistent.Paths)
                m_data.AppendRange(_persistent.get_Branch(path).Select(g => (T)g?.Duplicate()), path);
        }
    }
}

namespace Grasshopper.Kernel.Parameters
{
    using Grasshopper.Kernel.Types;

    public partial class Param_Integer : GH_HostParam<GH_Integer>
    {
        /// <summary>
        /// The names are only stored here; nothing in this stub reads them back, while Grasshopper
        /// lists them in the parameter's menu.
        /// </summary>
        private readonly Dictionary<int, string> _named = new Dictionary<int, string>();
        public Param_Integer() : base("Integer", "Int", "Contains a collection of integers", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("2e3ab970-8545-46bb-836c-1c11e5610bce");
        /// <summary>A name shown for one value of this parameter (Grasshopper lists them in the menu).</summary>
        public void AddNamedValue(string name, int value) => _named[value] = name;
    }

    public partial class Param_GenericObject : GH_HostParam<IGH_Goo>
    {
        public Param_GenericObject() : base("Generic Data", "Generic", "Contains a collection of generic data", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("8ec86459-bf01-4409-baee-174d0d2b13d0");
        public override string TypeName => "Generic Data";
    }

    public partial class Param_Geometry : GH_HostParam<IGH_GeometricGoo>
    {
        public Param_Geometry() : base("Geometry", "Geo", "Contains a collection of generic geometry", "Params", "Geometry") { }
        public override Guid ComponentGuid => new Guid("ac2bc2cb-70fb-4dd5-9c78-7e1ea97fe278");
        public override string TypeName => "Geometry";
    }

    public partial class Param_Number : GH_HostParam<GH_Number>
    {
        public Param_Number() : base("Number", "Num", "Contains a collection of number data", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("3581f42a-9592-4549-bd6b-1c0fc39d067b");
    }

    public partial class Param_Interval : GH_HostParam<GH_Interval>
    {
        public Param_Interval() : base("Interval", "Int", "Contains a collection of interval data", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("15b7afe5-d0d0-43e1-b894-34fcfe3be384");
    }

    public partial class Param_Boolean : GH_HostParam<GH_Boolean>
    {
        public Param_Boolean() : base("Boolean", "Boo", "Contains a collection of boolean data", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("cb95db89-6165-43b6-9c41-5702bc5bf137");
    }

    public partial class Param_String : GH_HostParam<GH_String>
    {
        public Param_String() : base("String", "Str", "Contains a collection of string data", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("3ede854e-c753-40eb-84cb-b48008f14fd4");
    }

    public partial class Param_Colour : GH_HostParam<GH_Colour>
    {
        public Param_Colour() : base("Colour", "Col", "Contains a collection of colour data", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("203a91c3-287a-43b6-a9c5-ebb96240a650");
    }

    public partial class Param_Point : GH_HostParam<GH_Point>
    {
        public Param_Point() : base("Point", "Poi", "Contains a collection of point data", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("fbac3e32-f100-4292-8692-77240a42fd1a");
    }

    public partial class Param_Vector : GH_HostParam<GH_Vector>
    {
        public Param_Vector() : base("Vector", "Vec", "Contains a collection of vector data", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("16ef3e75-e315-4899-b531-d3166b42dac9");
    }

    public partial class Param_Line : GH_HostParam<GH_Line>
    {
        public Param_Line() : base("Line", "Lin", "Contains a collection of line data", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("8529dbdf-9b6f-42e9-8e1f-c7a2bde56a70");
    }

    public partial class Param_Plane : GH_HostParam<GH_Plane>
    {
        public Param_Plane() : base("Plane", "Pla", "Contains a collection of plane data", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("4f8984c4-7c7a-4d69-b0a2-183cbb330d20");
    }

    public partial class Param_Circle : GH_HostParam<GH_Circle>
    {
        public Param_Circle() : base("Circle", "Cir", "Contains a collection of circle data", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("d1028c72-ff86-4057-9eb0-36c687a4d98c");
    }

    public partial class Param_Rectangle : GH_HostParam<GH_Rectangle>
    {
        public Param_Rectangle() : base("Rectangle", "Rec", "Contains a collection of rectangle data", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("83da014b-a550-4bf5-89ff-16e54225bd5d");
    }

    public partial class Param_Box : GH_HostParam<GH_Box>
    {
        public Param_Box() : base("Box", "Box", "Contains a collection of box data", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("c9482db6-bea9-448d-98ff-fed6d69a8efc");
    }

    public partial class Param_Transform : GH_HostParam<GH_Transform>
    {
        public Param_Transform() : base("Transform", "Tra", "Contains a collection of transform data", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("2c55a7d2-e3d9-4b44-8c4f-0c5b6ad7e4e1");
    }

    public partial class Param_Curve : GH_HostParam<GH_Curve>
    {
        public Param_Curve() : base("Curve", "Cur", "Contains a collection of curve data", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("d5967b9f-e8ee-436b-a8ad-29fdcecf32d5");
    }

    public partial class Param_Mesh : GH_HostParam<GH_Mesh>
    {
        public Param_Mesh() : base("Mesh", "Mes", "Contains a collection of mesh data", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("1e936df3-0eea-4246-8549-514cb8862b7a");
    }

    public partial class Param_Brep : GH_HostParam<GH_Brep>
    {
        public Param_Brep() : base("Brep", "Bre", "Contains a collection of brep data", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("919e146f-30ae-4aae-be34-4d72f555e7da");
    }
}
