using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;

namespace Heteroptera
{
   /// <summary>
   /// Limit a number within a specific domain
   /// </summary>
   public class NumberLimiter : GH_Component
   {
      public NumberLimiter() : base("Number Limiter", "Boundary", "Limit a number within a specific domain",
         Properties.Resources.HeteroTitle, Properties.Resources.MathSub)
      {
      }

      public override GH_Exposure Exposure
  => HExposure.FND_Math;

protected override Bitmap Icon
  => Properties.Resources.BOUNDARY;


      public override Guid ComponentGuid => new Guid("{62a82c5c-5279-4545-b583-398ce98adf80}");

      public override void CreateAttributes()
      {
         m_attributes =  new AttMagicStyleAttribute(this);
      }

      protected override void RegisterInputParams(GH_InputParamManager pManager)
      {
         pManager.AddNumberParameter("Number", "N", "Number",GH_ParamAccess.item);
         pManager.AddIntervalParameter("Domain", "D", "Domain", GH_ParamAccess.item, new Interval(0, 1));
         pManager.AddIntegerParameter("Limitation Mode", "M", "Define how to limit the number:\n  0:Wrap\n  1:Ping-pong\n  2.Sinusoidal\n  3.Bound\n  4.Survive\n"+Properties.Resources.ParamOption, GH_ParamAccess.item, 3);
        var cool = pManager[2] as Param_Integer;
        cool.AddNamedValue("Wrap", 0);
        cool.AddNamedValue("Ping-pong", 1);
        cool.AddNamedValue("Sinusoidal", 2);
        cool.AddNamedValue("Bound", 3);
        cool.AddNamedValue("Survive", 4);
      }

      protected override void RegisterOutputParams(GH_OutputParamManager pManager)
      {
         pManager.Register_DoubleParam("Number", "N", "Bounded number", GH_ParamAccess.item);
      }

      protected override void SolveInstance(IGH_DataAccess da)
      {
         var m = 0;
         Interval d = new Interval();
         var num = 0d;

         da.GetData(0, ref num);
         da.GetData(1, ref d);
         da.GetData(2, ref m);
         var sek = 0d;
         m %= 5;
         if (m < 0) m += 5;
        var mode = new[] {"Wrap", "Ping-pong", "Sinusoidal", "Bound","Survive"};
        Message =  mode[m];
        d.MakeIncreasing();
         var c = num - d.T0;
         var domain = d.Length;
         if (m == 2)
         {
            var pi = Math.PI;
            sek = domain * ((Math.Sin(-c * pi / domain) + 1) / 2) + d.T0;
            da.SetData(0, sek);
         }
         else if (d.IncludesParameter(num))
         {
            sek = num;
            da.SetData(0, sek);
         }
        
         else if (m != 4) 
         {
            switch (m)
            {
               case 0:
                  while (c < 0) c += domain;
                  sek = (c % domain) + d.T0;
                  break;
               case 1:
                  while (c < 0) c += 2 * domain;
                  var cek = c % (2 * domain);
                  sek = cek > domain ? d.T1 - cek + domain : cek + d.T0;
                  break;
               case 3:
                  sek = num < d.T0 ? d.T0 : d.T1;
                  break;
            }
            da.SetData(0, sek);
         }
      }
   }
}
