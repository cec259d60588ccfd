// Stand-in for Grasshopper, written for Heteroptera: vector fields (GH_Field summing its elements), the field
// parameter, the field preview, and the members of components and parameters that the field components use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    /// <summary>What a viewport redraw hands to each preview object's wires.</summary>
    public partial class GH_PreviewWireArgs
    {
        public GH_PreviewWireArgs(RhinoViewport viewport, DisplayPipeline pipeline, Color color, int thickness)
        {
            Viewport = viewport; Pipeline = pipeline; Color = color; Thickness = thickness;
        }
        public RhinoViewport Viewport { get; }
        public DisplayPipeline Pipeline { get; }
        public Color Color { get; }
        public int Thickness { get; }
    }

    /// <summary>Data that draws itself in the viewport.</summary>
    public interface IGH_PreviewData
    {
        BoundingBox ClippingBox { get; }
        void DrawViewportWires(GH_PreviewWireArgs args);
    }

    public partial interface IGH_PreviewArgs
    {
        RhinoViewport Viewport { get; }
        Color WireColour { get; }
        Color WireColour_Selected { get; }
        DisplayMaterial ShadeMaterial { get; }
    }

    /// <summary>The preview colours of Grasshopper's default settings and the document's active viewport.</summary>
    public partial class GH_PreviewArgs
    {
        public RhinoViewport Viewport => Rhino.RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport;
        public Color WireColour => Color.FromArgb(150, 0, 0);
        public Color WireColour_Selected => Color.FromArgb(0, 150, 0);
        public DisplayMaterial ShadeMaterial => new DisplayMaterial(Color.FromArgb(150, 0, 0));
    }

    public enum GH_GetterResult { success, cancel, accept }

    public abstract partial class GH_PersistentParam<T>
    {
        /// <summary>Asks the Rhino user for one value (the "Set one" menu).</summary>
        protected abstract GH_GetterResult Prompt_Singular(ref T value);
        /// <summary>Asks the Rhino user for several values (the "Set multiple" menu).</summary>
        protected abstract GH_GetterResult Prompt_Plural(ref List<T> values);
    }

    /// <summary>Grasshopper's own persistent parameters: with no one at Rhino's command line, their prompts cancel.</summary>
    public abstract class GH_HostParam<T> : GH_PersistentParam<T> where T : class, IGH_Goo
    {
        protected GH_HostParam(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory) { }
        protected override GH_GetterResult Prompt_Singular(ref T value) => GH_GetterResult.cancel;
        protected override GH_GetterResult Prompt_Plural(ref List<T> values) => GH_GetterResult.cancel;
    }

    public abstract partial class GH_DocumentObject
    {
        /// <summary>Grasshopper drops the object's preview cache and redraws the viewports; the stand-in draws
        /// only when the host asks for a preview, so there is nothing to drop.</summary>
        public virtual void ExpirePreview(bool redraw) { }
    }

    public abstract partial class GH_Component
    {
        /// <summary>Draws the wires of the output data that preview themselves (fields), in the wire colour.</summary>
        protected void Preview_DrawWires(IGH_PreviewArgs args)
        {
            var colour = Attributes != null && Attributes.Selected ? args.WireColour_Selected : args.WireColour;
            var wires = new GH_PreviewWireArgs(args.Viewport, args.Display, colour, 1);
            foreach (var p in Params.Output)
                foreach (var d in p.VolatileData.AllData(true).OfType<IGH_PreviewData>()) d.DrawViewportWires(wires);
        }

        public partial class GH_InputParamManager
        {
            public int AddFieldParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add(new Param_Field(), name, nickname, description, access);
        }

        public partial class GH_OutputParamManager
        {
            public int AddFieldParameter(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) =>
                Add(new Param_Field(), name, nickname, description, access);
            public void Register_FieldParam(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) =>
                Add(new Param_Field(), name, nickname, description, access);
        }
    }

    /// <summary>Inputs and outputs by their Name, as Grasshopper finds them.</summary>
    public partial interface IGH_DataAccess
    {
        bool GetData<T>(string name, ref T destination);
        bool SetDataList(string name, IEnumerable data);
    }

    internal partial class GH_DataAccess
    {
        private static int IndexOf(List<IGH_Param> list, string name)
        {
            var i = list.FindIndex(p => p.Name == name);
            if (i < 0) throw new IndexOutOfRangeException($"There is no parameter called {name}");
            return i;
        }
        public bool GetData<T>(string name, ref T destination) => GetData(IndexOf(_component.Params.Input, name), ref destination);
        public bool SetDataList(string name, IEnumerable data) => SetDataList(IndexOf(_component.Params.Output, name), data);
    }

    public partial class GH_ComponentServer
    {
        /// <summary>Grasshopper's own objects (its parameters, such as Curve, Surface, Mesh or Field) are there
        /// before any plug-in loads, so a floating parameter can be placed and fed.</summary>
        public GH_ComponentServer()
        {
            foreach (var t in typeof(GH_ComponentServer).Assembly.GetExportedTypes())
                if (!t.IsAbstract && !t.ContainsGenericParameters && typeof(IGH_DocumentObject).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                    _objects[((IGH_DocumentObject)Activator.CreateInstance(t)).ComponentGuid] = t;
        }
    }

    /// <summary>Grasshopper's temporary viewport preview of vectors while a Rhino command runs.</summary>
    public partial class GH_PreviewUtil : IDisposable
    {
        private readonly List<Line> _vectors = new List<Line>();
        public GH_PreviewUtil(bool enabled) { Enabled = enabled; }
        public bool Enabled { get; set; }
        public void AddVector(Line vector) => _vectors.Add(vector);
        /// <summary>Rhino redraws its views here; the stand-in has no views to redraw.</summary>
        public void Redraw() { }
        public void Dispose() => _vectors.Clear();
    }
}

namespace Grasshopper
{
    public static partial class CentralSettings
    {
        public static PointStyle PreviewPointStyle { get; set; } = PointStyle.X;
    }
}

namespace Grasshopper.Kernel.Types
{
    /// <summary>One source of a vector field: its force at a location, limited to a box or not.</summary>
    public interface IGH_FieldElement : IGH_PreviewData
    {
        Guid ElementGuid { get; }
        bool IsLimited { get; set; }
        Box Limits { get; set; }
        BoundingBox BoundingBox { get; }
        IGH_FieldElement Duplicate();
        Vector3d Force(Point3d location);
        bool IsCoincident(Point3d point, double tolerance);
        bool Write(GH_IWriter writer);
        bool Read(GH_IReader reader);
    }

    public abstract partial class GH_FieldElement : IGH_FieldElement
    {
        protected GH_FieldElement() { }

        public bool IsLimited { get; set; }
        public Box Limits { get; set; }
        public abstract Guid ElementGuid { get; }
        public abstract BoundingBox BoundingBox { get; }
        public virtual BoundingBox ClippingBox => BoundingBox;
        public abstract IGH_FieldElement Duplicate();
        public abstract Vector3d Force(Point3d location);
        public virtual bool IsCoincident(Point3d point, double tolerance) => false;
        public virtual void DrawViewportWires(GH_PreviewWireArgs args) { }

        /// <summary>The base keeps the limits: whether they apply and the box.</summary>
        public virtual bool Write(GH_IWriter writer)
        {
            writer.SetBoolean("IsLimited", IsLimited);
            if (!IsLimited) return true;
            var b = Limits;
            var values = new[] { b.Plane.OriginX, b.Plane.OriginY, b.Plane.OriginZ, b.Plane.XAxis.X, b.Plane.XAxis.Y, b.Plane.XAxis.Z,
                b.Plane.YAxis.X, b.Plane.YAxis.Y, b.Plane.YAxis.Z, b.X.T0, b.X.T1, b.Y.T0, b.Y.T1, b.Z.T0, b.Z.T1 };
            for (var i = 0; i < values.Length; i++) writer.SetDouble("Limits" + i, values[i]);
            return true;
        }

        public virtual bool Read(GH_IReader reader)
        {
            IsLimited = reader.ItemExists("IsLimited") && reader.GetBoolean("IsLimited");
            if (!IsLimited) return true;
            var v = Enumerable.Range(0, 15).Select(i => reader.GetDouble("Limits" + i)).ToArray();
            Limits = new Box(new Plane(new Point3d(v[0], v[1], v[2]), new Vector3d(v[3], v[4], v[5]), new Vector3d(v[6], v[7], v[8])),
                new Interval(v[9], v[10]), new Interval(v[11], v[12]), new Interval(v[13], v[14]));
            return true;
        }
    }

    /// <summary>A vector field: the sum of its elements' forces.</summary>
    public partial class GH_Field : IGH_Goo, IGH_PreviewData
    {
        public GH_Field() { }
        /// <summary>A copy with every element duplicated.</summary>
        public GH_Field(GH_Field other) { Elements.AddRange(other.Elements.Select(e => e.Duplicate())); }

        public List<IGH_FieldElement> Elements { get; } = new List<IGH_FieldElement>();

        /// <summary>The tensor at a location: the forces of all elements, less those limited to a box that
        /// does not hold the location.</summary>
        public Vector3d TensorAt(Point3d location)
        {
            var sum = Vector3d.Zero;
            foreach (var e in Elements)
                if (!e.IsLimited || e.Limits.Contains(location)) sum += e.Force(location);
            return sum;
        }

        public bool IsValid => true;
        public string TypeName => "Field";
        public string TypeDescription => "A vector field";
        public IGH_Goo Duplicate() => new GH_Field(this);
        public override string ToString() => $"Field ({Elements.Count} element{(Elements.Count == 1 ? "" : "s")})";
        public object ScriptVariable() => this;

        public bool CastFrom(object source)
        {
            switch (source)
            {
                case GH_Field f: Elements.Clear(); Elements.AddRange(f.Elements); return true;
                case IGH_FieldElement e: Elements.Clear(); Elements.Add(e); return true;
                default: return false;
            }
        }

        public bool CastTo<T>(out T target)
        {
            target = default;
            if (!(this is T t)) return false;
            target = t;
            return true;
        }

        public BoundingBox ClippingBox
        {
            get
            {
                var box = BoundingBox.Empty;
                foreach (var e in Elements) box.Union(e.ClippingBox);
                return box;
            }
        }

        public void DrawViewportWires(GH_PreviewWireArgs args)
        {
            foreach (var e in Elements) e.DrawViewportWires(args);
        }

        /// <summary>Each element in a chunk of its own, under its ElementGuid.</summary>
        public bool Write(GH_IWriter writer)
        {
            if (!(writer is GH_LooseChunk chunk)) return false;
            chunk.SetInt32("ElementCount", Elements.Count);
            for (var i = 0; i < Elements.Count; i++)
            {
                var child = chunk.CreateChunk("Element", i);
                child.SetString("ElementGuid", Elements[i].ElementGuid.ToString());
                if (!Elements[i].Write(child)) return false;
            }
            return true;
        }

        /// <summary>Makes every element again, by its ElementGuid, and lets it read its chunk.</summary>
        public bool Read(GH_IReader reader)
        {
            if (!(reader is GH_LooseChunk chunk)) return false;
            Elements.Clear();
            for (var i = 0; i < chunk.GetInt32("ElementCount"); i++)
            {
                var child = chunk.FindChunk("Element", i);
                var element = GH_FieldElementServer.Create(new Guid(child.GetString("ElementGuid")));
                if (element == null || !element.Read(child)) return false;
                Elements.Add(element);
            }
            return true;
        }
    }

    /// <summary>The field element types of the loaded assemblies, by ElementGuid.</summary>
    internal static class GH_FieldElementServer
    {
        internal static IGH_FieldElement Create(Guid id)
        {
            foreach (var type in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(Types))
            {
                if (type.IsAbstract || type.ContainsGenericParameters || !typeof(IGH_FieldElement).IsAssignableFrom(type)) continue;
                var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                var element = (IGH_FieldElement)(ctor != null ? ctor.Invoke(null) : FormatterServices.GetUninitializedObject(type));
                if (element.ElementGuid == id) return element;
            }
            return null;
        }

        private static IEnumerable<Type> Types(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }
    }
}

namespace Grasshopper.Kernel.Parameters
{
    /// <summary>The field parameter; its internalised fields are written with the document.</summary>
    public partial class Param_Field : GH_HostParam<GH_Field>
    {
        public Param_Field() : base("Field", "Field", "Contains a collection of vector fields", "Params", "Geometry") { }
        public override Guid ComponentGuid => new Guid("42fab0ce-14a2-4a2d-8e81-c93f96fbce8f");

        public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendItem(menu, "Internalise data", (s, e) =>
            {
                RecordUndoEvent("Internalise");
                SetPersistentData(VolatileData.AllData(true).Cast<object>().ToArray());
                RemoveAllSources();
                ExpireSolution(true);
            }, SourceCount > 0);
        }

        public override bool Write(GH_IWriter writer)
        {
            if (!base.Write(writer)) return false;
            var fields = PersistentData.AllData(true).Cast<GH_Field>().ToList();
            writer.SetInt32("FieldCount", fields.Count);
            for (var i = 0; i < fields.Count; i++)
                if (!fields[i].Write(((GH_LooseChunk)writer).CreateChunk("Field", i))) return false;
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            if (!base.Read(reader)) return false;
            if (!reader.ItemExists("FieldCount")) return true;
            var fields = new List<object>();
            for (var i = 0; i < reader.GetInt32("FieldCount"); i++)
            {
                var field = new GH_Field();
                if (!field.Read(((GH_LooseChunk)reader).FindChunk("Field", i))) return false;
                fields.Add(field);
            }
            SetPersistentData(fields.ToArray());
            return true;
        }
    }

    public partial class Param_Vector
    {
        /// <summary>Whether the collected vectors are made unit length.</summary>
        public bool Unitize { get; set; }

        protected override void OnVolatileDataCollected()
        {
            if (!Unitize) return;
            foreach (var branch in m_data.Branches)
                for (var i = 0; i < branch.Count; i++)
                {
                    if (branch[i] == null) continue;
                    var v = branch[i].Value;
                    v.Unitize();
                    branch[i] = new GH_Vector(v);
                }
        }
    }

    public partial class Param_Surface : GH_HostParam<GH_Surface>
    {
        public Param_Surface() : base("Surface", "Srf", "Contains a collection of surfaces", "Params", "Geometry") { }
        public override Guid ComponentGuid => new Guid("290d50dd-1ca0-4c3c-96e9-5ad92fab2a81");
    }
}

namespace GH_IO.Serialization
{
    public partial class GH_LooseChunk
    {
        /// <summary>A child chunk, kept under its name and index.</summary>
        public GH_LooseChunk CreateChunk(string name, int index)
        {
            var chunk = new GH_LooseChunk(name);
            _items[Key("Chunk:" + name, index)] = chunk;
            return chunk;
        }
        public GH_LooseChunk FindChunk(string name, int index) =>
            _items.TryGetValue(Key("Chunk:" + name, index), out var c) ? c as GH_LooseChunk : null;
    }
}

namespace Grasshopper.Kernel
{
    public static partial class GH_Convert
    {
        private static readonly Dictionary<Guid, Rhino.Geometry.GeometryBase> Archived = new Dictionary<Guid, Rhino.Geometry.GeometryBase>();

        /// <summary>Rhino writes the object to an archive. The stand-in keeps a copy in a table of this process and
        /// the bytes name it: enough for copy and paste within one session, not for files.</summary>
        public static byte[] CommonObjectToByteArray(Rhino.Runtime.CommonObject data)
        {
            if (!(data is Rhino.Geometry.GeometryBase geometry)) return null;
            var id = Guid.NewGuid();
            Archived[id] = geometry.Duplicate();
            return id.ToByteArray();
        }

        public static T ByteArrayToCommonObject<T>(byte[] data) where T : Rhino.Runtime.CommonObject =>
            data != null && data.Length == 16 && Archived.TryGetValue(new Guid(data), out var g) ? g.Duplicate() as T : null;
    }
}

namespace Grasshopper.Kernel.Types
{
    public partial class GH_Mesh
    {
        /// <summary>Takes a mesh, or meshes a box or a brep: a quad on the corners of each face, shared corners welded.</summary>
        public override bool CastFrom(object source)
        {
            if (base.CastFrom(source)) return true;
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (source is Box box && box.IsValid) source = Brep.CreateFromBox(box);
            if (!(source is Brep brep)) return false;
            var mesh = new Mesh();
            mesh.Vertices.AddRange(brep.Vertices.Select(v => v.Location));
            foreach (var face in brep.Faces)
            {
                Interval u = face.Domain(0), v = face.Domain(1);
                var corners = new[] { face.PointAt(u.T0, v.T0), face.PointAt(u.T1, v.T0), face.PointAt(u.T1, v.T1), face.PointAt(u.T0, v.T1) }
                    .Select(p => brep.Vertices.FindIndex(x => x.Location.DistanceTo(p) <= Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)).ToArray();
                mesh.Faces.AddFace(corners[0], corners[1], corners[2], corners[3]);
            }
            m_value = mesh;
            return true;
        }
    }
}

namespace SquishyXMorphs
{
    public partial class GH_TwistedBox : IGH_GeometricGoo
    {
        public BoundingBox Boundingbox => new BoundingBox(m_value);

        /// <summary>The box as a mesh: its corners (bottom four, then top four) and six quads.</summary>
        public override bool CastTo<Q>(ref Q target)
        {
            if (typeof(Q) != typeof(Mesh) || m_value == null || m_value.Count != 8) return base.CastTo(ref target);
            var goo = new GH_Mesh();
            if (!goo.CastFrom(new Box(new BoundingBox(m_value)))) return false;
            var mesh = goo.Value;
            for (var i = 0; i < 8; i++) mesh.Vertices[i] = m_value[i];
            target = (Q)(object)mesh;
            return true;
        }
    }
}
