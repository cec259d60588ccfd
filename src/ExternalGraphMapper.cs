/*
 * A Grasshopper component that uses a user-drawn curve as a transfer graph. Each number is
 * normalised in the input domain and placed at that fraction of the boundary's width; the curve's
 * height there, as a 0–1 fraction of the boundary's height, is then mapped into the output domain.
 * The boundary defaults to the curve's bounding box. BeforeSolveInstance clears the shared lists,
 * and each SolveInstance appends a sampled graph, a frame and dash lines. HetraMapAttributes and
 * DrawViewportWires read these afterwards. The stored "bobo" flag, toggled from the menu, chooses
 * whether missing domains default to the numbers' range or to 0–1.
 */
using System;
using System.Collections.Generic;
 using System.Drawing;
using System.Linq;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
 using Grasshopper.Kernel.Undo;
 using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;

namespace Heteroptera
{
   public class ExternalGraphMapper : GH_Component
   {


      public ExternalGraphMapper() : base("GraphMapper+", "Mapper+",
         "External Graph mapper\n" +
         "You can Right click on the Heteromapper's icon and choose \"AutoDomain\" " +
         "mode to define Output domain based on input domain interval; " +
         "otherwise it'll be set to 0-1 in \"Normalized\" mode.",
         Properties.Resources.HeteroTitle, Properties.Resources.MathSub)
      {
      }

      public override GH_Exposure Exposure
  => HExposure.FND_Map;

protected override Bitmap Icon
         => Properties.Resources.c_Prograph_mapper;


      public override Guid ComponentGuid
         => new Guid("{310f9597-267e-4471-a7d7-048725557528}");

      /// <summary>
      /// Holds one graph per solved item as points normalised to 0–1 on both axes and sorted by X;
      /// the canvas attributes draw at most the first nine.
      /// </summary>
      public List<List<Point2d>> Curvestack = new List<List<Point2d>>();

      public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
      {
         Menu_AppendSeparator(menu);
         // The check mark shows the stored "bobo" flag, which defaults to false (Normalize mode).
         Menu_AppendItem(menu, "AutoDomain", Menu_AutoDomainClicked, true, GetValue("bobo", false)).ToolTipText  =
            "If selecting AutoDomain the input and output intervals " +
            "determine by domain of input number list otherwise it would be set 0-1";
      }

      public void Menu_AutoDomainClicked(object sender, EventArgs e)
      {
         // The undo event is recorded before the flag flips, so undo restores the earlier mode.
         RecordUndoEvent("Enabled Changed");
         SetValue("bobo", !GetValue("bobo", false));
         ExpireSolution(true);
      }
      protected override void RegisterInputParams(GH_InputParamManager pManager)
      {
         pManager.AddCurveParameter("Curve", "C", "External curve as a graph", GH_ParamAccess.item);
         pManager.AddRectangleParameter("Boundary", "R", "Optional Rectangle boundary. If omitted the curve's would be landed", GH_ParamAccess.item);
         pManager.AddNumberParameter("Numbers", "x", "List of input numbers", GH_ParamAccess.list, new  []{.1, .2, .3, .4, .5, .6, .7, .8, .9});
         pManager.AddIntervalParameter("Input", "In ", "(Optional) Input Domain " +
                                                       "\nif omitted, it would be 0-1 in \"Normalize\" " +
                                                       "mode  by default\n or be the interval of the input list in case of selecting \"AutoDomain\" " +
                                                       " mode", GH_ParamAccess.item);
         pManager.AddIntervalParameter("Output", " Out", "(Optional) Output Domain " +
                                                         "\n if omitted, it would be 0-1 in \"Normalize\" " +
                                                         "mode by default\n or be the interval of the input list in case of selecting \"AutoDomain\" " +
                                                         " mode", GH_ParamAccess.item);

         // The curve and numbers must be supplied; the numbers also carry a default list of 0.1 to
         // 0.9.
         pManager[1].Optional = true;
         pManager[3].Optional = true;
         pManager[4].Optional = true;
      }
     
      protected override void RegisterOutputParams(GH_OutputParamManager pManager)
      {
         pManager.Register_DoubleParam("Number", "N", "Output Numbers", GH_ParamAccess.list);
      }
      private readonly List<Line> _dashes = new List<Line>();
      private readonly List<Rectangle3d> _frames = new List<Rectangle3d>();
      private GH_UndoRecord _rec=new GH_UndoRecord();
      protected override void BeforeSolveInstance()
      {
         Curvestack.Clear();
         _dashes.Clear();
         _frames.Clear();
      }

     protected override void SolveInstance(IGH_DataAccess da)
      {
         GH_Curve gcur =new GH_Curve();
         Rectangle3d boundary = new Rectangle3d();
         List<double> numbers = new List<double>();
         Interval inr = new Interval(), outr = new Interval();
         da.GetData(0, ref gcur);
         Curve curve = gcur.Value;
         // With no rectangle supplied, one is built on a world XY plane moved to the bounding
         // box's minimum corner, spanning from the minimum X/Y corner to the maximum X/Y corner.
         if (!da.GetData(1, ref boundary))
         {
            var bbox = curve.GetBoundingBox(true);
            var v = new Vector3d(bbox.Corner(true, true, true));
            var plane=Plane.WorldXY;
            plane.Translate(v);
            boundary = new Rectangle3d(plane,bbox.Corner(true, true, true),bbox.Corner(false,false,true));

         }
       _frames.Add(boundary);
         da.GetDataList(2, numbers);
         // In AutoDomain mode, numbers 2, 5 and 8 give a default domain of 2 to 8; otherwise the
         // default is replaced by 0 to 1.
         var defaultDomain = new Interval(numbers.Min(), numbers.Max());
             if (!GetValue("bobo",false)) defaultDomain =new Interval(0, 1);

         if (!da.GetData(3, ref inr)) inr = defaultDomain;
         if (!da.GetData(4, ref outr)) outr = defaultDomain;
            
         // A zero-length domain cannot spread values, so it falls back to the default just like a
         // missing one.
         if (inr.IsSingleton) inr = defaultDomain;
         if (outr.IsSingleton) outr = defaultDomain;
         // The x and y domains come from the plane origin plus the edge lengths, measured along
         // world X and Y.
         var corner = boundary.Plane.Origin;
         double minX = corner.X;
         double maxX = boundary.X.Length+ minX;
         double minY = corner.Y;
         double maxY = boundary.Y.Length+ minY;
         var xDomain = new Interval(minX,maxX);
          var yDomain = new Interval(minY, maxY);

         var mapped = new List<double>();
         Message = GetValue("bobo", false)?"Autofit":"Normalize"; 
           var dashes = new List<Line>();
        
       Curvestack.Add(Topoly(curve, xDomain, yDomain));
        foreach (var number in numbers)
           {

            // Trace: with input 0–10 and number 2.5, normalizedX is 0.25. If the curve sits at 60%
            // of the boundary height there, an output domain of 0–100 yields 60.
            var normalizedX = inr.NormalizedParameterAt(number);
        
          var  normalizedY=  NormalizedHeightAt(curve, normalizedX,xDomain,yDomain);
              var top = new Point3d(xDomain.ParameterAt(normalizedX), yDomain.ParameterAt(normalizedY),0);
            // The foot drops straight down to the boundary's bottom edge, so each dash marks where
            // that number hits the curve.
            var  foot = new Point3d(top.X, minY, 0);

            mapped.Add(outr.ParameterAt(normalizedY));

            dashes.Add(new Line(top, foot));
         }
         da.SetDataList(0, mapped);
         _dashes.AddRange(dashes);
      }

      /// <summary>
      /// Samples the curve as a polyline whose minimum edge is 1/50 of the boundary width and keeps
      /// the vertices that fall inside the x range. X is normalised, and Y is clamped to the y
      /// range before being normalised. Points at both x borders are then added, and everything is
      /// sorted by X for drawing.
      /// </summary>
      public List<Point2d> Topoly(Curve curve,Interval xd,Interval yd)
      {
        var points = new List<Point2d>();
            var minEdge = xd.Length / 50;
            var pol = curve.ToPolyline(0, 0, 0.2, 0,0,0,minEdge ,0, true)as PolylineCurve;
            Polyline polyline;
         pol.TryGetPolyline(out polyline);
         points.AddRange(polyline.Where(i=>xd.IncludesParameter(i.X)).Select(i=>new Point2d(xd.NormalizedParameterAt(i.X),yd.NormalizedParameterAt(Limit(i.Y,yd)))));
        
         ////////end points 
         var cutPlane = Plane.WorldYZ;
          // atEnd is false for the left border T0 and true for the right border T1. When the curve
          // misses a border, the fallback uses the polyline's lowest Y on the left and its highest
          // Y on the right.
          var atEnd = false;
          foreach (var  border in new[]{ xd.T0,xd.T1})
          {
             cutPlane.OriginX = border;
             var hits = Intersection.CurvePlane(curve, cutPlane, minEdge/100);
             if (hits.Count>0)
             {
                var hit = hits[0].PointA;
                points.Add(new Point2d(xd.NormalizedParameterAt(hit.X),yd.NormalizedParameterAt(Limit(hit.Y,yd))));
             }
             else
             {
                points.Add(new Point2d(xd.NormalizedParameterAt(border),yd.NormalizedParameterAt(Limit(atEnd?polyline.Max(i=>i.Y):polyline.Min(i=>i.Y),yd))));
             }
             atEnd = true;
          }
        return points.OrderBy(i=>i.X).ToList();
      }

      /// <summary>
      /// Clamps a to the interval's ends, for example 12 in 0–10 gives 10; it relies on T0 being
      /// the lower end.
      /// </summary>
      private double Limit(double a,Interval d)
      {
         if (a > d.T1) a = d.T1;
         else if (a < d.T0) a = d.T0;
         return a;
      }
      /// <summary>
      /// Cuts the curve with a vertical YZ plane at the x fraction of the boundary and normalises
      /// the first hit's Y. If reading a hit fails, the catch returns x itself, which is the
      /// straight diagonal. The result is clamped to 0–1.
      /// </summary>
      public double NormalizedHeightAt(Curve curve,double x ,Interval xd,Interval yd)
      {
        var cutPlane = Plane.WorldYZ;
         var border = xd.ParameterAt(x);
         cutPlane.OriginX = border;
         double height;
         try
         {
            var hits = Rhino.Geometry.Intersect.Intersection.CurvePlane(curve, cutPlane, 0.01);
            height = yd.NormalizedParameterAt(hits[0].PointA.Y);
         }
         catch (Exception e)
         {
            height = x;
         }
         if (height<0) height=0; else if (height > 1) height = 1;
         return height;
      }
      public override void DrawViewportWires(IGH_PreviewArgs args)
      {
         // A locked component draws no preview.
         if (Locked) return;
        
        foreach (var t in _frames)args.Display.DrawPolygon(t.ToPolyline(), Color.Brown,false);
        
        // Dash lines are drawn only when there are between 1 and 99 of them, so long number lists
        // show just the frames.
        if (_dashes.Count>0&& (_dashes.Count<100))
           args.Display.DrawLines(_dashes, Color.Wheat);
      }

     public override void CreateAttributes()
      {
         // Swaps in HetraMapAttributes so the canvas shows the stacked graph preview above the
         // component.
         m_attributes = new HetraMapAttributes(this);
      }
   }
}
