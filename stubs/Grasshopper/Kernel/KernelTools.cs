// Stand-in for Grasshopper, written for Heteroptera: what the Rhino tools rely on: baking goo and components
// into the Rhino document, Guid data, inputs read by name, menu text boxes and digit scrollers, the document
// server and the gene pool that Galapagos edits, found by the component server like Grasshopper's own objects.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    /// <summary>Data that can add itself to the Rhino document.</summary>
    public interface IGH_BakeAwareData
    {
        bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid);
    }

    public abstract partial class GH_Component
    {
        public virtual void BakeGeometry(RhinoDoc doc, List<Guid> obj_ids) => BakeGeometry(doc, null, obj_ids);

        /// <summary>Bakes the geometry of every output.</summary>
        public virtual void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
        {
            foreach (var output in Params.Output)
                foreach (var goo in output.VolatileData.AllData(true))
                    if (goo is IGH_BakeAwareData data && data.BakeGeometry(doc, att, out var id)) obj_ids.Add(id);
        }
    }

    public abstract partial class GH_Component
    {
        public partial class GH_OutputParamManager
        {
            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access = GH_ParamAccess.item) =>
                Add(new Parameters.Param_String(), name, nickname, description, access);
        }
    }

    public abstract partial class GH_DocumentObject
    {
        /// <summary>Grasshopper caches icons; the stand-in reads Icon each time, so there is nothing to drop.</summary>
        public void DestroyIconCache() { }

        public static ToolStripMenuItem Menu_AppendItem(ToolStrip menu, string text, EventHandler click, Image icon, bool enabled, bool @checked)
        {
            var item = Menu_AppendItem(menu, text, click, enabled, @checked);
            item.Image = icon;
            return item;
        }

        /// <summary>A text box in the menu, holding the text; its key presses go to the handler.</summary>
        public static GH_MenuTextBox Menu_AppendTextItem(ToolStripDropDown menu, string text, GH_MenuTextBox.KeyDownEventHandler keydown,
            GH_MenuTextBox.TextChangedEventHandler textchanged, bool enabled) =>
            new GH_MenuTextBox(menu, text, keydown, textchanged) { Enabled = enabled };

        /// <summary>A number box in the menu, between minimum and maximum.</summary>
        public static ToolStripControlHost Menu_AppendDigitScrollerItem(ToolStripDropDown menu, decimal minimum, decimal maximum, decimal value, int decimals)
        {
            var box = new NumericUpDown { Minimum = minimum, Maximum = maximum, Value = value, DecimalPlaces = decimals };
            var host = new ToolStripControlHost(box);
            menu.Items.Add(host);
            return host;
        }
    }

    public partial class GH_Document
    {
        /// <summary>The colour of selected objects' previews.</summary>
        public Color PreviewColourSelected { get; set; } = Color.FromArgb(60, 180, 40);
        public event EventHandler<GH_DocObjectEventArgs> ObjectsDeleted;
    }

    public partial class GH_DocObjectEventArgs : EventArgs
    {
        public GH_DocObjectEventArgs(GH_Document document, IEnumerable<IGH_DocumentObject> objects)
        {
            Document = document;
            Objects = objects.ToList();
        }
        public GH_Document Document { get; }
        public List<IGH_DocumentObject> Objects { get; }
    }

    /// <summary>The open Grasshopper documents.</summary>
    public partial class GH_DocumentServer
    {
        public delegate void DocumentRemovedEventHandler(GH_DocumentServer sender, GH_Document doc);
        public event DocumentRemovedEventHandler DocumentRemoved;
    }

    public partial class GH_ComponentServer
    {
        /// <summary>One of Grasshopper's own objects, found like a plug-in's.</summary>
        internal void AddObject(Type type) => _objects[((IGH_DocumentObject)Activator.CreateInstance(type)).ComponentGuid] = type;
    }

    internal partial class GH_DataAccess
    {
        internal GH_Component Component => _component;
    }

    public static partial class GH_DataAccessExtensions
    {
        /// <summary>Reads the input with that name.</summary>
        public static bool GetData<T>(this IGH_DataAccess access, string name, ref T destination)
        {
            var inputs = ((GH_DataAccess)access).Component.Params.Input;
            var index = inputs.FindIndex(p => p.Name == name);
            return index >= 0 && access.GetData(index, ref destination);
        }
    }

    public static partial class GH_Convert
    {
        /// <summary>Geometry goo for a value: the geometry of the Rhino object a Guid names, a point object as a point.</summary>
        public static IGH_GeometricGoo ToGeometricGoo(object data)
        {
            if (data is IGH_Goo goo) data = goo.ScriptVariable();
            if (data is Guid id) data = RhinoDoc.ActiveDoc.Objects.Find(id)?.Geometry;
            if (data is Rhino.Geometry.Point point) data = point.Location;
            return ToGoo(data) as IGH_GeometricGoo;
        }
    }
}

namespace Grasshopper.Kernel.Data
{
    public partial class GH_Structure<T>
    {
        /// <summary>Appends to the last branch, or to {0} when there is none.</summary>
        public void Append(T data) => Append(data, PathCount == 0 ? new GH_Path(0) : Paths[PathCount - 1]);
    }
}

namespace Grasshopper.Kernel.Types
{
    public abstract partial class GH_GeometricGoo<T> : IGH_BakeAwareData
    {
        /// <summary>Adds the geometry to the document (a box as a brep, a rectangle as a polyline); false when it is
        /// no geometry the document keeps.</summary>
        public bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, ref Guid obj_guid) =>
            GH_ObjectWrapper.Bake(m_value is Box b ? Brep.CreateFromBox(b) : (object)m_value, doc, att, ref obj_guid);
        bool IGH_BakeAwareData.BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
        {
            obj_guid = Guid.Empty;
            return BakeGeometry(doc, att, ref obj_guid);
        }
    }

    public static partial class GH_GooExtensions
    {
        /// <summary>A goo's CastTo with an out argument, as IGH_Goo offers it.</summary>
        public static bool CastTo<Q>(this IGH_Goo goo, out Q target) => goo.CastTo(out target);
    }

    public partial class GH_Guid : GH_Goo<Guid>
    {
        public GH_Guid() { }
        public GH_Guid(Guid value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Guid";
        public override string TypeDescription => "A globally unique identifier";
        public override IGH_Goo Duplicate() => new GH_Guid(m_value);
        public override bool CastFrom(object source)
        {
            if (base.CastFrom(source)) return true;
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (!(source is string s) || !Guid.TryParse(s, out var id)) return false;
            m_value = id;
            return true;
        }
    }

    public partial class GH_Transform
    {
        /// <summary>A transform, or a vector (or a point taken as one) as the translation by it.</summary>
        public override bool CastFrom(object source)
        {
            if (base.CastFrom(source)) return true;
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (source is Point3d p) source = new Vector3d(p);
            if (!(source is Vector3d v)) return false;
            m_value = Transform.Translation(v);
            return true;
        }
    }
}

namespace Grasshopper.Kernel.Parameters
{
    public partial class Param_Guid : GH_HostParam<GH_Guid>
    {
        public Param_Guid() : base("Guid", "ID", "Contains a collection of Guids", "Params", "Primitive") { }
        public override Guid ComponentGuid => new Guid("5d2a5b8c-4a3e-4f0e-9c61-7a2f0d9e3b14");
    }
}

namespace Grasshopper.Kernel.Special
{
    /// <summary>
    /// A Galapagos gene pool: Count genes between Minimum and Maximum, rounded to Decimals; its output is the genes.
    /// Each gene keeps its place in the range, so a new range moves the genes with it; new genes start in the middle.
    /// </summary>
    public partial class GalapagosGenePoolList : GH_Param<GH_Number>
    {
        private readonly List<double> _genes = Enumerable.Repeat(0.5, 10).ToList();
        private readonly Random _random = new Random(1);
        private int _decimals = 2;

        public GalapagosGenePoolList() : base("Gene Pool", "Genome", "A list of genes for Galapagos", "Params", "Special", GH_ParamAccess.list) { }
        public override Guid ComponentGuid => new Guid("21553c44-ea62-475e-a8bb-62b2a3ee5ca5");

        public int Count
        {
            get => _genes.Count;
            set
            {
                if (value < _genes.Count) _genes.RemoveRange(Math.Max(0, value), _genes.Count - Math.Max(0, value));
                while (_genes.Count < value) _genes.Add(0.5);
            }
        }
        public int Decimals { get => _decimals; set => _decimals = Math.Max(0, Math.Min(15, value)); }
        public double Minimum { get; set; }
        public double Maximum { get; set; } = 1;

        /// <summary>Moves every gene by a random part of amount times the range, keeping it in the range.</summary>
        public void Randomize(double amount)
        {
            for (var i = 0; i < _genes.Count; i++)
                _genes[i] = Math.Max(0, Math.Min(1, _genes[i] + (2 * _random.NextDouble() - 1) * amount));
        }

        protected override void CollectPersistentData()
        {
            foreach (var g in _genes) m_data.Append(new GH_Number(Math.Round(Minimum + g * (Maximum - Minimum), _decimals)), new GH_Path(0));
        }
    }
}

namespace Grasshopper.Kernel.Geometry.SpatialTrees
{
    /// <summary>Grasshopper's spatial trees; nothing of them is called.</summary>
    internal static class Placeholder { }
}

namespace Grasshopper
{
    public static partial class Instances
    {
        static Instances() { ComponentServer.AddObject(typeof(Kernel.Special.GalapagosGenePoolList)); }
        public static Kernel.GH_DocumentServer DocumentServer { get; } = new Kernel.GH_DocumentServer();
    }

    /// <summary>Reflection helpers: set a property or call a method by name.</summary>
    public static partial class Utility
    {
        /// <summary>Sets the named property, the value converted to its type; false if there is no such property.</summary>
        public static bool InvokeSetter(object target, string propertyName, object value)
        {
            var property = target?.GetType().GetProperty(propertyName);
            if (property == null || !property.CanWrite) return false;
            property.SetValue(target, Convert.ChangeType(value, property.PropertyType));
            return true;
        }

        /// <summary>Calls the named method with the arguments; null if there is no such method.</summary>
        public static object InvokeMethod(object target, string methodName, params object[] arguments) =>
            target?.GetType().GetMethod(methodName)?.Invoke(target, arguments);
    }
}
