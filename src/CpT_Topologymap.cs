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
        List<Plane> plnas = new List<Plane>();
        Dictionary<netCore.TCon, Arc> _arcdic;
        Circle _c;

        List<Curve> _Curvelist;
        bool _eo;
        bool _hascircle;
        bool _hastag;

        List<Plane> _locs;
        List<Point3d> _nodes;
        List<string> _tags;

        public List<Garc> Garclist;
        List<netCore.TCon> allcons;
        public double Forsize;

        public int Nn;
        public double Size;
        public List<netCore.TCon> Straits;
        public static double Pi = Math.PI;
        public Topologymap() : base("Topology Graph Display", "TopoDisp",
            "Display a network connection topology", Properties.Resources.HeteroTitle, Properties.Resources.NetSub)
        {
        }

        protected override Bitmap Icon => Properties.Resources.topodisp;

        public bool EO
        {
            get => _eo;
            set
            {
                RecordUndoEvent("Enable Out");
                _eo = value;
                SetValue("EnableOut", _eo);
                ExpireSolution(true);
            }
        }

        public override Guid ComponentGuid => new Guid("{e5c0836b-4b6c-4bba-96d7-b116925ce07e}");

        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            Menu_AppendItem(menu, "Enable Outputs", enableout, true, EO);
            Menu_AppendItem(menu, "Bake only Items", BakeTexts);
        }

        void BakeTexts(object sender, EventArgs e)
        {
            TextBaker();
        }

        void enableout(object sender, EventArgs e)
        {
            EO = !EO;
        }

        public override void CreateAttributes()
        {
            m_attributes = new AttTopomap(this);
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("P.Topo", "", "Point Topology", GH_ParamAccess.tree);
            pManager.AddCircleParameter("Circle", "", "Circle to map into ", GH_ParamAccess.item);
            var k = pManager.AddNumberParameter("T.Size", "", "Text Size", GH_ParamAccess.item);
            var ø = pManager.AddTextParameter("TagList", "", "Optional Text list", GH_ParamAccess.list);
            pManager[1].Optional = true;
            pManager[k].Optional = true;
            pManager[ø].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddPlaneParameter("BackNodes", "", "", GH_ParamAccess.list);
            pManager.AddCurveParameter("Curves", "", "", GH_ParamAccess.list);
            pManager.AddIntegerParameter("C.Topo", "", netCore.CtDef, GH_ParamAccess.tree);
        }

        protected override void BeforeSolveInstance()
        {
            _eo = GetValue("EnableOut", false);
            _arcdic = new Dictionary<netCore.TCon, Arc>();

            _nodes = new List<Point3d>();
            _locs = new List<Plane>();
            _tags = new List<string>();
            Forsize = 100.0;
            Garclist = new List<Garc>();
            Straits = new List<netCore.TCon>();
            plnas = new List<Plane>();
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Integer> tr;
            DA.GetDataTree(0, out tr);
            var vvh = tr.P2P();
            Nn = vvh.Count;
            plnas = new List<Plane>();
            _locs = new List<Plane>();
            _tags = new List<string>();

            _c = new Circle(Plane.WorldXY, 5);
            _hascircle = DA.GetData(1, ref _c);
            var tsize = 1.0;
            DA.GetData(2, ref tsize);
            _hastag = DA.GetDataList(3, _tags);
            _tags = _tags.Take(Nn).ToList();
            Size = _c.Diameter / Nn * tsize;
            var nzen = 2 * Math.PI;
            var neach = nzen / Nn;

            for (var ion = 0; ion < Nn; ion++)
            {
                var cang = ion * neach;
                var cpln = Plane.WorldXY;
                cpln.Rotate(cang, cpln.Normal);
                cpln.Translate(cpln.XAxis * _c.Radius);
                cpln.Origin += _c.Center;
                plnas.Add(cpln);
                var tag = _tags.Count > ion ? _tags[ion] : ion.ToString();
                var bbb = new Rhino.Display.Text3d(tag, Plane.WorldXY, Size).BoundingBox;
                var xl = bbb.Diagonal.X;
                var yl = bbb.Diagonal.Y / 2;
                Vector3d vec;
                if (cpln.XAxis.X > 0)
                    vec = cpln.XAxis * Size * 2 - cpln.YAxis * yl;
                else
                {
                    cpln.Rotate(Math.PI, cpln.Normal);
                    vec = -cpln.YAxis * yl - cpln.XAxis * (Size * 2 + xl);
                }
                cpln.Translate(vec);
                _locs.Add(cpln);
            }

            _nodes = plnas.Select(i => i.Origin).ToList();
            allcons = vvh.P2C();
            _arcdic = allcons.ToDictionary(i => i, i => Arcer(plnas[i.A], plnas[i.B]));
            _Curvelist = _arcdic.Select(Arc2Cruve).ToList();
            Forsize = 40.0f * (float)Math.Sqrt(Nn);
            foreach (var ccs in _arcdic.Keys)
            {
                var cva = _arcdic[ccs];
                var ggg = new Garc(cva, _c, Forsize);
                if (ggg.Sweep > 10) Garclist.Add(ggg);
                else Straits.Add(ccs);
            }

            DA.SetDataList(0, plnas);
            DA.SetDataList(1, _Curvelist);
            if (DA.Iteration == 0) DA.SetDataTree(2, allcons.Treemaker());
        }

        static double Bang(Arc arc)
        {
            var sv = arc.StartPoint - arc.Center;
            var ev = arc.EndPoint - arc.Center;
            var s = Deg(Math.Atan2(sv.Y, sv.X));
            var e = Deg(Math.Atan2(ev.Y, ev.X));
            var d1 = Math.Abs(s - e) > 180;
            return Dfill(!d1 ^ s > e ? e : s);
        }

        static double Dfill(double d)
        {
            return d < 0 ? 360 + d : d;
        }

        static readonly double Dd = 180 / Math.PI;

        private static double Deg(double r)
        {
            return Math.Round(r * Dd * 10.0) / 10.0;
        }

        public static int Layerindex(string lana, RhinoDoc dd)
        {
            var index = dd.Layers.FindName(lana)?.Index ?? -1;
            if (index >= 0) return index;
            var clay = new Layer {Name = lana};
            index = dd.Layers.Add(clay);
            return index;
        }

        Curve Arc2Cruve(KeyValuePair<netCore.TCon, Arc> a)
        {
            return a.Value.IsValid
                ? a.Value.ToNurbsCurve()
                : new Line(plnas[a.Key.A].Origin, plnas[a.Key.B].Origin).ToNurbsCurve();
        }

        public static int Layerindex(string lana, Color color, RhinoDoc dd)
        {
            var index = dd.Layers.FindName(lana)?.Index ?? -1;
            if (index >= 0) return index;
            var clay = new Layer {Name = lana, Color = color};
            index = dd.Layers.Add(clay);
            return index;
        }

        public override void BakeGeometry(RhinoDoc doc, List<Guid> objIds)
        {
            if (!_hascircle) return;

            var lattr = new ObjectAttributes
            {
                LayerIndex = Layerindex("T-Connections", Color.DarkSlateGray, doc)
            };

            foreach (var item in _Curvelist)
            {
                var guid = Guid.Empty;
                new GH_Curve(item).BakeGeometry(doc, lattr, ref guid);
                objIds.Add(guid);
            }

            var circle = Guid.Empty;
            lattr.ColorSource = ObjectColorSource.ColorFromObject;
            lattr.ObjectColor = Color.CornflowerBlue;
            new GH_Circle(_c).BakeGeometry(doc, lattr, ref circle);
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
                let tag = new Rhino.Display.Text3d(t.t, _locs[t.i], Size)
                select doc.Objects.AddText(tag, textatt));
        }

        void TextBaker()
        {
            var dd = RhinoDoc.ActiveDoc;
            var textatt = new ObjectAttributes
            {
                LayerIndex = Layerindex("T-Tag", Color.DarkSlateGray, dd)
            };

            for (var t = 0; t < _tags.Count; t++)
            {
                var tag = new Rhino.Display.Text3d(_tags[t], _locs[t], Size);
                dd.Objects.AddText(tag, textatt);
            }

            textatt.Dispose();
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            if (Locked) return;
            if (!_hascircle) return;

            args.Display.DisplayPipelineAttributes.CurveThickness = 4;
            foreach (var item in _Curvelist) args.Display.DrawCurve(item, Color.DarkSlateGray);

            for (var i = 0; i < _nodes.Count; i++)
                args.Display.DrawDot(_nodes[i], i.ToString(), Color.Goldenrod, Color.Black);

            if (!_hastag) return;
            for (var i = 0; i < _tags.Count; i++)
                args.Display.Draw3dText(_tags[i], Color.DarkSlateGray, _locs[i], Size, "Arial");
        }

        Arc Arcer(Plane a, Plane b)
        {
            return new Arc(a.Origin, -a.XAxis, b.Origin);
        }

        public struct Garc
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

            public Garc(Arc a, Circle c, double size)
            {
                this = new Garc();
                Start = -(float) Bang(a);
                Sweep = (float) a.AngleDegrees;

                var xxf = Transform.Scale(Point3d.Origin, 1 / c.Radius * size / 2)
                          * Transform.Translation(-(Vector3d) c.Center);

                a.Transform(xxf);

                var bx = new Circle(a).BoundingBox;

                Rect = new RectangleF((float) bx.Min.X, -(float) bx.Max.Y, (float) bx.Diagonal.X, (float) bx.Diagonal.Y);
            }
        }
    }
}
