/*
 * Grasshopper component that reads a trap element with distance, range and charge, builds the
 * FieldTrap subclass that matches the element's type and outputs a field holding it; the range
 * becomes the trap's Depth.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Heteroptera.Properties;

namespace Heteroptera
{
    public class Geometry_Field_Trap : GH_Component
    {
        public Geometry_Field_Trap()
            : base("Trap Field", "TrapF",
                  "Create 'Trap Field' by a Point, Curve, Plane, Surface or a mesh. Trap field is a kind of Gaussian attractor point with" +
                  "an additional 'Range' feature which expresses the distance near the element within which, the tensors would be decaying.",
                  Resources.HeteroTitle, Resources.GeoSub)
        {
        }

        public override GH_Exposure Exposure => HExposure.EXP_FieldGen;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Element", "E", "A Plane, Curve, Surface or mesh as trap object ", GH_ParamAccess.item);
            pManager.AddNumberParameter("Distance", "D", "Effective Distance", GH_ParamAccess.item, 10);
            pManager.AddNumberParameter("Range", "R", "The distance within which, the forces would be eased.", GH_ParamAccess.item, 0.5);
            pManager.AddNumberParameter("Charge", "C", "Field Charge", GH_ParamAccess.item, 1);

        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddFieldParameter("Field", "F", Resources.dsf_fieldResult, GH_ParamAccess.item);
        }


        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var field = new GH_Field();
            var distance = 0.0;
            var charge = 0.0;
            var range = 0.0;
            DA.GetData("Range", ref range);
            DA.GetData("Charge", ref charge);
            DA.GetData("Distance", ref distance);
            // Distance must exceed range so that Distance - Depth, the divisor in FieldTrap.Force,
            // stays positive. A zero charge or a negative range skips the element, and the field
            // is still sent out empty. The defaults 10, 0.5 and 1 pass this check.
            if (range >= 0 && !charge.Equals(0) && distance > range)
            {
                IGH_Goo buffer = null;
                DA.GetData(0, ref buffer);
                // The switch works on the goo's type name string, so only the names listed here
                // are accepted.
                switch (buffer.TypeName)
                {
                    case "Point":
                        field.Elements.Add(new Field_Trap_Point(range)
                        {
                            Distance = distance,
                            Charge = charge,
                            Constrain = (buffer as GH_Point).Value
                        });
                        break;
                    case "Plane":
                        field.Elements.Add(new Field_Trap_Plan(range)
                        {
                            Distance = distance,
                            Charge = charge,
                            Constrain = (buffer as GH_Plane).Value
                        });
                        break;
                    case "Curve":
                    case "Line":
                    case "Circle":
                    case "Arc":
                    case "Rectangle":
                        // Line, circle, arc and rectangle goo are converted through GH_Curve
                        // casting, so one curve trap handles all of them.
                        var crv = new GH_Curve();
                        crv.CastFrom(buffer);
                        field.Elements.Add(new Field_Trap_Curve(range)
                        {
                            Distance = distance,
                            Charge = charge,
                            Constrain = crv.Value
                        });
                        break;
                    case "Surface":
                        field.Elements.Add(new Field_Trap_Surface(range)
                        {
                            Distance = distance,
                            Charge = charge,
                            Constrain = (buffer as GH_Surface).Value.Faces[0].ToNurbsSurface()
                        });
                        break;
                    case "Mesh":
                        field.Elements.Add(new Field_Trap_Mesh(range)
                        {
                            Distance = distance,
                            Charge = charge,
                            Constrain = (buffer as GH_Mesh).Value
                        });
                        break;
                    default:
                        // Unsupported types report an error and return before SetData, so the
                        // output stays unset.
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                            "Implement a correct object(Plane, Surface or Mesh) as" +
                            "the trap. ");
                        return;
                }
            }
            DA.SetData(0, field);
        }


        protected override Bitmap Icon => Resources.f_Trap_b;
        public override Guid ComponentGuid => new Guid("8c4e5ed3-b0f6-463e-bc07-98ccbdcd74c4");
    }
}
