/*
 * Places a network's nodes evenly around a circle and joins each connection with an arc that
 * leaves its first node toward the centre. SolveInstance fills fields with node planes, tag
 * planes, arcs and curves, and the viewport preview, BakeGeometry and the tag-only bake all read
 * those fields, so they reflect the last solve. Each arc is also scaled into canvas coordinates,
 * and shallow ones go to Straights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using netUtils;
using Rhino.Geometry;
using Rhino;
using Rhino.DocObjects;
using Grasshopper.Kernel.Types;

namespace Heteroptera
{
    public class Topologymap : GH_Component
    {
        /// <summary>
        /// One plane per node, with its origin on the circle and its X axis pointing away from the
        /// centre; topology indices address this list.
        /// </summary>
        List<Plane> planes = new List<Plane>();
        Dictionary<netCore.TCon, Arc> _arcs;
        Circle _circle;

        List<Curve> _curves;
        bool _enableOut;
        bool _hascircle;
        bool _hastag;

        List<Plane> _tagPlanes;
        List<Point3d> _nodes;
        List<string> _tags;

        public List<CanvasArc> CanvasArcs;
        List<netCore.TCon> connections;
        public double DiagramSize;

        public int NodeCount;
        public double Size;
        public List<netCore.TCon> Straights;
        public static double Pi = Math.PI;
        public Topologymap() : base("Topology Graph Display", "TopoDisp",
            "Display a network connection topology", Properties.Resources.HeteroTitle, Properties.Resources.NetSub)
        {
        }

        protected override Bitmap Icon => Properties.Resources.topodisp;

        public bool EnableOutputs
        {
            get => _enableOut;
            // Records an undo step, persists the flag as a stored value that BeforeSolveInstance
            // reads back, and forces a fresh solution.
            set
            {
                RecordUndoEvent("Enable Out");
                _enableOut = value;
                SetValue("EnableOut", _enableOut);
                ExpireSolution(true);
            }
        }

        public override Guid ComponentGuid => new Guid("{e5c0836b-4b6c-4bba-96d7-b116925ce07e}");

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendItem(menu, "Enable Outputs", Menu_EnableOutputsClicked, true, EnableOutputs);
            Menu_AppendItem(menu, "Bake only Items", BakeTexts);
        }

        void BakeTexts(object sender, EventArgs e)
        {
            TextBaker();
        }

        void Menu_EnableOutputsClicked(object sender, EventArgs e)
        {
            EnableOutputs = !EnableOutputs;
        }

        public override void CreateAttributes()
        {
            m_attributes = new AttTopomap(this);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("P.Topo", "", "Point Topology", GH_ParamAccess.tree);
            pManager.AddCircleParameter("Circle", "", "Circle to map into ", GH_ParamAccess.item);
            var sizeIndex = pManager.AddNumberParameter("T.Size", "", "Text Size", GH_ParamAccess.item);
            var tagIndex = pManager.AddTextParameter("TagList", "", "Optional Text list", GH_ParamAccess.list);
            pManager[1].Optional = true;
            pManager[sizeIndex].Optional = true;
            pManager[tagIndex].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("BackNodes", "", "", GH_ParamAccess.list);
            pManager.AddCurveParameter("Curves", "", "", GH_ParamAccess.list);
            pManager.AddIntegerParameter("C.Topo", "", netCore.CtDef, GH_ParamAccess.tree);
        }

        protected override void BeforeSolveInstance()
        {
            _enableOut = GetValue("EnableOut", false);
            _arcs = new Dictionary<netCore.TCon, Arc>();

            _nodes = new List<Point3d>();
            _tagPlanes = new List<Plane>();
            _tags = new List<string>();
            DiagramSize = 100.0;
            CanvasArcs = new List<CanvasArc>();
            Straights = new List<netCore.TCon>();
            planes = new List<Plane>();
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Integer> ptopo;
            DA.GetDataTree(0, out ptopo);
            // NodeCount is the count P2P returns; connection endpoints later index planes, so they
            // must lie below it.
            var topology = ptopo.P2P();
            NodeCount = topology.Count;
            planes = new List<Plane>();
            _tagPlanes = new List<Plane>();
            _tags = new List<string>();

            _circle = new Circle(Plane.WorldXY, 5);
            // Without a circle input, the default radius-5 circle at the origin still drives the
            // layout, but _hascircle stays false and preview and baking stop early.
            _hascircle = DA.GetData(1, ref _circle);
            var tsize = 1.0;
            DA.GetData(2, ref tsize);
            _hastag = DA.GetDataList(3, _tags);
            // Extra tags are dropped, so _tags never outgrows _tagPlanes and the tag loops can
            // index both with one counter.
            _tags = _tags.Take(NodeCount).ToList();
            // Example: a radius-5 circle (diameter 10), 8 nodes and T.Size 1 give a Size of 1.25.
            Size = _circle.Diameter / NodeCount * tsize;
            var fullTurn = 2 * Math.PI;
            var step = fullTurn / NodeCount;

            for (var i = 0; i < NodeCount; i++)
            {
                // Only the circle's centre and radius are used, so the nodes always sit in a plane
                // parallel to world XY. With 4 nodes, radius 5 and the centre at the origin, node
                // 1 turns 90° and lands at (0, 5, 0).
                var angle = i * step;
                var plane = Plane.WorldXY;
                plane.Rotate(angle, plane.Normal);
                plane.Translate(plane.XAxis * _circle.Radius);
                plane.Origin += _circle.Center;
                // Plane is a struct, so the list keeps this node plane and the tag offsets below
                // change only the local copy.
                planes.Add(plane);
                var tag = _tags.Count > i ? _tags[i] : i.ToString();
                var box = new Rhino.Display.Text3d(tag, Plane.WorldXY, Size).BoundingBox;
                var width = box.Diagonal.X;
                var halfHeight = box.Diagonal.Y / 2;
                Vector3d vec;
                // On the right half, text starts 2·Size past the node and drops half its height to
                // centre on the radial line.
                if (plane.XAxis.X > 0)
                    vec = plane.XAxis * Size * 2 - plane.YAxis * halfHeight;
                else
                {
                    // On the left half, turning the plane 180° keeps the text reading left to
                    // right. Pushing it out by the gap plus the text width puts its end, not its
                    // start, 2·Size from the node.
                    plane.Rotate(Math.PI, plane.Normal);
                    vec = -plane.YAxis * halfHeight - plane.XAxis * (Size * 2 + width);
                }
                plane.Translate(vec);
                _tagPlanes.Add(plane);
            }

            _nodes = planes.Select(i => i.Origin).ToList();
            connections = topology.P2C();
            _arcs = connections.ToDictionary(i => i, i => Arcer(planes[i.A], planes[i.B]));
            _curves = _arcs.Select(ArcToCurve).ToList();
            // The canvas diagram size grows with the square root of the node count: 16 nodes give
            // 40·4 = 160.
            DiagramSize = 40.0f * (float)Math.Sqrt(NodeCount);
            foreach (var con in _arcs.Keys)
            {
                var arc = _arcs[con];
                var canvasArc = new CanvasArc(arc, _circle, DiagramSize);
                // Arcs sweeping 10 degrees or less go to Straights. Both lists only grow here and
                // are cleared in BeforeSolveInstance, so they collect every iteration of one
                // solution.
                if (canvasArc.Sweep > 10) CanvasArcs.Add(canvasArc);
                else Straights.Add(con);
            }

            DA.SetDataList(0, planes);
            DA.SetDataList(1, _curves);
            if (DA.Iteration == 0) DA.SetDataTree(2, connections.Treemaker());
        }

        /// <summary>
        /// Picks one endpoint angle: the larger when the two lie within 180° of each other, the
        /// smaller when the gap exceeds 180°. For example, s 30 and e 90 give 90, while s 170 and e
        /// -170 wrap and give -170, which becomes 190.
        /// </summary>
        static double StartAngle(Arc arc)
        {
            var sv = arc.StartPoint - arc.Center;
            var ev = arc.EndPoint - arc.Center;
            var s = Deg(Math.Atan2(sv.Y, sv.X));
            var e = Deg(Math.Atan2(ev.Y, ev.X));
            var wraps = Math.Abs(s - e) > 180;
            return PositiveDegrees(!wraps ^ s > e ? e : s);
        }

        static double PositiveDegrees(double d)
        {
            // Negative angles move up by 360, so -90 becomes 270.
            return d < 0 ? 360 + d : d;
        }

        static readonly double DegreesPerRadian = 180 / Math.PI;

        private static double Deg(double r)
        {
            // Rounds to a tenth of a degree, so 1 radian gives 57.3.
            return Math.Round(r * DegreesPerRadian * 10.0) / 10.0;
        }

        public static int Layerindex(string layerName, RhinoDoc doc)
        {
            var index = doc.Layers.FindName(layerName)?.Index ?? -1;
            if (index >= 0) return index;
            var layer = new Layer {Name = layerName};
            return doc.Layers.Add(layer);
        }

        Curve ArcToCurve(KeyValuePair<netCore.TCon, Arc> a)
        {
            // Invalid arcs fall back to a straight line, for example between diametrically
            // opposite nodes, where the inward start tangent runs along the chord.
            return a.Value.IsValid
                ? a.Value.ToNurbsCurve()
                : new Line(planes[a.Key.A].Origin, planes[a.Key.B].Origin).ToNurbsCurve();
        }

        /// <summary>
        /// The colour applies only to a newly created layer; an existing layer keeps its own
        /// colour.
        /// </summary>
        public static int Layerindex(string layerName, Color color, RhinoDoc doc)
        {
            var index = doc.Layers.FindName(layerName)?.Index ?? -1;
            if (index >= 0) return index;
            var layer = new Layer {Name = layerName, Color = color};
            return doc.Layers.Add(layer);
        }

        public override void BakeGeometry(RhinoDoc doc, List<Guid> objIds)
        {
            if (!_hascircle) return;

            var lattr = new ObjectAttributes
            {
                LayerIndex = Layerindex("T-Connections", Color.DarkSlateGray, doc)
            };

            foreach (var item in _curves)
            {
                var guid = Guid.Empty;
                new GH_Curve(item).BakeGeometry(doc, lattr, ref guid);
                objIds.Add(guid);
            }

            var circle = Guid.Empty;
            // The colour is set after the curves are baked, so only the circle gets the object
            // colour.
            lattr.ColorSource = ObjectColorSource.ColorFromObject;
            lattr.ObjectColor = Color.CornflowerBlue;
            new GH_Circle(_circle).BakeGeometry(doc, lattr, ref circle);
            objIds.Add(circle);

            var dotatt = new ObjectAttributes
            {
                LayerIndex = Layerindex("T-Dot", Color.Goldenrod, doc)
            };

            var cirAtt = new ObjectAttributes
            {
                LayerIndex = Layerindex("T-BackNodes", Color.Bisque, doc)
            };
            objIds.AddRange(_nodes.Select((t, i) => doc.Objects.AddTextDot(i.ToString(), t, dotatt)));
            objIds.AddRange(_nodes.Select(p => doc.Objects.AddCircle(new Circle(p, Size / 2), cirAtt)));

            if (!_hastag) return;

            var textatt = new ObjectAttributes
            {
                LayerIndex = Layerindex("T-Tag", Color.DarkSlateGray, doc)
            };

            objIds.AddRange(from t in _tags.Select((t, i) => new {t, i})
                let tag = new Rhino.Display.Text3d(t.t, _tagPlanes[t.i], Size)
                select doc.Objects.AddText(tag, textatt));
        }

        void TextBaker()
        {
            // Bakes the tags from the last solve into the active document without the circle check
            // that BakeGeometry makes; the created ids are not collected.
            var doc = RhinoDoc.ActiveDoc;
            var textatt = new ObjectAttributes
            {
                LayerIndex = Layerindex("T-Tag", Color.DarkSlateGray, doc)
            };

            for (var t = 0; t < _tags.Count; t++)
            {
                var tag = new Rhino.Display.Text3d(_tags[t], _tagPlanes[t], Size);
                doc.Objects.AddText(tag, textatt);
            }

            textatt.Dispose();
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            if (Locked) return;
            if (!_hascircle) return;

            args.Display.DisplayPipelineAttributes.CurveThickness = 4;
            foreach (var item in _curves) args.Display.DrawCurve(item, Color.DarkSlateGray);

            for (var i = 0; i < _nodes.Count; i++)
                args.Display.DrawDot(_nodes[i], i.ToString(), Color.Goldenrod, Color.Black);

            if (!_hastag) return;
            for (var i = 0; i < _tags.Count; i++)
                args.Display.Draw3dText(_tags[i], Color.DarkSlateGray, _tagPlanes[i], Size, "Arial");
        }

        Arc Arcer(Plane a, Plane b)
        {
            // The arc leaves node A along the inward radial direction, so it bends toward the
            // circle's centre before reaching node B.
            return new Arc(a.Origin, -a.XAxis, b.Origin);
        }

        public struct CanvasArc
        {
            public float Start;
            public float Sweep;
            public RectangleF Rect;

            double Ang(Vector3d v)
            {
                var t = Math.Atan2(v.Y, v.X) * 180 / Pi;
                if (t < 0) t += 180;
                return t;
            }

            public CanvasArc(Arc a, Circle c, double size)
            {
                // Start negates the rounded start angle and Rect negates Y, so both mirror the
                // world layout for the canvas.
                Start = -(float) StartAngle(a);
                Sweep = (float) a.AngleDegrees;

                // The translation runs first and moves the circle centre to the origin; the scale
                // then maps the radius to size/2, so radius 5 and size 160 give a factor of 16.
                var xform = Transform.Scale(Point3d.Origin, 1 / c.Radius * size / 2)
                          * Transform.Translation(-(Vector3d) c.Center);

                // Arc is a struct, so this moves only the parameter copy, not the arc stored in
                // _arcs.
                a.Transform(xform);

                // The rectangle bounds the arc's whole circle, not just the arc.
                var box = new Circle(a).BoundingBox;

                Rect = new RectangleF((float) box.Min.X, -(float) box.Max.Y, (float) box.Diagonal.X, (float) box.Diagonal.Y);
            }
        }
    }
}
