/*
 * Shows the index numbers of each input point list as coloured dots in the viewport and can bake
 * them as text dots. Each solve iteration stores its points, indices and colours in parallel lists
 * that BeforeSolveInstance clears. The preview and bake methods read those lists by iteration
 * index. The colour generator is reseeded from the component's canvas pivot read in Read, so
 * colours repeat from one solution to the next.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using GH_IO.Serialization;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Heteroptera
{
    public class NetworkPointNumber_OBSOLETE : GH_Component
    {
        /// <summary>
        /// The lists below are parallel by iteration: entry j of each belongs to the j-th list of
        /// points.
        /// </summary>
        private List<Color> _colours;
        private List<Color> _textColours;
        private List<List<int>> _numbers;
        private List<List<Point3d>> _points;
        private Random _random;
        private int _seed;

        public NetworkPointNumber_OBSOLETE()
            : base("Point Enumerator", "PEnum", 
                "Enumerate  lists of points",
                Properties.Resources.HeteroTitle, Properties.Resources.NetSub)
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.hidden;

        /// <summary>
        /// Next(255) yields 0 to 254 for each colour channel.
        /// </summary>
        private int Rand => _random.Next(255);

        public override BoundingBox ClippingBox => BoundingBox.Empty;

        protected override Bitmap Icon => Properties.Resources.pointnumber;

        public override Guid ComponentGuid => new Guid("{c1f72ee0-666e-4cc2-a52a-5cdc499fe4a0}");
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddPointParameter("Points", "P", "List of points", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_IntegerParam("Numbers", "N", "The list of index numbers of the input points",
                GH_ParamAccess.list);
        }

        public override bool Read(GH_IReader reader)
        {
            var point = Attributes.Pivot;
            // Folds the pivot into one integer, so a pivot of (10, 2) gives 2010; until Read runs,
            // the seed stays zero.
            _seed = (int)(point.Y * 1000 + point.X);
            return base.Read(reader);
        }

        protected override void BeforeSolveInstance()
        {
            _numbers = new List<List<int>>();
            _colours = new List<Color>();
            _textColours = new List<Color>();
            _points = new List<List<Point3d>>();
            // Reseeding on every solution makes the sequence of random colours the same each time
            // for the same seed.
            _random = new Random(_seed);
        }
        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Point3d> points = new List<Point3d>();

            da.GetDataList(0, points);

            _points.Add(points.ToList());

            var numbers = Enumerable.Range(0, points.Count).ToList();

            _numbers.Add(numbers.ToList());

            // The first iteration is always black; later ones draw three channel values from the
            // seeded generator.
            var colour = da.Iteration > 0
                ? Color.FromArgb(Rand, Rand, Rand)
                : Color.Black;

            _colours.Add(colour);
            // Black text on bright dots and white text on dark ones keeps the numbers readable.
            _textColours.Add(colour.GetBrightness() > 0.5 ? Color.Black : Color.White);

            da.SetDataList(0, numbers);

        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            if (Locked) return;

            var selectedColour = OnPingDocument().PreviewColourSelected;
            // When the component is selected, all dots use the document's selection colour instead
            // of their iteration colour.
            var selected = Attributes.Selected;
            // Dots are drawn in front of all geometry so nothing hides them, and the depth mode is
            // reset to neutral afterwards.
            args.Display.DepthMode = Rhino.Display.DepthMode.AlwaysInFront;

            for (var j = 0; j < _numbers.Count; j++)
            {
                for (var i = 0; i < _numbers[j].Count; i++)
                    args.Display.DrawDot(_points[j][i], _numbers[j][i].ToString(),
                        selected ? selectedColour : _colours[j], _textColours[j]);
            }
            args.Display.DepthMode = Rhino.Display.DepthMode.Neutral;
        }


        public override void BakeGeometry(RhinoDoc doc, List<Guid> objIds)
        {
            var layname = "Point_Numbers";
            // Reuses an existing layer of that name or adds one, taking its index for the dot
            // attributes.
            var id = doc.Layers.FindName(layname)?.Index ?? doc.Layers.Add(layname, Color.CornflowerBlue);

            for (var j = 0; j < _numbers.Count; j++)
            {
                // Each iteration's dots take its colour as both object and plot colour.
                var colour = _colours[j];
                var att = new ObjectAttributes
                {
                    ColorSource = ObjectColorSource.ColorFromObject,
                    ObjectColor = colour,
                    PlotColorSource = ObjectPlotColorSource.PlotColorFromObject,
                    LayerIndex = id
                };

                for (var i = 0; i < _numbers[j].Count; i++)
                    objIds.Add(RhinoDoc.ActiveDoc.Objects.AddTextDot(_numbers[j][i].ToString(),
                        _points[j][i], att));
            }
        }

    }
}
