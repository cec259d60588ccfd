/*
 * Averages a list of Grasshopper values, using a parallel list of numeric weights. The code checks
 * that the weights match the values in count and that their sum is not zero. It then picks a
 * conversion from the first item's type name and passes the converted sequence to a WAverage built
 * from the weights. A null result from any branch gives the same warning as a thrown exception.
 * Otherwise the result goes to the single output and the type name is shown under the component.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Rhino.Collections;
using SquishyXMorphs;

namespace Heteroptera
{
    public class Maths_Generic_WeightedAverage : GH_Component
    {
        public Maths_Generic_WeightedAverage() : base("Weighted Average +", "Wav+",
            "Solve the arithmetic weighted average for a set of items\nThe items could be:\n{Number, Complex, Color, Vector, Point, Line, Domain 1D&2D, Plane, Box, TwistedBox, Rectangle, Circle, Arc, Transform, Curve, Surface and Mesh}",
            Properties.Resources.HeteroTitle, Properties.Resources.MathSub)
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Input", "I", "Input values for averaging", GH_ParamAccess.list);
            pManager.AddNumberParameter("Weights", "W", "Collection of weights for each value", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Arithmetic mean", "AM", "Arithmetic mean (average) of all input values", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            object average = null;
            List<IGH_Goo> input = new List<IGH_Goo>();
            DA.GetDataList(0, input);
            List<double> weight = new List<double>();
            if (!DA.GetDataList(1, weight)) return;
            // Values and weights pair up by index, so the counts must match exactly; three values
            // with two weights stops here with no output.
            if (weight.Count != input.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "You must supply equal amounts of weights and values");
                return;
            }
            else if (weight.Sum() == 0)
            {
                // A weighted mean divides the weighted sum by the total weight, so a zero total is
                // rejected. Weights {1, -1} trigger this.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The added weights of all values equals zero, this is not valid");
                return;
            }
            //https://en.wikipedia.org/wiki/Arithmetic_mean
            WAverage wAverage = new WAverage(weight);

            try
            {
                // The branch is chosen from the first item only; later items are converted as if
                // they shared its type.
                switch (input[0].TypeName)
                {

                    // Booleans, integers and numbers all go through QC_Num, so they are averaged
                    // as doubles.
                    case "Boolean":
                        average = wAverage.Call(input.Cast<IGH_QuickCast>().Select(k => k.QC_Num()));
                        break;
                    case "Integer":
                        average = wAverage.Call(input.Cast<IGH_QuickCast>().Select(k => k.QC_Num()));
                        break;
                    case "Number":
                        average = wAverage.Call(input.Cast<IGH_QuickCast>().Select(k => k.QC_Num()));
                        break;
                    case "Colour":
                        // The quick-cast branches use Cast<IGH_QuickCast>, which throws on an item
                        // that does not implement it; the catch below reports that.
                        average = wAverage.Call(input.Cast<IGH_QuickCast>().Select(i => i.QC_Col()));
                        break;
                    case "Point":
                        average = wAverage.Call(input.Cast<IGH_QuickCast>().Select(i => i.QC_Pt()));
                        break;
                    case "Vector":
                        average = wAverage.Call(input.Cast<IGH_QuickCast>().Select(i => i.QC_Vec()));
                        break;
                    case "Complex":
                        average = wAverage.Call(input.Cast<IGH_QuickCast>().Select(i => i.QC_Complex()));
                        break;
                    case "Domain":
                        average = wAverage.Call(input.Cast<IGH_QuickCast>().Select(i => i.QC_Interval()));
                        break;
                    case "Line":
                        // The geometry branches unwrap the Rhino value from each typed goo. OfType
                        // skips items of any other wrapper type instead of throwing.
                        average = wAverage.Call(input.OfType<GH_Line>().Select(k => k.Value));
                        break;
                    case "Rectangle":
                        average = wAverage.Call(input.OfType<GH_Rectangle>().Select(i => i.Value));
                        break;
                    case "Domain²":
                        average = wAverage.Call(input.OfType<GH_Interval2D>().Select(i => i.Value));
                        break;
                    case "Arc":
                        average = wAverage.Call(input.OfType<GH_Arc>().Select(i => i.Value));
                        break;
                    case "Circle":
                        average = wAverage.Call(input.OfType<GH_Circle>().Select(i => i.Value));
                        break;
                    case "Plane":
                        average = wAverage.Call(input.OfType<GH_Plane>().Select(i => i.Value));
                        break;
                    case "Box":
                        average = wAverage.Call(input.OfType<GH_Box>().Select(i => i.Value));
                        break;
                    case "Twisted Box":
                        average = wAverage.Call(input.OfType<GH_TwistedBox>().Select(i => i.Value));
                        break;
                    case "Transform":
                        average = wAverage.Call(input.OfType<GH_Transform>().Select(i => i.Value));
                        break;
                    case "Curve":
                        // Curves are converted to NURBS form before they are handed to the
                        // averager.
                        average = wAverage.Call(input.OfType<GH_Curve>().Select(i => i.Value.ToNurbsCurve()));
                        break;
                    case "Mesh":
                        average = wAverage.Call(input.OfType<GH_Mesh>().Select(i => i.Value));
                        break;
                    case "Surface":
                        // Only the first surface of each Brep wrapper is used, converted to a
                        // NURBS surface.
                        average = wAverage.Call(input.OfType<GH_Surface>().Select(i => i.Value.Surfaces[0].ToNurbsSurface()));
                        break;
                    default:
                        // Type names not listed above end here, and the null check below reports
                        // them.
                        average = null;
                        break;
                }
                if (average == null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Averaging requires lists of identical data types");
                    return;
                }
            }
            catch (Exception)
            {
                // A conversion or averaging failure gets the same message as an unsupported type,
                // and nothing is output.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Averaging requires lists of identical data types");
                return;
            }

            // Shows which type branch produced the result.
            Message = input[0].TypeName;
            DA.SetData(0, average);
        }

        protected override Bitmap Icon => Properties.Resources.m_AverageWeighrwd;

        public override Guid ComponentGuid => new Guid("ec3e5cfc-9a0a-4a31-8027-96f28dd764fb");

        public override GH_Exposure Exposure => HExposure.FND_Morph;

    }
}
