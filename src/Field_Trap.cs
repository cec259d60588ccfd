/*
 * Defines trap fields that pull toward or push away from a constraint geometry. Each subclass
 * supplies only the vector from a sample point to the nearest point of its point, plane, curve,
 * surface or mesh, plus a center for previews. The abstract base turns that vector into a force:
 * zero beyond Distance, easing in with tanh inside Depth, following GaussianUnit between Depth and
 * Distance, and scaled by Charge. Subclasses serialize their constraint and let the base store
 * Distance, Charge and Depth.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;

namespace Heteroptera
{
    abstract class FieldTrap : GH_FieldElement
    {
        #region Forces
        /// <summary>
        /// Must return the vector from p to the nearest point of the constraint, not the reverse;
        /// Force uses its length as the distance and its direction as the force direction.
        /// </summary>
        public abstract Vector3d GetDistance(Point3d p);
        #endregion

        #region Fields
        public double Depth { get; set; }
        public double Distance { get; set; }
        public double Charge { get; set; }
        #endregion

        #region Constructors
        public FieldTrap(double depth)
        {
            IsLimited = false;
            Depth = depth;
            // Chooses MatchSolver from Depth, which reflects Depth only as of the last call, so
            // code that changes Depth later has to call SelectSolver again, as Read does.
            SelectSolver();
        }

        public FieldTrap()
        {
            IsLimited = false;
            Depth = 0;
            SelectSolver();
        }

        /// <summary>
        /// A trap never reports a point as coincident, whatever the tolerance.
        /// </summary>
        public override bool IsCoincident(Point3d point, double tolerance) => false;

        /// <summary>
        /// The trap reports no extents; its reach is checked only through Distance inside Force.
        /// </summary>
        public override BoundingBox BoundingBox => BoundingBox.Empty;

        public override Vector3d Force(Point3d location)
        {
            var dist = GetDistance(location);
            var mag = dist.Length;

            // Beyond Distance the trap adds nothing; a point exactly at Distance still gets a
            // force.
            if (mag > Distance) return Vector3d.Zero;
            // At zero distance the vector stays zero, so the returned force is zero whatever c is.
            dist.Unitize();

            // Example with Depth 0.5 and Distance 10: at mag 0.25, c = tanh(e·0.5) ≈ 0.876; at mag
            // 5.25, GaussianUnit gets (5.25-0.5)/9.5 = 0.5. With Depth 0 the first branch never
            // runs and the argument becomes mag/Distance.
            var c = mag < Depth
                ? Math.Tanh(Math.E * mag / Depth)
                : ((mag - Depth) / (Distance - Depth)).GaussianUnit();

            // Charge sets strength and sign; with a positive c, a positive Charge points the force
            // toward the constraint and a negative one away from it.
            return c * Charge * dist;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Same formula as the branch in Force, wrapped as a one-argument function for MatchSolver.
        /// </summary>
        private double solverDepth(double d) =>
                d < Depth
                    ? Math.Tanh(Math.E * d / Depth)
                    : ((d - Depth) / (Distance - Depth)).GaussianUnit();

        /// <summary>
        /// Chosen when Depth is below 0.01, where Depth would be a near-zero divisor in
        /// solverDepth.
        /// </summary>
        private double solverNeat(double d) =>
            (d / Distance).GaussianUnit();
        #endregion

        #region util
        private Func<double, double> MatchSolver;

        private void SelectSolver()
        {
            // Wrapping one branch in new Func gives the conditional a single result type, since
            // two bare method groups have none.
            MatchSolver = Depth < 0.01 ? solverNeat : new Func<double, double>(solverDepth);
        }
        #endregion

       
        #region Serializations
        /// <summary>
        /// Writes only the three scalar settings; subclasses write their constraint and then call
        /// this.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            writer.SetDouble("Distance", Distance);
            writer.SetDouble("Charge", Charge);
            writer.SetDouble("Depth", Depth);
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            Distance = reader.GetDouble("Distance");
            Charge = reader.GetDouble("Charge");
            Depth = reader.GetDouble("Depth");
            // Depth has just changed, so the solver must be selected again after reading.
            SelectSolver();
            return true;
        }
        #endregion

        #region Swap

        #region Shells
        public abstract Point3d GetCenter { get; }
        #endregion

        #region Preview
        public override void DrawViewportWires(GH_PreviewWireArgs args)
        {
            var center = GetCenter;
            double pixelsperunit;

            // Without a usable world-to-screen scale or view plane, only an X marker is drawn at
            // the center.
            if (!args.Viewport.GetWorldToScreenScale(center, out pixelsperunit) || pixelsperunit <= 0)
            {
                args.Pipeline.DrawPoint(center, PointStyle.X, 4, args.Color);
                return;
            }

            Plane plane;
            if (!args.Viewport.GetFrustumNearPlane(out plane))
            {
                args.Pipeline.DrawPoint(center, PointStyle.X, 4, args.Color);
                return;
            }

            // The plane comes from the view's near plane, so the circles and markers face the
            // camera, and is then moved onto the trap center.
            plane.Origin = center;

            // Counts are in screen space. Dividing by pixelsperunit
            // coverts that value into world space units.
            var bolddepth = Depth;
            // Eight pixels shorter than Depth in world units: at 4 pixels per unit this is Depth -
            // 2.
            var shortdepth = Depth - 8 / pixelsperunit;

            args.Pipeline.DrawCircle(new Circle(plane, Depth), args.Color, 2);
            args.Pipeline.DrawCircle(new Circle(plane, Distance), args.Color, 1);



            // The glyph shows the sign of the charge: a diagonal line for zero, markers pulled in
            // by eight pixels and turned by π for negative, and markers at the Depth corners for
            // positive.
            if (Charge == 0)
            {
                var pos = plane.PointAt(bolddepth, bolddepth, 0);
                var neg = plane.PointAt(-bolddepth, -bolddepth, 0);
                args.Pipeline.DrawLine(pos, neg, args.Color, 2);
            }
            else if (Charge < 0)
            {
                var p1 = plane.PointAt(shortdepth, shortdepth, 0);
                var p2 = plane.PointAt(-shortdepth, shortdepth, 0);
                var n1 = plane.PointAt(-shortdepth, -shortdepth, 0);
                var n2 = plane.PointAt(shortdepth, -shortdepth, 0);

                args.Pipeline.DrawMarker(p1, p1 - center, args.Color, 2, 10, Math.PI);
                args.Pipeline.DrawMarker(p2, p2 - center, args.Color, 2, 10, Math.PI);
                args.Pipeline.DrawMarker(n1, n1 - center, args.Color, 2, 10, Math.PI);
                args.Pipeline.DrawMarker(n2, n2 - center, args.Color, 2, 10, Math.PI);
            }
            else
            {
                var p1 = plane.PointAt(bolddepth, bolddepth, 0);
                var p2 = plane.PointAt(-bolddepth, bolddepth, 0);
                var n1 = plane.PointAt(-bolddepth, -bolddepth, 0);
                var n2 = plane.PointAt(bolddepth, -bolddepth, 0);

                args.Pipeline.DrawMarker(p1, p1 - center, args.Color, 2, 10);
                args.Pipeline.DrawMarker(p2, p2 - center, args.Color, 2, 10);
                args.Pipeline.DrawMarker(n1, n1 - center, args.Color, 2, 10);
                args.Pipeline.DrawMarker(n2, n2 - center, args.Color, 2, 10);
            }
        }
        #endregion
        #endregion
    }

    class Field_Trap_Plan : FieldTrap
    {
        public Field_Trap_Plan(double depth) : base(depth)
        {
        }

        public Field_Trap_Plan()
        {
        }

        public override IGH_FieldElement Duplicate() => new Field_Trap_Plan(Depth)
        {
            Constrain = Constrain,
            Distance = Distance,
            Charge = Charge
        };

        #region Fields
        public Plane Constrain { get; set; }
        #endregion

        public override Guid ElementGuid => new Guid("{1158565F-3B70-4AEC-9E38-4679E9DBC89C}");

        /// <summary>
        /// Vector from p to its projection on the infinite plane, so the trap acts along the
        /// plane's normal.
        /// </summary>
        public override Vector3d GetDistance(Point3d p) => Constrain.ClosestPoint(p) - p;

        public override Point3d GetCenter => Constrain.Origin;


        #region Serializations
        public override bool Write(GH_IWriter writer)
        {
            // The keys must match Read exactly, including Phi for the Y component of the X axis.
            writer.SetDouble("CX", Constrain.OriginX);
            writer.SetDouble("CY", Constrain.OriginY);
            writer.SetDouble("CZ", Constrain.OriginZ);
            writer.SetDouble("XX", Constrain.XAxis.X);
            writer.SetDouble("Phi", Constrain.XAxis.Y);
            writer.SetDouble("XZ", Constrain.XAxis.Z);
            writer.SetDouble("YX", Constrain.YAxis.X);
            writer.SetDouble("YY", Constrain.YAxis.Y);
            writer.SetDouble("YZ", Constrain.YAxis.Z);
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            var origin = Point3d.Origin;
            origin.X = reader.GetDouble("CX");
            origin.Y = reader.GetDouble("CY");
            origin.Z = reader.GetDouble("CZ");
            var xAxis = Vector3d.Zero;
            xAxis.X = reader.GetDouble("XX");
            xAxis.Y = reader.GetDouble("Phi");
            xAxis.Z = reader.GetDouble("XZ");
            var yAxis = Vector3d.Zero;
            yAxis.X = reader.GetDouble("YX");
            yAxis.Y = reader.GetDouble("YY");
            yAxis.Z = reader.GetDouble("YZ");
            // Rebuilt from the origin and the two stored axes; the constraint is read before the
            // base values.
            Constrain = new Plane(origin, xAxis, yAxis);
            return base.Read(reader);
        }
        #endregion

        #region Shells
        #endregion

        #region Preview
        #endregion
    }

    class Field_Trap_Mesh : FieldTrap
    {
        public Field_Trap_Mesh(double depth) : base(depth) { }

        public Field_Trap_Mesh() { }

        public override IGH_FieldElement Duplicate() => new Field_Trap_Mesh(Depth)
        {
            Constrain = Constrain.DuplicateMesh(),
            Distance = Distance,
            Charge = Charge
        };

        #region Fields
        public Mesh Constrain { get; set; }
        #endregion

        public override Guid ElementGuid => new Guid("{C85972F5-0BF6-4021-B2EC-D0B804CCA760}");

        public override Vector3d GetDistance(Point3d p) => Constrain.ClosestPoint(p) - p;


        #region Serializations
        public override bool Write(GH_IWriter writer)
        {
            var bytes = GH_Convert.CommonObjectToByteArray(Constrain);
            // If the mesh cannot be serialized, no Constrain item is written, and Read then
            // returns false.
            if (bytes != null)
                writer.SetByteArray("Constrain", bytes);
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            // Base values are read first, so Distance, Charge and Depth are restored even when the
            // constraint is missing.
            base.Read(reader);
            if (!reader.ItemExists("Constrain")) return false;

            Constrain = GH_Convert.ByteArrayToCommonObject<Mesh>(reader.GetByteArray("Constrain"));
            return true;
        }
        #endregion

        #region Shells
        /// <summary>
        /// The center of the mesh's bounding box, used only as the preview anchor.
        /// </summary>
        public override Point3d GetCenter => Constrain.GetBoundingBox(false).Center;

        #endregion

        #region Preview
        #endregion
    }

    class Field_Trap_Curve : FieldTrap
    {
        public Field_Trap_Curve(double depth) : base(depth)
        {
        }

        public Field_Trap_Curve()
        {
        }

        public override IGH_FieldElement Duplicate() => new Field_Trap_Curve(Depth)
        {
            Constrain = Constrain,
            Distance = Distance,
            Charge = Charge
        };

        #region Fields
        public Curve Constrain { get; set; }

        #endregion

        public override Guid ElementGuid => new Guid("{FACA608A-699E-4A15-A820-D7EC1D0AA26A}");

        public override Vector3d GetDistance(Point3d p)
        {
            // The curve parameter from ClosestPoint is turned into a point with PointAt.
            double t;
            Constrain.ClosestPoint(p, out t);
            return Constrain.PointAt(t) - p;
        }


        #region Serializations
        public override bool Write(GH_IWriter writer)
        {
            var bytes = GH_Convert.CommonObjectToByteArray(Constrain);
            if (bytes != null)
                writer.SetByteArray("Constrain", bytes);
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            base.Read(reader);
            if (!reader.ItemExists("Constrain")) return false;

            Constrain = GH_Convert.ByteArrayToCommonObject<Curve>(reader.GetByteArray("Constrain"));
            return true;
        }
        #endregion

        #region Shells
        public override Point3d GetCenter => Constrain.GetBoundingBox(false).Center;

        #endregion

        #region Preview
        #endregion
    }

    class Field_Trap_Surface : FieldTrap
    {
        public Field_Trap_Surface(double depth) : base(depth) { }

        public Field_Trap_Surface()
        {
        }

        public override IGH_FieldElement Duplicate() => new Field_Trap_Surface(Depth)
        {
            Constrain = Constrain.Duplicate() as Surface,
            Distance = Distance,
            Charge = Charge
        };

        #region Fields
        public Surface Constrain { get; set; }
        #endregion

        public override Guid ElementGuid => new Guid("{8437799F-4F15-4943-83C2-F4AAA3D6371D}");

        public override Vector3d GetDistance(Point3d p)
        {
            double u, v;
            Constrain.ClosestPoint(p, out u, out v);
            return Constrain.PointAt(u, v) - p;
        }


        #region Serializations
        public override bool Write(GH_IWriter writer)
        {
            var bytes = GH_Convert.CommonObjectToByteArray(Constrain);
            if (bytes != null)
                writer.SetByteArray("Constrain", bytes);
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            base.Read(reader);
            if (!reader.ItemExists("Constrain")) return false;

            Constrain = GH_Convert.ByteArrayToCommonObject<Surface>(reader.GetByteArray("Constrain"));
            return true;
        }
        #endregion

        #region Shells
        public override Point3d GetCenter => Constrain.GetBoundingBox(false).Center;

        #endregion

        #region Preview
        #endregion
    }

    class Field_Trap_Point : FieldTrap
    {
        public Field_Trap_Point(double depth) : base(depth) { }

        public Field_Trap_Point()
        {
        }

        public override IGH_FieldElement Duplicate() => new Field_Trap_Point(Depth)
        {
            Constrain = Constrain,
            Distance = Distance,
            Charge = Charge
        };

        #region Fields
        public Point3d Constrain { get; set; }
        #endregion

        public override Guid ElementGuid => new Guid("{0712D098-6423-4EA3-A28F-EDE9E7628A5B}");

        /// <summary>
        /// Constrain - p points from the sample toward the trap point, matching the direction rule
        /// of GetDistance.
        /// </summary>
        public override Vector3d GetDistance(Point3d p) => Constrain - p;

        public override Point3d GetCenter => Constrain;


        #region Serializations
        public override bool Write(GH_IWriter writer)
        {
            // Uses the same CX, CY and CZ keys as the plane trap's origin.
            writer.SetDouble("CX", Constrain.X);

            writer.SetDouble("CY", Constrain.Y);

            writer.SetDouble("CZ", Constrain.Z);
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            var p = Point3d.Origin;
            p.X = reader.GetDouble("CX");
            p.Y = reader.GetDouble("CY");
            p.Z = reader.GetDouble("CZ");
            Constrain = p;
            return base.Read(reader);
        }
        #endregion

        #region Shell
        #endregion

        #region Preview
        #endregion
    }
}
