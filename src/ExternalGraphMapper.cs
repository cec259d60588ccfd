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

      public List<List<Point2d>> Curvestack = new List<List<Point2d>>();

      public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
      {
         Menu_AppendSeparator(menu);
         Menu_AppendItem(menu, "AutoDomain", normalize_check, true, GetValue("bobo", false)).ToolTipText  =
            "If selecting AutoDomain the input and output intervals " +
            "determine by domain of input number list otherwise it would be set 0-1";
      }

      public void normalize_check(object sender, EventArgs e)
      {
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

         pManager[1].Optional = true;
         pManager[3].Optional = true;
         pManager[4].Optional = true;
      }
     
      protected override void RegisterOutputParams(GH_OutputParamManager pManager)
      {
         pManager.Register_DoubleParam("Number", "N", "Output Numbers", GH_ParamAccess.list);
      }
      private readonly List<Line> _baba = new List<Line>();
      private readonly List<Rectangle3d> _frames = new List<Rectangle3d>();
      private GH_UndoRecord _rec=new GH_UndoRecord();
      protected override void BeforeSolveInstance()
      {
         Curvestack.Clear();
         _baba.Clear();
         _frames.Clear();
      }

     protected override void SolveInstance(IGH_DataAccess da)
      {
         GH_Curve gcur =new GH_Curve();
         Rectangle3d rac = new Rectangle3d();
         List<double> numbers = new List<double>();
         Interval inr = new Interval(), outr = new Interval();
         da.GetData(0, ref gcur);
         Curve cw = gcur.Value;
         if (!da.GetData(1, ref rac))
         {
            var orec = cw.GetBoundingBox(true);
            var v = new Vector3d(orec.Corner(true, true, true));
            var plane=Plane.WorldXY;
            plane.Translate(v);
            rac = new Rectangle3d(plane,orec.Corner(true, true, true),orec.Corner(false,false,true));

         }
       _frames.Add(rac);
         da.GetDataList(2, numbers);
         var rar = new Interval(numbers.Min(), numbers.Max());
             if (!GetValue("bobo",false)) rar =new Interval(0, 1);

         if (!da.GetData(3, ref inr)) inr = rar;
         if (!da.GetData(4, ref outr)) outr = rar;
            
         if (inr.IsSingleton) inr = rar;
         if (outr.IsSingleton) outr = rar;
         var cnr = rac.Plane.Origin;
         double mix = cnr.X;
         double max = rac.X.Length+ mix;
         double miy = cnr.Y;
         double may = rac.Y.Length+ miy;
         var pr = new Interval(mix,max);
          var pr2 = new Interval(miy, may);

         var oo = new List<double>();
         Message = GetValue("bobo", false)?"Autofit":"Normalize"; 
           var drw = new List<Line>();
        
       Curvestack.Add(Topoly(cw, pr, pr2));
        foreach (var iv in numbers)
           {

            var numbern = inr.NormalizedParameterAt(iv);
        
          var  numbery=  Secter(cw, numbern,pr,pr2);
              var fix = new Point3d(pr.ParameterAt(numbern), pr2.ParameterAt(numbery),0);
            var  dash = new Point3d(fix.X, miy, 0);

            oo.Add(outr.ParameterAt(numbery));

            drw.Add(new Line(fix, dash));
         }
         da.SetDataList(0, oo);
         _baba.AddRange(drw);
      }

      public List<Point2d> Topoly(Curve cw,Interval xd,Interval yd)
      {
        var ff = new List<Point2d>();
            var t00 = xd.Length / 50;
            var pol = cw.ToPolyline(0, 0, 0.2, 0,0,0,t00 ,0, true)as PolylineCurve;
            Polyline polyline;
         pol.TryGetPolyline(out polyline);
         ff.AddRange(polyline.Where(i=>xd.IncludesParameter(i.X)).Select(i=>new Point2d(xd.NormalizedParameterAt(i.X),yd.NormalizedParameterAt(Limit(i.Y,yd)))));
        
         ////////end points 
         var p1 = Plane.WorldYZ;
          var sek = false;
          foreach (var  border in new[]{ xd.T0,xd.T1})
          {
             p1.OriginX = border;
             var bod = Intersection.CurvePlane(cw, p1, t00/100);
             if (bod.Count>0)
             {
                var st = bod[0].PointA;
                ff.Add(new Point2d(xd.NormalizedParameterAt(st.X),yd.NormalizedParameterAt(Limit(st.Y,yd))));
             }
             else
             {
                ff.Add(new Point2d(xd.NormalizedParameterAt(border),yd.NormalizedParameterAt(Limit(sek?polyline.Max(i=>i.Y):polyline.Min(i=>i.Y),yd))));
             }
             sek = true;
          }
        return ff.OrderBy(i=>i.X).ToList();
      }

      private double Limit(double a,Interval d)
      {
         if (a > d.T1) a = d.T1;
         else if (a < d.T0) a = d.T0;
         return a;
      }
      public double Secter(Curve cw,double x ,Interval xd,Interval yd)
      {
        var pl2 = Plane.WorldYZ;
         var border = xd.ParameterAt(x);
         pl2.OriginX = border;
         double sek;
         try
         {
            var bod = Rhino.Geometry.Intersect.Intersection.CurvePlane(cw, pl2, 0.01);
            sek = yd.NormalizedParameterAt(bod[0].PointA.Y);
         }
         catch (Exception e)
         {
            sek = x;
         }
         if (sek<0) sek=0; else if (sek > 1) sek = 1;
         return sek;
      }
      public override void DrawViewportWires(IGH_PreviewArgs args)
      {
         if (Locked) return;
        
        foreach (var t in _frames)args.Display.DrawPolygon(t.ToPolyline().Skip(0), Color.Brown,false);
        
        if (_baba.Count>0&& (_baba.Count<100))
           args.Display.DrawLines(_baba, Color.Wheat);
      }

     public override void CreateAttributes()
      {
         m_attributes = new HetraMapAttributes(this);
      }
   }
}
