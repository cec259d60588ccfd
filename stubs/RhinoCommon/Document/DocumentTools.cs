// Stand-in for RhinoCommon, written for Heteroptera: the document's bookkeeping that the Rhino tools rely on:
// layers, groups, fonts and hatch patterns, objects' names and layers, text, text dots and hatches added,
// objects selected and transformed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;

namespace Rhino
{
    public partial class RhinoDoc
    {
        private LayerTable _layers;
        private GroupTable _groups;
        private FontTable _fonts;
        private HatchPatternTable _hatchPatterns;

        public LayerTable Layers => _layers ?? (_layers = new LayerTable());
        public GroupTable Groups => _groups ?? (_groups = new GroupTable(this));
        public FontTable Fonts => _fonts ?? (_fonts = new FontTable());
        public HatchPatternTable HatchPatterns => _hatchPatterns ?? (_hatchPatterns = new HatchPatternTable());
    }
}

namespace Rhino.DocObjects
{
    public enum ObjectPlotColorSource { PlotColorFromLayer, PlotColorFromObject, PlotColorFromDisplay, PlotColorFromParent }

    public partial class ObjectAttributes
    {
        /// <summary>The layer the object is on; a new document's layer 0 is "Default".</summary>
        public int LayerIndex { get; set; }
        public string Name { get; set; }
        public ObjectPlotColorSource PlotColorSource { get; set; } = ObjectPlotColorSource.PlotColorFromLayer;
    }

    public partial class RhinoObject
    {
        /// <summary>Whether the object is selected in the document.</summary>
        internal bool Selected { get; set; }
    }

    /// <summary>A selected object as GetSelectedObjects hands it out: its geometry as a GeometryBase (a point as a Point).</summary>
    public partial class SelectedRhinoObject : RhinoObject
    {
        internal SelectedRhinoObject(RhinoObject o) : base(o.Id, o.Geometry, o.Attributes) { }
        public new GeometryBase Geometry => base.Geometry as GeometryBase ?? new global::Rhino.Geometry.Point((Point3d)base.Geometry);
    }

    /// <summary>A layer: its name and its index in the layer table.</summary>
    public partial class Layer
    {
        public string Name { get; set; }
        public int Index { get; internal set; } = -1;
        public Color Color { get; set; } = Color.Black;

        /// <summary>A layer name: not empty, no leading or trailing blanks, no control characters.</summary>
        public static bool IsValidName(string name) =>
            !string.IsNullOrWhiteSpace(name) && name.Trim() == name && !name.Any(char.IsControl);
    }

    /// <summary>A font of the document's font table.</summary>
    public partial class Font
    {
        public Font(string familyName) { FaceName = familyName; }
        public string FaceName { get; }
        public bool Bold { get; internal set; }
        public bool Italic { get; internal set; }
        public string FamilyPlusFaceName => FaceName + (Bold ? " Bold" : "") + (Italic ? " Italic" : "") + (Bold || Italic ? "" : " Regular");
    }

    public enum HatchPatternFillType { Solid, Lines }

    /// <summary>A hatch pattern: a solid fill, or families of parallel lines (angle in radians, spacing).</summary>
    public partial class HatchPattern
    {
        internal HatchPattern(string name, params double[] angleAndSpacing)
        {
            Name = name;
            FillType = angleAndSpacing.Length == 0 ? HatchPatternFillType.Solid : HatchPatternFillType.Lines;
            for (var i = 0; i + 1 < angleAndSpacing.Length; i += 2)
                Lines.Add(new KeyValuePair<double, double>(angleAndSpacing[i], angleAndSpacing[i + 1]));
        }
        public string Name { get; }
        public HatchPatternFillType FillType { get; }
        internal List<KeyValuePair<double, double>> Lines { get; } = new List<KeyValuePair<double, double>>();
    }
}

namespace Rhino.DocObjects.Tables
{
    public partial class ObjectTable
    {
        public Guid AddCurve(Curve curve) => AddCurve(curve, null);
        public Guid AddText(TextEntity text) => AddText(text, null);
        public Guid AddText(TextEntity text, ObjectAttributes attributes) => Add(text, attributes);
        public Guid AddTextDot(string text, Point3d location, ObjectAttributes attributes) => Add(new TextDot(text, location), attributes);
        public Guid AddHatch(Hatch hatch) => AddHatch(hatch, null);
        public Guid AddHatch(Hatch hatch, ObjectAttributes attributes) => Add(hatch, attributes);

        /// <summary>Selects the object; false if the document has no such object.</summary>
        public bool Select(Guid objectId)
        {
            var o = Find(objectId);
            // Any object that is found gets selected here, unlike RhinoCommon, which will not
            // select a locked or hidden object.
            if (o == null) return false;
            o.Selected = true;
            return true;
        }

        /// <summary>The selected objects, in the order they were added.</summary>
        public IEnumerable<SelectedRhinoObject> GetSelectedObjects(bool includeLights, bool includeGrips) =>
            _objects.Where(o => o.Selected).Select(o => new SelectedRhinoObject(o)).ToList();

        /// <summary>Transforms the object's geometry. With deleteOriginal the object keeps its id, else a transformed
        /// copy is added. Guid.Empty if there is no such object.</summary>
        public Guid Transform(Guid objectId, Transform xform, bool deleteOriginal)
        {
            var o = Find(objectId);
            if (o == null) return Guid.Empty;
            object geometry = o.Geometry is GeometryBase g ? g.Duplicate() : o.Geometry;
            if (geometry is GeometryBase moved) moved.Transform(xform);
            else if (geometry is Point3d p) geometry = xform * p;
            if (!deleteOriginal) return Add(geometry, o.Attributes);
            o.Geometry = geometry;
            return o.Id;
        }
    }

    public partial class LayerTable : IEnumerable<Layer>
    {
        private readonly List<Layer> _layers = new List<Layer>();
        internal LayerTable() { Add(new Layer { Name = "Default" }); }

        public int Count => _layers.Count;
        public Layer this[int index] => _layers[index];

        /// <summary>The index of the layer with that name (case ignored), or -1.</summary>
        public int Find(string layerName, bool ignoreDeletedLayers) =>
            _layers.FindIndex(l => string.Equals(l.Name, layerName, StringComparison.OrdinalIgnoreCase));
        public Layer FindName(string layerName)
        {
            var index = Find(layerName, true);
            return index < 0 ? null : _layers[index];
        }

        /// <summary>Adds the layer; -1 if its name is not valid or is taken.</summary>
        public int Add(Layer layer)
        {
            if (!Layer.IsValidName(layer.Name) || Find(layer.Name, true) >= 0) return -1;
            layer.Index = _layers.Count;
            _layers.Add(layer);
            return layer.Index;
        }

        public IEnumerator<Layer> GetEnumerator() => _layers.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The document's groups: each an optional name and the ids of its objects.</summary>
    public partial class GroupTable
    {
        private readonly RhinoDoc _doc;
        private readonly List<string> _names = new List<string>();
        private readonly List<List<Guid>> _members = new List<List<Guid>>();
        internal GroupTable(RhinoDoc doc) { _doc = doc; }

        public int Count => _names.Count;

        /// <summary>A new empty group; -1 if the name is taken.</summary>
        public int Add(string groupName)
        {
            if (groupName != null && _names.Contains(groupName)) return -1;
            _names.Add(groupName);
            _members.Add(new List<Guid>());
            return _names.Count - 1;
        }
        public int Add(IEnumerable<Guid> objectIds) => Add(null, objectIds);
        public int Add(string groupName, IEnumerable<Guid> objectIds)
        {
            var index = Add(groupName);
            if (index >= 0) AddToGroup(index, objectIds);
            return index;
        }

        /// <summary>Adds the document's objects with these ids to the group; false for a group that doesn't exist.</summary>
        public bool AddToGroup(int groupIndex, IEnumerable<Guid> objectIds)
        {
            if (groupIndex < 0 || groupIndex >= _members.Count) return false;
            foreach (var id in objectIds)
                if (_doc.Objects.Find(id) != null && !_members[groupIndex].Contains(id)) _members[groupIndex].Add(id);
            return true;
        }

        public int Find(string groupName) => groupName == null ? -1 : _names.IndexOf(groupName);
        /// <summary>The names of the named groups.</summary>
        public string[] GroupNames(bool ignoreDeletedGroups) => _names.Where(n => n != null).ToArray();
        public string GroupName(int groupIndex) => _names[groupIndex];
        /// <summary>The objects of the group that are still in the document.</summary>
        public RhinoObject[] GroupMembers(int groupIndex) =>
            _members[groupIndex].Select(_doc.Objects.Find).Where(o => o != null).ToArray();
    }

    public partial class FontTable
    {
        private readonly List<Font> _fonts = new List<Font>();
        internal FontTable() { FindOrCreate("Arial", false, false); }

        public int Count => _fonts.Count;
        public Font this[int index] => _fonts[index];

        /// <summary>The index of the font with that face and style, added if the table has none.</summary>
        public int FindOrCreate(string face, bool bold, bool italic)
        {
            var index = _fonts.FindIndex(f => f.FaceName == face && f.Bold == bold && f.Italic == italic);
            if (index >= 0) return index;
            _fonts.Add(new Font(face) { Bold = bold, Italic = italic });
            return _fonts.Count - 1;
        }
    }

    /// <summary>The document's hatch patterns: a solid fill and line patterns of unit spacing.</summary>
    public partial class HatchPatternTable : IEnumerable<HatchPattern>
    {
        private readonly List<HatchPattern> _patterns = new List<HatchPattern>
        {
            new HatchPattern("Solid"),
            new HatchPattern("Hatch1", Math.PI / 4, 1),
            new HatchPattern("Hatch2", Math.PI / 4, 1, -Math.PI / 4, 1),
            new HatchPattern("Grid", 0, 1, Math.PI / 2, 1),
        };
        internal HatchPatternTable() { }

        public HatchPattern this[int index] => _patterns[index];

        public IEnumerator<HatchPattern> GetEnumerator() => _patterns.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Rhino.Commands
{
    /// <summary>Rhino's command base class; the plug-in only names it in a using alias.</summary>
    public abstract partial class Command { }
}
