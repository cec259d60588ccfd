// Stand-in for Grasshopper, written for Heteroptera: components, their parameter managers and their solution,
// which matches the inputs' data the way Grasshopper does (longest list, last item repeated, branches by index).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public interface IGH_Component : IGH_ActiveObject
    {
        bool Hidden { get; set; }
        GH_ComponentParamServer Params { get; }
        string Message { get; set; }
        int RunCount { get; }
    }

    public abstract partial class GH_Component : GH_ActiveObject, IGH_Component
    {
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            Params = new GH_ComponentParamServer(this);
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
        }

        public GH_ComponentParamServer Params { get; }
        public string Message { get; set; }
        public int RunCount { get; private set; }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);
        protected virtual void BeforeSolveInstance() { }
        protected virtual void AfterSolveInstance() { }

        public override void CreateAttributes() => m_attributes = new GH_ComponentAttributes(this);

        /// <summary>Grasshopper's own items first (here "Bake", which bakes into the active document), then the component's.</summary>
        public override bool AppendMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendItem(menu, "Bake", (s, e) => BakeGeometry(Rhino.RhinoDoc.ActiveDoc, new List<Guid>()));
            AppendAdditionalComponentMenuItems(menu);
            AppendAdditionalMenuItems(menu);
            return true;
        }
        protected virtual void AppendAdditionalComponentMenuItems(ToolStripDropDown menu) { }

        /// <summary>The box that holds the preview.</summary>
        public virtual BoundingBox ClippingBox
        {
            get
            {
                var box = BoundingBox.Empty;
                foreach (var goo in Params.Output.SelectMany(p => p.VolatileData.AllData(true)))
                    if (goo is IGH_GeometricGoo g) box.Union(g.Boundingbox);
                    else if (goo is IGH_PreviewData d) box.Union(d.ClippingBox);
                return box;
            }
        }

        /// <summary>What the component draws in the Rhino viewport.</summary>
        public virtual void DrawViewportWires(IGH_PreviewArgs args) => Preview_DrawWires(args);
        /// <summary>
        /// Draws nothing in this stub. Grasshopper's own default shades the component's mesh and
        /// brep outputs in the preview material, so components that do not override this show no
        /// shaded preview here.
        /// </summary>
        public virtual void DrawViewportMeshes(IGH_PreviewArgs args) { }

        internal override IEnumerable<IGH_ActiveObject> Downstream() =>
            Params.Output.SelectMany(o => o.Recipients).Select(GH_Document.TopLevel).Distinct();

        public override void ClearData()
        {
            base.ClearData();
            foreach (var p in Params) p.ClearData();
        }

        public override void CollectData()
        {
            foreach (var p in Params.Input) p.CollectData();
        }

        /// <summary>Collects the inputs and runs SolveInstance once per matched set of items, lists or trees.</summary>
        public override void ComputeData()
        {
            RunCount = 0;
            foreach (var p in Params.Output) p.ClearData();
            CollectData();
            foreach (var p in Params.Input.Where(p => !p.Optional && p.VolatileData.IsEmpty))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Input parameter {p.NickName} failed to collect data");
                Phase = GH_SolutionPhase.Computed;
                return;
            }
            BeforeSolveInstance();
            var iterated = Params.Input.Where(p => p.Access != GH_ParamAccess.tree).ToList();
            var branchCount = iterated.Count == 0 ? 1 : Math.Max(1, iterated.Max(p => p.VolatileData.PathCount));
            var lead = iterated.FirstOrDefault(p => p.VolatileData.PathCount == branchCount);
            for (var b = 0; b < branchCount; b++)
            {
                var path = lead == null ? new GH_Path(0) : lead.VolatileData.Paths[b];
                var items = Params.Input.Where(p => p.Access == GH_ParamAccess.item)
                    .Select(p => GH_DataAccess.BranchOf(p, b)?.Count ?? 0).DefaultIfEmpty(1).Max();
                items = Math.Max(1, items);
                for (var i = 0; i < items; i++)
                {
                    var access = new GH_DataAccess(this, b, i, items > 1 ? path.AppendElement(i) : path, path);
                    RunCount++;
                    try { SolveInstance(access); }
                    catch (Exception e)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solution exception:" + e.Message);
                    }
                }
            }
            AfterSolveInstance();
            Phase = GH_SolutionPhase.Computed;
        }

        public abstract partial class GH_ParamManager
        {
            protected readonly GH_Component m_owner;
            protected GH_ParamManager(GH_Component owner) { m_owner = owner; }
            protected abstract List<IGH_Param> List { get; }
            protected abstract void Register(IGH_Param param);
            public IGH_Param this[int index] => List[index];
            public int ParamCount => List.Count;
            /// <summary>Hides the preview of a parameter; an index the component does not have is ignored.</summary>
            public void HideParameter(int index)
            {
                if (index >= 0 && index < List.Count) ((GH_ActiveObject)List[index]).Hidden = true;
            }

            protected int Add<T>(GH_PersistentParam<T> param, string name, string nickname, string description, GH_ParamAccess access, params object[] defaults)
                where T : class, IGH_Goo
            {
                param.Name = name;
                param.NickName = nickname;
                param.Description = description;
                param.Access = access;
                if (defaults.Length > 0) param.SetPersistentData(defaults);
                Register(param);
                return List.Count - 1;
            }
        }

        public partial class GH_InputParamManager : GH_ParamManager
        {
            internal GH_InputParamManager(GH_Component owner) : base(owner) { }
            protected override List<IGH_Param> List => m_owner.Params.Input;
            protected override void Register(IGH_Param param) => m_owner.Params.RegisterInputParam(param);

            public int AddParameter(IGH_Param parameter, string name, string nickname, string description, GH_ParamAccess access)
            {
                parameter.Name = name; parameter.NickName = nickname; parameter.Description = description; parameter.Access = access;
                Register(parameter);
                return List.Count - 1;
            }
            /// <summary>
            /// Grasshopper also marks this number parameter as an angle, so the user can switch it
            /// to degrees. This stub adds a plain number parameter with the default as its only
            /// persistent value, so values are taken exactly as given.
            /// </summary>
            public int AddAngleParameter(string name, string nickname, string description, GH_ParamAccess access, double @default) =>
                Add(new Param_Number(), name, nickname, description, access, @default);
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Boolean(), name, nickname, description, access);
            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool @default) => Add(new Param_Boolean(), name, nickname, description, access, @default);
            public int AddBoxParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Box(), name, nickname, description, access);
            public int AddCircleParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Circle(), name, nickname, description, access);
            public int AddColourParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Colour(), name, nickname, description, access);
            public int AddColourParameter(string name, string nickname, string description, GH_ParamAccess access, Color @default) => Add(new Param_Colour(), name, nickname, description, access, @default);
            public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Curve(), name, nickname, description, access);
            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_GenericObject(), name, nickname, description, access);
            public int AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Geometry(), name, nickname, description, access);
            public int AddIntegerParameter(string name, string nickname, string description) => Add(new Param_Integer(), name, nickname, description, GH_ParamAccess.item);
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Integer(), name, nickname, description, access);
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int @default) => Add(new Param_Integer(), name, nickname, description, access, @default);
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, IEnumerable<int> @default) =>
                Add(new Param_Integer(), name, nickname, description, access, @default.Cast<object>().ToArray());
            public int AddIntervalParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Interval(), name, nickname, description, access);
            public int AddIntervalParameter(string name, string nickname, string description, GH_ParamAccess access, Interval @default) => Add(new Param_Interval(), name, nickname, description, access, @default);
            public int AddLineParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Line(), name, nickname, description, access);
            public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Mesh(), name, nickname, description, access);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Number(), name, nickname, description, access);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double @default) => Add(new Param_Number(), name, nickname, description, access, @default);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, IEnumerable<double> @default) =>
                Add(new Param_Number(), name, nickname, description, access, @default.Cast<object>().ToArray());
            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Plane(), name, nickname, description, access);
            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access, Plane @default) => Add(new Param_Plane(), name, nickname, description, access, @default);
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Point(), name, nickname, description, access);
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access, Point3d @default) => Add(new Param_Point(), name, nickname, description, access, @default);
            public int AddRectangleParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Rectangle(), name, nickname, description, access);
            public int AddRectangleParameter(string name, string nickname, string description, GH_ParamAccess access, Rectangle3d @default) => Add(new Param_Rectangle(), name, nickname, description, access, @default);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_String(), name, nickname, description, access);
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, string @default) => Add(new Param_String(), name, nickname, description, access, @default);
            public int AddTransformParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Transform(), name, nickname, description, access);
            public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Vector(), name, nickname, description, access);
            public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access, Vector3d @default) => Add(new Param_Vector(), name, nickname, description, access, @default);
        }

        public partial class GH_OutputParamManager : GH_ParamManager
        {
            internal GH_OutputParamManager(GH_Component owner) : base(owner) { }
            protected override List<IGH_Param> List => m_owner.Params.Output;
            protected override void Register(IGH_Param param) => m_owner.Params.RegisterOutputParam(param);

            public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) => Add(new Param_Curve(), name, nickname, description, access);
            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) => Add(new Param_GenericObject(), name, nickname, description, access);
            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) => Add(new Param_Integer(), name, nickname, description, access);
            public int AddIntervalParameter(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) => Add(new Param_Interval(), name, nickname, description, access);
            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) => Add(new Param_Number(), name, nickname, description, access);
            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) => Add(new Param_Plane(), name, nickname, description, access);
            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) => Add(new Param_Point(), name, nickname, description, access);
            public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) => Add(new Param_Vector(), name, nickname, description, access);

            public int AddParameter(IGH_Param param, string name, string nickname, string description, GH_ParamAccess access) =>
                RegisterParam(param, name, nickname, description, access);
            public int RegisterParam(IGH_Param param, string name, string nickname, string description, GH_ParamAccess access)
            {
                param.Name = name; param.NickName = nickname; param.Description = description; param.Access = access;
                Register(param);
                return List.Count - 1;
            }
            public void Register_BooleanParam(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) => Add(new Param_Boolean(), name, nickname, description, access);
            public void Register_BRepParam(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) => Add(new Param_Brep(), name, nickname, description, access);
            public void Register_ColourParam(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) => Add(new Param_Colour(), name, nickname, description, access);
            public void Register_CurveParam(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) => Add(new Param_Curve(), name, nickname, description, access);
            public void Register_DoubleParam(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) => Add(new Param_Number(), name, nickname, description, access);
            public void Register_GenericParam(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) => Add(new Param_GenericObject(), name, nickname, description, access);
            public void Register_GeometryParam(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) => Add(new Param_Geometry(), name, nickname, description, access);
            public void Register_IntegerParam(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) => Add(new Param_Integer(), name, nickname, description, access);
            public void Register_IntervalParam(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) => Add(new Param_Interval(), name, nickname, description, access);
            public void Register_LineParam(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) => Add(new Param_Line(), name, nickname, description, access);
            public void Register_PlaneParam(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) => Add(new Param_Plane(), name, nickname, description, access);
            public void Register_PointParam(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) => Add(new Param_Point(), name, nickname, description, access);
            public void Register_RectangleParam(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) => Add(new Param_Rectangle(), name, nickname, description, access);
            public void Register_StringParam(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) => Add(new Param_String(), name, nickname, description, access);
            public void Register_VectorParam(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) => Add(new Param_Vector(), name, nickname, description, access);
        }
    }

    public enum GH_ParameterSide { Input, Output }

    /// <summary>A component whose inputs or outputs are added and removed at run time.</summary>
    public interface IGH_VariableParameterComponent
    {
        bool CanInsertParameter(GH_ParameterSide side, int index);
        bool CanRemoveParameter(GH_ParameterSide side, int index);
        IGH_Param CreateParameter(GH_ParameterSide side, int index);
        bool DestroyParameter(GH_ParameterSide side, int index);
        void VariableParameterMaintenance();
    }

    public partial interface IGH_PreviewArgs
    {
        Rhino.Display.DisplayPipeline Display { get; }
    }

    /// <summary>The arguments of a viewport redraw.</summary>
    public partial class GH_PreviewArgs : IGH_PreviewArgs
    {
        public GH_PreviewArgs(Rhino.Display.DisplayPipeline display) { Display = display; }
        public Rhino.Display.DisplayPipeline Display { get; }
    }

    public partial class GH_ComponentParamServer : IEnumerable<IGH_Param>
    {
        private readonly GH_Component _owner;
        internal GH_ComponentParamServer(GH_Component owner) { _owner = owner; }
        public List<IGH_Param> Input { get; } = new List<IGH_Param>();
        public List<IGH_Param> Output { get; } = new List<IGH_Param>();

        public bool RegisterInputParam(IGH_Param param) => Register(param, Input, GH_ParamKind.input, Input.Count);
        public bool RegisterInputParam(IGH_Param param, int index) => Register(param, Input, GH_ParamKind.input, index);
        public bool RegisterOutputParam(IGH_Param param) => Register(param, Output, GH_ParamKind.output, Output.Count);
        public bool RegisterOutputParam(IGH_Param param, int index) => Register(param, Output, GH_ParamKind.output, index);

        private bool Register(IGH_Param param, List<IGH_Param> list, GH_ParamKind kind, int index)
        {
            ((IGH_OwnedParam)param).Own(_owner, kind);
            param.Attributes = new GH_LinkedParamAttributes(param, _owner);
            list.Insert(Math.Min(Math.Max(0, index), list.Count), param);
            return true;
        }

        /// <summary>Removes an output and the wires that leave it.</summary>
        public bool UnregisterOutputParameter(IGH_Param param)
        {
            foreach (var recipient in param.Recipients.ToList()) recipient.RemoveSource(param);
            return Output.Remove(param);
        }

        /// <summary>Tells the component its parameters changed: its layout is out of date.</summary>
        public void OnParametersChanged() => _owner.Attributes?.ExpireLayout();

        public IEnumerator<IGH_Param> GetEnumerator() => Input.Concat(Output).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial interface IGH_DataAccess
    {
        int Iteration { get; }
        bool GetData<T>(int index, ref T destination);
        bool SetData(string name, object data);
        bool GetDataList<T>(int index, List<T> list);
        bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo;
        bool SetData(int index, object data);
        bool SetData(int index, object data, int itemIndexOverride);
        GH_Path ParameterTargetPath(int index);
        void DisableGapLogic();
        void IncrementIteration();
        bool SetDataList(int index, IEnumerable data);
        bool SetDataTree(int index, IGH_Structure tree);
        bool SetDataTree(int index, IGH_DataTree tree);
    }

    /// <summary>One iteration of a component's solution: branch b and item i of the matched inputs.</summary>
    internal partial class GH_DataAccess : IGH_DataAccess
    {
        private readonly GH_Component _component;
        private readonly int _branch, _item;
        private readonly GH_Path _itemPath, _branchPath;

        internal GH_DataAccess(GH_Component component, int branch, int item, GH_Path itemPath, GH_Path branchPath)
        {
            _component = component; _branch = branch; _item = item; _itemPath = itemPath; _branchPath = branchPath;
        }

        private int _iterationOffset;
        public int Iteration => _component.RunCount - 1 + _iterationOffset;
        /// <summary>Grasshopper fills skipped items with nulls; the stand-in never skips, so there is nothing to turn off.</summary>
        public void DisableGapLogic() { }
        /// <summary>Counts one more iteration within this call.</summary>
        public void IncrementIteration() => _iterationOffset++;

        /// <summary>The branch an iterated input offers in branch iteration b: its last one once it runs out.</summary>
        internal static IList BranchOf(IGH_Param p, int b)
        {
            var data = p.VolatileData;
            return data.PathCount == 0 ? null : data.get_Branch(Math.Min(b, data.PathCount - 1));
        }

        private bool Convert<T>(object item, out T value)
        {
            value = default;
            if (item == null) return false;
            if (item is T t) { value = t; return true; }
            var goo = (IGH_Goo)item;
            if (goo.CastTo(out value)) return true;
            if (typeof(IGH_Goo).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract && !typeof(T).IsInterface)
            {
                var target = (IGH_Goo)Activator.CreateInstance(typeof(T));
                if (target.CastFrom(item)) { value = (T)target; return true; }
            }
            _component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {goo.TypeName} to {typeof(T).Name}");
            return false;
        }

        public bool GetData<T>(int index, ref T destination)
        {
            var branch = BranchOf(_component.Params.Input[index], _branch);
            if (branch == null || branch.Count == 0) return false;
            if (!Convert(branch[Math.Min(_item, branch.Count - 1)], out T value)) return false;
            destination = value;
            return true;
        }

        public bool SetData(string name, object data) => SetData(IndexOf(_component.Params.Output, name), data);

        public bool GetDataList<T>(int index, List<T> list)
        {
            var branch = BranchOf(_component.Params.Input[index], _branch);
            if (branch == null || branch.Count == 0) return false;
            foreach (var item in branch)
                if (Convert(item, out T value)) list.Add(value);
            return true;
        }

        public bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo
        {
            var data = _component.Params.Input[index].VolatileData;
            tree = data as GH_Structure<T>;
            if (tree != null) return true;
            tree = new GH_Structure<T>();
            for (var b = 0; b < data.PathCount; b++)
            {
                var branch = tree.EnsurePath(data.Paths[b]);
                foreach (var item in data.get_Branch(b))
                    if (Convert(item, out T value)) branch.Add(value);
            }
            return true;
        }

        private GH_Path TargetPath(IGH_Param output) => output.Access == GH_ParamAccess.item ? _branchPath : _itemPath;
        public GH_Path ParameterTargetPath(int index) => TargetPath(_component.Params.Output[index]);

        public bool SetData(int index, object data)
        {
            var output = _component.Params.Output[index];
            output.AddVolatileData(TargetPath(output), GH_Convert.ToGoo(data));
            return true;
        }

        /// <summary>Puts the item at that index of the target branch, filling the gap with nulls.</summary>
        public bool SetData(int index, object data, int itemIndexOverride)
        {
            var output = _component.Params.Output[index];
            var branch = output.VolatileData.EnsurePath(TargetPath(output));
            while (branch.Count < itemIndexOverride) branch.Add(null);
            output.AddVolatileData(TargetPath(output), GH_Convert.ToGoo(data));
            return true;
        }

        public bool SetDataList(int index, IEnumerable data)
        {
            if (data == null) return false;
            var output = _component.Params.Output[index];
            var path = TargetPath(output);
            var any = false;
            foreach (var item in data) { output.AddVolatileData(path, GH_Convert.ToGoo(item)); any = true; }
            if (!any) output.VolatileData.EnsurePath(path);
            return true;
        }

        public bool SetDataTree(int index, IGH_Structure tree) => SetBranches(index, tree.Paths, tree.get_Branch);
        public bool SetDataTree(int index, IGH_DataTree tree) => SetBranches(index, tree.Paths, tree.get_Branch);

        private bool SetBranches(int index, IList<GH_Path> paths, Func<int, IList> branch)
        {
            var output = _component.Params.Output[index];
            for (var b = 0; b < paths.Count; b++)
            {
                output.VolatileData.EnsurePath(paths[b]);
                foreach (var item in branch(b)) output.AddVolatileData(paths[b], GH_Convert.ToGoo(item));
            }
            return true;
        }
    }
}
