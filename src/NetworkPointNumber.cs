/*
 * A Grasshopper component that numbers each incoming list of points from zero, draws each number
 * as a dot in the viewport and can bake the dots as text dots. BeforeSolveInstance clears the
 * cached lists and reseeds the random source. Each SolveInstance call then appends one entry to
 * _points, _numbers, _colours and _textColours. The four lists therefore stay parallel, and index
 * i refers to the same input list in both drawing and baking.
 */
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
        private Random _random;
        /// <summary>
        /// Per-iteration caches that SolveInstance fills and that DrawViewportWires and
        /// BakeGeometry read.
        /// </summary>
        private List<List<int>> _numbers;
        private List<Color> _colours,_textColours;
        private  List<List<Point3d>> _points;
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
        /// <summary>
        /// The seed comes from the component's canvas position: a pivot of (120, 40) gives 40120.
        /// The same colour sequence is therefore drawn after a file is reopened with the component
        /// in place. Before any Read, the seed stays 0.
        /// </summary>
        public override bool Read(GH_IReader reader)
        {
            var point = Attributes.Pivot;
            _seed = (int)(point.Y * 1000 + point.X);
            return base.Read(reader);
        }

        protected override void BeforeSolveInstance()
        {
            _numbers = new List<List<int>>();
            _colours = new List<Color>();
            _textColours = new List<Color>();
            _points = new List<List<Point3d>>();
            _random = new Random(_seed);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            var points = new List<Point3d>();
            da.GetDataList(0, points);
            _points.Add(points.ToList());
            var numbers = Enumerable.Range(0, points.Count).ToList();
            _numbers.Add(numbers.ToList());
            // The first iteration is drawn black; later ones get random RGB channels from Rand,
            // each from 0 to 254 because Next's upper bound is exclusive.
            var colour = da.Iteration > 0 ? Color.FromArgb(Rand, Rand, Rand) : Color.Black;
            _colours.Add(colour);
            // Text is black on bright dots and white on dark ones, so black dots (brightness 0)
            // get white text.
            _textColours.Add(colour.GetBrightness() > .5 ? Color.Black : Color.White);
            da.SetDataList(0,numbers);
        }

        int Rand { get { return _random.Next(255); } }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // While the component is selected, every dot uses the document's selected preview
            // colour, but each list keeps its own text colour.
            var selectedColour = OnPingDocument().PreviewColourSelected;
            var selected = Attributes.Selected;
            for (int i = 0; i < _numbers.Count; i++)
                for (int j = 0; j < _numbers[i].Count; j++)
                {
                    args.Display.DrawDot(_points[i][j], _numbers[i][j].ToString(),
                      selected ? selectedColour : _colours[i], _textColours[i]);

                }
            
        }

        public override void BakeGeometry(RhinoDoc doc, List<Guid> objIds)
        {
            // Dots go to a layer named Point_Numbers, which Tools_Quickbake.layerindex creates on
            // first use.
            var layerindex = Tools_Quickbake.layerindex("Point_Numbers");
            for (int i = 0; i < _numbers.Count; i++)
            {
                var colour = _colours[i];
                var att = new ObjectAttributes()
                {
                    ColorSource = ObjectColorSource.ColorFromObject,
                    ObjectColor = colour,
                    PlotColorSource = ObjectPlotColorSource.PlotColorFromObject,
                    LayerIndex = layerindex

                };
                // Dots are added to RhinoDoc.ActiveDoc with the list's colour as object and plot
                // colour, and each new id is appended to objIds.
                for (int j = 0; j < _numbers[i].Count; j++)
                    objIds.Add(RhinoDoc.ActiveDoc.Objects.AddTextDot(_numbers[i][j].ToString(), _points[i][j], att));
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
