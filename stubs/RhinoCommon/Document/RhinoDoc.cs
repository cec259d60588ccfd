// Stand-in for RhinoCommon, written for Heteroptera: Rhino's document as an in-memory model: its object table
// (added, found, deleted), tolerances and views. A view's capture is a plain renderer stand-in: a blank bitmap
// of the requested size (a renderer is not rebuilt).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;

namespace Rhino
{
    public partial class RhinoDoc
    {
        private RhinoDoc()
        {
            Objects = new ObjectTable(this);
            Views = new ViewTable();
        }

        /// <summary>The document commands and plug-ins work in.</summary>
        public static RhinoDoc ActiveDoc { get; set; } = new RhinoDoc();
        /// <summary>A new empty document with no window.</summary>
        public static RhinoDoc CreateHeadless(string templateFileName) => new RhinoDoc();

        public double ModelAbsoluteTolerance { get; set; } = 0.001;
        public double ModelAngleToleranceRadians { get; set; } = Math.PI / 180;
        public ObjectTable Objects { get; }
        public ViewTable Views { get; }

        /// <summary>The names of the undo records, in the order they were begun.</summary>
        public List<string> UndoRecords { get; } = new List<string>();
        public uint BeginUndoRecord(string description)
        {
            UndoRecords.Add(description);
            return (uint)UndoRecords.Count;
        }
        public bool EndUndoRecord(uint undoRecordSerialNumber) => undoRecordSerialNumber > 0 && undoRecordSerialNumber <= UndoRecords.Count;
    }
}

namespace Rhino.DocObjects
{
    public enum ObjectColorSource { ColorFromLayer, ColorFromObject, ColorFromMaterial, ColorFromParent }

    public partial class ObjectAttributes
    {
        public Color ObjectColor { get; set; } = Color.Black;
        public ObjectColorSource ColorSource { get; set; } = ObjectColorSource.ColorFromLayer;
        public ObjectAttributes Duplicate() => (ObjectAttributes)MemberwiseClone();
    }

    /// <summary>An object of the document: its id, geometry and attributes.</summary>
    public partial class RhinoObject
    {
        internal RhinoObject(Guid id, object geometry, ObjectAttributes attributes)
        {
            Id = id;
            Geometry = geometry;
            Attributes = attributes ?? new ObjectAttributes();
        }
        public Guid Id { get; }
        /// <summary>A GeometryBase, or a Point3d / Line / Circle... as added.</summary>
        public object Geometry { get; internal set; }
        public ObjectAttributes Attributes { get; set; }
        public string TypeName => Geometry is GeometryBase ? Geometry.GetType().Name : Geometry?.GetType().Name ?? "Null";

        public BoundingBox BoundingBox()
        {
            switch (Geometry)
            {
                case Point3d p: return new BoundingBox(new[] { p });
                case GeometryBase g: return g.GetBoundingBox(true);
                default: return Rhino.Geometry.BoundingBox.Empty;
            }
        }
    }
}

namespace Rhino.DocObjects.Tables
{
    public partial class ObjectTable : IEnumerable<RhinoObject>
    {
        private readonly RhinoDoc _doc;
        private readonly List<RhinoObject> _objects = new List<RhinoObject>();
        internal ObjectTable(RhinoDoc doc) { _doc = doc; }
        public RhinoDoc Document => _doc;
        public int Count => _objects.Count;

        private Guid Add(object geometry, ObjectAttributes attributes)
        {
            var o = new RhinoObject(Guid.NewGuid(), geometry, attributes?.Duplicate());
            _objects.Add(o);
            return o.Id;
        }
        public Guid Add(GeometryBase geometry, ObjectAttributes attributes) => Add((object)geometry.Duplicate(), attributes);
        public Guid AddPoint(Point3d point, ObjectAttributes attributes) => Add((object)point, attributes);
        public Guid AddLine(Line line, ObjectAttributes attributes) => Add(new LineCurve(line), attributes);
        public Guid AddCircle(Circle circle, ObjectAttributes attributes) => Add(new ArcCurve(circle), attributes);
        public Guid AddCurve(Curve curve, ObjectAttributes attributes) => Add(curve, attributes);

        public RhinoObject Find(Guid id) => _objects.FirstOrDefault(o => o.Id == id);
        public bool Delete(Guid objectId, bool quiet) => _objects.RemoveAll(o => o.Id == objectId) > 0;

        public IEnumerator<RhinoObject> GetEnumerator() => _objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class ViewTable
    {
        /// <summary>The view with focus: one perspective view here.</summary>
        public RhinoView ActiveView { get; } = new RhinoView();
    }
}

namespace Rhino.Display
{
    public partial class RhinoViewport
    {
        public Size Size { get; set; } = new Size(800, 600);
        public double ScreenPortAspect => (double)Size.Width / Size.Height;
    }

    public partial class RhinoView
    {
        public RhinoViewport ActiveViewport { get; } = new RhinoViewport();

        /// <summary>A bitmap of the requested size: the stand-in has no renderer, so it is blank.</summary>
        public Bitmap CaptureToBitmap(Size size, bool grid, bool worldAxes, bool cplaneAxes)
        {
            var bitmap = new Bitmap(size.Width, size.Height);
            using (var g = Graphics.FromImage(bitmap)) g.Clear(Color.FromArgb(160, 160, 160));
            return bitmap;
        }
    }

    public partial class ViewCaptureSettings
    {
        public ViewCaptureSettings(RhinoView sourceView, Size mediaSize, double dpi)
        {
            View = sourceView;
            MediaSize = mediaSize;
            Resolution = dpi;
        }
        public RhinoView View { get; }
        public Size MediaSize { get; }
        public double Resolution { get; }
    }

    public partial class ViewCapture
    {
        public bool TransparentBackground { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public Bitmap CaptureToBitmap(RhinoView sourceView)
        {
            var bitmap = new Bitmap(Width, Height);
            if (!TransparentBackground)
                using (var g = Graphics.FromImage(bitmap)) g.Clear(Color.FromArgb(160, 160, 160));
            return bitmap;
        }

        /// <summary>An SVG document of the view's size; with no renderer it holds no drawing.</summary>
        public static System.Xml.XmlDocument CaptureToSvg(ViewCaptureSettings settings)
        {
            var xml = new System.Xml.XmlDocument();
            xml.LoadXml($"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{settings.MediaSize.Width}\" height=\"{settings.MediaSize.Height}\"><title>{settings.View.GetType().Name}</title></svg>");
            return xml;
        }
    }
}

namespace Rhino.UI.Controls
{
    /// <summary>Rhino's user interface; nothing of it is called.</summary>
    internal static class Placeholder { }
}
