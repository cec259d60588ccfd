/*
 * A Grasshopper component that takes a list of numbers and outputs its smallest value on the first
 * output and its largest on the second, using LINQ Min and Max.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Heteroptera
{
   /// <summary>
   /// Extract the minimum and the maximum value of a list of numbers
   /// </summary>
   public class Extremums : GH_Component
   {
      public Extremums() : base("Min/Max", "Extremums", "Extract the minimum and the maximum value of a list of numbers",
         Properties.Resources.HeteroTitle, Properties.Resources.MathSub)
      {
      }

      public override GH_Exposure Exposure
  => HExposure.FND_Math;

protected override Bitmap Icon
  => Properties.Resources.c_min_max;


      public override Guid ComponentGuid => new Guid("{7c9d9882-545d-434b-9850-2f3c6b01296b}");

      protected override void RegisterInputParams(GH_InputParamManager pManager)
      {
         pManager.AddNumberParameter("Number", "N", "Set of Numbers", GH_ParamAccess.list);
      }

      protected override void RegisterOutputParams(GH_OutputParamManager pManager)
      {
         pManager.Register_DoubleParam("Minimum", "Min", "", GH_ParamAccess.item);
         pManager.Register_DoubleParam("Maximum", "Max", "", GH_ParamAccess.item);
      }

      protected override void SolveInstance(IGH_DataAccess da)
      {
         var numbers = new List<double>();
         da.GetDataList(0, numbers);
         // LINQ Min and Max throw InvalidOperationException on an empty list, so an empty input
         // produces no outputs and the solve fails with an error.
         da.SetData(0, numbers.Min());
         da.SetData(1, numbers.Max());
      }
   }
}
