/*
 * A Grasshopper component that brings one number into a domain using one of five modes. The mode
 * index is folded into 0–4 and its name is shown as the message. Sinusoidal reshapes every input.
 * The other modes pass a number inside the domain through unchanged and change only numbers
 * outside it. Survive writes nothing for those outside numbers.
 */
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
        // The named values let the mode input offer the five mode names instead of bare integers.
        var modeParam = pManager[2] as Param_Integer;
        modeParam.AddNamedValue("Wrap", 0);
        modeParam.AddNamedValue("Ping-pong", 1);
        modeParam.AddNamedValue("Sinusoidal", 2);
        modeParam.AddNamedValue("Bound", 3);
        modeParam.AddNamedValue("Survive", 4);
      }

      protected override void RegisterOutputParams(GH_OutputParamManager pManager)
      {
         pManager.Register_DoubleParam("Number", "N", "Bounded number", GH_ParamAccess.item);
      }

      protected override void SolveInstance(IGH_DataAccess da)
      {
         var mode = 0;
         Interval domain = new Interval();
         var num = 0d;

         da.GetData(0, ref num);
         da.GetData(1, ref domain);
         da.GetData(2, ref mode);
         var result = 0d;
         // C# % keeps the sign, so negative modes need the extra +5. For example, 7 becomes 2 and
         // -1 becomes 4.
         mode %= 5;
         if (mode < 0) mode += 5;
        var modeNames = new[] {"Wrap", "Ping-pong", "Sinusoidal", "Bound","Survive"};
        Message =  modeNames[mode];
        // MakeIncreasing swaps reversed ends so that T0 is the lower bound, which the offset and
        // modulo arithmetic below rely on.
        domain.MakeIncreasing();
         var offset = num - domain.T0;
         var length = domain.Length;
         if (mode == 2)
         {
            // The sine runs before the inside-domain check, so it also changes numbers already in
            // range. Trace in 0–10: num 0 gives 5, num 5 gives 0, and num 10 gives 5 again.
            result = length * ((Math.Sin(-offset * Math.PI / length) + 1) / 2) + domain.T0;
            da.SetData(0, result);
         }
         else if (domain.IncludesParameter(num))
         {
            result = num;
            da.SetData(0, result);
         }
        
         else if (mode != 4) 
         {
            switch (mode)
            {
               // Wrap shifts negative offsets up by whole lengths and then takes the remainder. In
               // 0–10, -3 gives 7 and 23 gives 3.
               case 0:
                  while (offset < 0) offset += length;
                  result = (offset % length) + domain.T0;
                  break;
               case 1:
                  while (offset < 0) offset += 2 * length;
                  var phase = offset % (2 * length);
                  result = phase > length ? domain.T1 - phase + length : phase + domain.T0;
                  break;
               case 3:
                  // Bound clamps to the nearer end, which is T0 for numbers below the domain and
                  // T1 for numbers above it.
                  result = num < domain.T0 ? domain.T0 : domain.T1;
                  break;
            }
            da.SetData(0, result);
         }
      }
   }
}
