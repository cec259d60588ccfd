using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.GUI.Gradient;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Geometry;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using GH_IO.Serialization;

namespace Heteroptera
{
    public class NetworkPointNumber : GH_Component
    {
        private Random _ran;
        private List<List<int>> _intlist;
        private List<Color> _colist,_forcolo;
        private  List<List<Point3d>> _plist;
        private  int _seed;

        public NetworkPointNumber()
            : base("Point Enumerator", "PEnum", "Enumerate  lists of points",
                Properties.Resources.HeteroTitle, Properties.Resources.NetSub)
        {

        }

       

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
           
            pManager.AddPointParameter("Points", "P", "List of points", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {

            pManager.Register_IntegerParam("Numbers", "N", "The list of index numbers of the input points", GH_ParamAccess.list);


        }
        public override bool Read(GH_IReader reader)
        {
            var point = Attributes.Pivot;
            _seed = (int)(point.Y * 1000 + point.X);
            return base.Read(reader);
        }

        protected override void BeforeSolveInstance()
        {
            _intlist = new List<List<int>>();
            _colist = new List<Color>();
            _forcolo = new List<Color>();
            _plist = new List<List<Point3d>>();
            _ran = new Random(_seed);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var pointlist = new List<Point3d>();
            da.GetDataList(0, pointlist);
            _plist.Add(pointlist.ToList());
            var l = Enumerable.Range(0, pointlist.Count).ToList();
            _intlist.Add(l.ToList());
            var u = da.Iteration > 0 ? Color.FromArgb(Rand, Rand, Rand) : Color.Black;
            _colist.Add(u);
            _forcolo.Add(u.GetBrightness() > .5 ? Color.Black : Color.White);
            da.SetDataList(0,l);
        }

        int Rand { get { return _ran.Next(255); } }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            var cs = OnPingDocument().PreviewColourSelected;
            var s = Attributes.Selected;
            for (int i = 0; i < _intlist.Count; i++)
                for (int j = 0; j < _intlist[i].Count; j++)
                {
                    args.Display.DrawDot(_plist[i][j], _intlist[i][j].ToString(),
                      s ? cs : _colist[i], _forcolo[i]);

                }
            
        }

        public override void BakeGeometry(RhinoDoc doc, List<Guid> objIds)
        {
            var layerindex = Tools_Quickbake.layerindex("Point_Numbers");
            for (int i = 0; i < _intlist.Count; i++)
            {
                var textcolo = _colist[i];
                var att = new ObjectAttributes()
                {
                    ColorSource = ObjectColorSource.ColorFromObject,
                    ObjectColor = textcolo,
                    PlotColorSource = ObjectPlotColorSource.PlotColorFromObject,
                    LayerIndex = layerindex

                };
                for (int j = 0; j < _intlist[i].Count; j++)
                    objIds.Add(RhinoDoc.ActiveDoc.Objects.AddTextDot(_intlist[i][j].ToString(), _plist[i][j], att));
            }
        }

        public override BoundingBox ClippingBox
        {
            get
            {
                return BoundingBox.Empty;
            }
        }
        protected override Bitmap Icon
        {
            get
            {
                return Properties.Resources.pointnumber;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{c1f72ee0-666e-4cc2-a52a-5cdc499fe4a0}"); }
        }
    }
}
