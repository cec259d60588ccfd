/*
 * Defines field elements that each turn a sample point into a force vector. Some forces follow a
 * curve's curvature, its tangent or the offset from it; the others come from points: a dragged
 * vector, a charged pull weighted by distance, and a charged directional emission. Every element
 * implements Force for evaluation, Write and Read for persistence under string keys that must stay
 * paired, and Duplicate for copying. The point-based elements also supply IsCoincident and a
 * bounding box at their location, and draw a glyph sized in screen pixels. Distance weights come
 * from helpers on VectorX.
 */
using System;
using System.Drawing;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Heteroptera
{
    /// <summary>
    /// Curve element that pushes along the negated curvature vector of the closest curve point,
    /// away from the centre of curvature, so the force grows with curvature and vanishes on
    /// straight spans.
    /// </summary>
    internal class Field_Curvature : GH_FieldElement
    {
        public Curve BaseCurve;
        public double Distance;
        public double Charge;
        public Field_Curvature(Curve baseCurve, double distance, double charge)
        {
            BaseCurve = baseCurve;
            Distance = distance;
            Charge = charge;
        }


        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // The curve is stored only if it converts to bytes; Read checks for the key, so a file
            // without it leaves BaseCurve as it was.
            byte[] bytes = GH_Convert.CommonObjectToByteArray(BaseCurve);
            if (bytes != null)
                writer.SetByteArray("Curve", bytes);
            writer.SetDouble("Distance", Distance);
            writer.SetDouble("Charge", Charge);
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            if (reader.ItemExists("Curve"))
            {
                BaseCurve = GH_Convert.ByteArrayToCommonObject<Curve>(reader.GetByteArray("Curve"));
            }
            Distance = reader.GetDouble("Distance");
            Charge = reader.GetDouble("Charge");
            return base.Read(reader);
        }



        public override IGH_FieldElement Duplicate()
        {
            return new Field_Curvature(BaseCurve.DuplicateCurve(), Distance, Charge)
            {
                IsLimited = IsLimited,
                Limits = Limits,
            };
        }

        public override Vector3d Force(Point3d location)
        {
            // Zero charge returns early, before the closest-point search.
            if (Charge == 0) return Vector3d.Zero;
            double t;
            BaseCurve.ClosestPoint(location, out t);
            // RhinoCommon returns a curvature vector aimed at the centre of the osculating circle
            // with length 1/radius; negating it aims the vector outward, so radius 2 gives a
            // length of 0.5.
            Vector3d curvature = -BaseCurve.CurvatureAt(t);

            // A straight span gives a near-zero curvature vector and therefore no force.
            if (curvature.IsTiny(1e-64))
                return Vector3d.Zero;

            Point3d c = BaseCurve.PointAt(t);
            Vector3d move = c - location;

            // The direction stays that of the curvature, not of the offset. The offset's length to
            // the closest point, together with Distance, only sets the weight from
            // VectorX.Gaussian.
            return curvature * Charge * VectorX.Gaussian(move.Length, Distance);
        }



        public override Guid ElementGuid
        {
            get { return new Guid("{82DB0E60-6CA9-4EB4-88E5-F6BC2413495B}"); }
        }

        public override BoundingBox BoundingBox
        {
            get;
        }
    }





    /// <summary>
    /// Point element whose force is Vector passed through VectorX.GaussianProject with Radius and
    /// the sample's distance to Location; only that distance matters, not the direction from
    /// Location to the sample.
    /// </summary>
    internal class Field_Drag : GH_FieldElement
    {
        public Point3d Location { get; private set; }
        public Vector3d Vector { get; private set; }
        public double Radius { get; private set; }


        public Field_Drag(Point3d location, Vector3d vector, double radius)
        {
            Location = location;
            Vector = vector;
            Radius = radius;

        }

        public Field_Drag()
        {
            // With Vector unset, Force returns zero until Read or the other constructor supplies
            // values.
            Vector = Vector3d.Unset;
            Location = Point3d.Unset;
            Radius = 0;
        }


        public override IGH_FieldElement Duplicate()
        {

            return new Field_Drag()
            {
                IsLimited = IsLimited,
                Limits = Limits,
                Location = Location,
                Vector = Vector,
                Radius = Radius
            };
        }

        public override Guid ElementGuid
        {
            get { return new Guid("{616E816D-BB96-4C60-8636-E97B325DFE4C}"); }
        }

        public override BoundingBox BoundingBox
        {
            get { return new BoundingBox(Location, Location); }
        }


        public override bool IsCoincident(Point3d point, double tolerance)
        {
            // Used for picking: the element matches any point within tolerance of Location.
            return Location.DistanceTo(point) <= tolerance;
        }

        public override Vector3d Force(Point3d location)
        {
            // An unset or near-zero vector gives no force.
            if (Vector == Vector3d.Unset || Vector.IsTiny(1e-64)) return Vector3d.Zero;
            double d = Location.DistanceTo(location);
            return new VectorX(Vector).GaussianProject(d, Radius);
        }



        #region I/O


        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {


            // The keys LX to VZ and Radius must match Read, which uses GetDouble and so expects
            // every key to be present.
            writer.SetDouble("LX", Location.X);
            writer.SetDouble("LY", Location.Y);
            writer.SetDouble("LZ", Location.Z);

            writer.SetDouble("VX", Vector.X);
            writer.SetDouble("VY", Vector.Y);
            writer.SetDouble("VZ", Vector.Z);

            writer.SetDouble("Radius", Radius);

            return base.Write(writer);


        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            Location = new Point3d(reader.GetDouble("LX"), reader.GetDouble("LY"), reader.GetDouble("LZ"));
            Vector = new Vector3d(reader.GetDouble("VX"), reader.GetDouble("VY"), reader.GetDouble("VZ"));
            Radius = reader.GetDouble("Radius");
            return base.Read(reader);
        }

        #endregion



        public override void DrawViewportWires(GH_PreviewWireArgs args)
        {
            double s;
            // s is the number of pixels per world unit at Location; if it cannot be computed or is
            // not positive, only an X point is drawn.
            if (!args.Viewport.GetWorldToScreenScale(Location, out s) || s <= 0)
            {
                args.Pipeline.DrawPoint(Location, Rhino.Display.PointStyle.X, 4, args.Color);
                return;
            }

            Plane nearPlane;
            if (!args.Viewport.GetFrustumNearPlane(out nearPlane))
            {
                args.Pipeline.DrawPoint(Location, Rhino.Display.PointStyle.X, 4, args.Color);
                return;
            }

            nearPlane.Origin = Location;
            // Dividing 8 by s turns 8 pixels into world units so the inner circle keeps a fixed
            // screen size; for example, s = 10 gives 0.8.
            double d2 = 8.0 / s;



            {
                args.Pipeline.DrawCircle(new Circle(nearPlane, d2), args.Color, 2);
                // This second circle shows Radius in world units, so it grows and shrinks with
                // zoom.
                args.Pipeline.DrawCircle(new Circle(nearPlane, Radius), args.Color, 1);
                // With no direction, a diagonal slash is drawn across the inner circle instead of
                // a marker.
                if (Vector == Vector3d.Unset || Vector.IsZero)
                {
                    Point3d pt0 = nearPlane.PointAt(d2, d2, 0.0);
                    Point3d pt = nearPlane.PointAt(-d2, -d2, 0.0);
                    args.Pipeline.DrawLine(pt0, pt, args.Color, 2);
                }
                else
                {
                    Vector3d unitVector = Vector;
                    unitVector.Unitize();

                    // The marker's position is pushed out past the inner circle by a third of
                    // Radius along the unit direction, and its size is l*s pixels. For example,
                    // Radius 3 and s 10 give l = 1, a position 1.8 units out and a size of 10
                    // pixels.
                    double l = Radius / 3;
                    Point3d pt = Location + unitVector * (d2 + l);
                    args.Pipeline.DrawMarker(pt, unitVector, args.Color, 2, l * s, Math.PI);
                }
            }
        }



    }

    /// <summary>
    /// Curve element that pushes along the curve tangent at the closest point. The push can be
    /// scaled by a power of the local curvature, weighted by distance, and rotated off the tangent.
    /// </summary>
    internal class Field_Along : GH_FieldElement
    {
        public Curve BaseCurve;
        public double Distance;
        public double Charge;
        public double CurvatureIntensity;
        public double RotationAngle;


        public Field_Along(Curve baseCurve, double distance, double roughCharge, double curvatureIntensity, double rotationAngle)
        {
            BaseCurve = baseCurve;
            Distance = distance;
            // Charge is rescaled by exp(intensity * mul), with mul 4.5 for negative intensity and
            // 1.4 otherwise. For example, intensity 0.5 with roughCharge 2 gives exp(0.7)*2 ≈
            // 4.03, intensity -0.5 gives about 0.105 times roughCharge, and intensity 0 leaves the
            // charge unchanged.
            double mul = curvatureIntensity < 0 ? 4.5 : 1.4;
            Charge = Math.Exp(curvatureIntensity * mul) * roughCharge;
            CurvatureIntensity = curvatureIntensity;
            RotationAngle = rotationAngle;
        }


        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            byte[] bytes = GH_Convert.CommonObjectToByteArray(BaseCurve);
            if (bytes != null)
                writer.SetByteArray("Curve", bytes);
            writer.SetDouble("Distance", Distance);
            // The stored Charge is the already rescaled one, and Read restores it directly without
            // applying the exponential again.
            writer.SetDouble("Charge", Charge);
            writer.SetDouble("Intensity", CurvatureIntensity);
            writer.SetDouble("Angle", RotationAngle);
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            if (reader.ItemExists("Curve"))
            {
                BaseCurve = GH_Convert.ByteArrayToCommonObject<Curve>(reader.GetByteArray("Curve"));
            }
            Distance = reader.GetDouble("Distance");
            Charge = reader.GetDouble("Charge");
            CurvatureIntensity = reader.GetDouble("Intensity");
            RotationAngle = reader.GetDouble("Angle");
            return base.Read(reader);
        }
        /// <summary>
        /// Used by Duplicate so the fields can be set through an object initializer.
        /// </summary>
        Field_Along()
        {

        }


        public override IGH_FieldElement Duplicate()
        {
            // Unlike Field_Curvature and Field_Curve, this copy shares the same curve reference
            // instead of duplicating the curve.
            return new Field_Along()
            {
                BaseCurve = BaseCurve,
                Charge = Charge,
                CurvatureIntensity = CurvatureIntensity,
                RotationAngle = RotationAngle,
                Distance = Distance,
                IsLimited = IsLimited,
                Limits = Limits
            };
        }

        public override Vector3d Force(Point3d location)
        {

            if (Charge == 0) return Vector3d.Zero;
            double t;
            BaseCurve.ClosestPoint(location, out t);

            // TangentAt gives a unit tangent whose sign follows the curve direction, so reversing
            // the curve reverses the force.
            Vector3d unitTangent = BaseCurve.TangentAt(t);
            Point3d c = BaseCurve.PointAt(t);
            Vector3d move = location - c;
            double dist = move.Length;



            double k = BaseCurve.CurvatureAt(t).Length;
            // With nonzero intensity the tangent is scaled by k^intensity, or by zero where the
            // curvature is zero, so straight spans then give no force; for example, k = 0.25 with
            // intensity 2 gives 0.0625.
            if (CurvatureIntensity != 0) unitTangent *= k > 0 ? Math.Pow(k, CurvatureIntensity) : 0;


            // A non-positive Distance skips the distance weight, leaving full strength at any
            // distance.
            if (Distance > 0) unitTangent *= VectorX.Gaussian(dist, Distance);


            if (RotationAngle != 0)
            {
                // Rotates by RotationAngle radians about the normal of the plane spanned by the
                // tangent and the offset from the curve; a positive angle tilts the force toward
                // the sample.
                unitTangent.Rotate(RotationAngle, Rhino.Geometry.Vector3d.CrossProduct(unitTangent, move));
            }

            // Charge here already includes the exponential factor from the constructor.
            return unitTangent * Charge;
        }



        public override Guid ElementGuid
        {
            get { return new Guid("{D765B7FC-0457-425C-9C6D-5DA022B7ACC7}"); }
        }

        public override BoundingBox BoundingBox
        {
            get;
        }
    }




    /// <summary>
    /// Curve element that pushes along the unit offset from the closest curve point to the sample,
    /// so a positive Charge pushes away from the curve and a negative one pulls toward it.
    /// </summary>
    internal class Field_Curve : GH_FieldElement
    {
        public Curve BaseCurve;
        public double Distance;
        public double Charge;
        public double RotationAngle;


        public Field_Curve(Curve baseCurve, double distance, double charge, double rotationAngle)
        {
            BaseCurve = baseCurve;
            Distance = distance;
            Charge = charge;
            RotationAngle = rotationAngle;
        }


        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            byte[] bytes = GH_Convert.CommonObjectToByteArray(BaseCurve);
            if (bytes != null)
                writer.SetByteArray("Curve", bytes);
            writer.SetDouble("Distance", Distance);
            writer.SetDouble("Charge", Charge);
            writer.SetDouble("Angle", RotationAngle);
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            if (reader.ItemExists("Curve"))
            {
                BaseCurve = GH_Convert.ByteArrayToCommonObject<Curve>(reader.GetByteArray("Curve"));
            }
            Distance = reader.GetDouble("Distance");
            Charge = reader.GetDouble("Charge");
            RotationAngle = reader.GetDouble("Angle");
            return base.Read(reader);
        }


        public override IGH_FieldElement Duplicate()
        {
            return new Field_Curve(BaseCurve.DuplicateCurve(), Distance, Charge, RotationAngle)
            {
                IsLimited = IsLimited,
                Limits = Limits
            };
        }

        public override Vector3d Force(Point3d location)
        {
            if (Charge == 0) return Vector3d.Zero;
            double t;
            BaseCurve.ClosestPoint(location, out t);
            Point3d c = BaseCurve.PointAt(t);
            Vector3d move = location - c;
            // The distance is taken before Unitize so the weight uses the true distance, not 1.
            double dist = move.Length;
            move.Unitize();

            // A non-positive Distance skips the weight, so the force has the same strength at any
            // distance.
            if (Distance > 0) move *= VectorX.Gaussian(dist, Distance);


            if (RotationAngle != 0)
            {
                // Rotating about the tangent swings the radial direction around the curve, giving
                // a swirl; the angle is in radians.
                move.Rotate(RotationAngle, BaseCurve.TangentAt(t));
            }
            return move * Charge;
        }



        public override Guid ElementGuid
        {
            get { return new Guid("{6D39BB3E-993C-4AC4-8C89-C13AF0125856}"); }
        }

        public override BoundingBox BoundingBox
        {
            get;
        }
    }



    /// <summary>
    /// Point charge whose force comes from the vector running from the sample to Location, shaped
    /// by VectorX.GaussianProject with Distance, then scaled by Charge.
    /// </summary>
    internal class Field_Gaussian : GH_FieldElement
    {
        private Point3d m_location;
        Double m_distance;
        private Double m_charge;


        /// <summary>
        /// The defaults are Distance 2 and Charge 1; Read falls back to the same values for keys
        /// that are absent.
        /// </summary>
        public Field_Gaussian()
        {
            m_distance = 2;
            m_charge = 1;
        }

        public override IGH_FieldElement Duplicate()
        {
            return new Field_Gaussian()
            {
                Distance = Distance,
                IsLimited = IsLimited,
                Limits = Limits,
                Location = Location,
                Charge = Charge
            };
        }

        public Point3d Location
        {
            get { return m_location; }
            set { m_location = value; }
        }

        public Double Charge
        {
            get { return m_charge; }
            set { m_charge = value; }
        }

        public Double Distance
        {
            get { return m_distance; }
            set { m_distance = value; }
        }



        public override Guid ElementGuid
        {
            get { return new Guid("{F4A9DF9F-6F3A-48C3-912A-00565C6193E9}"); }
        }

        public override BoundingBox BoundingBox
        {
            get { return new BoundingBox(m_location, m_location); }
        }


        public override bool IsCoincident(Point3d point, double tolerance)
        {
            return Location.DistanceTo(point) <= tolerance;
        }

        public override Vector3d Force(Point3d location)
        {
            if (m_charge == 0) return Vector3d.Zero;

            Vector3d direction = m_location - location;
            // A sample at the centre has no direction and yields zero.
            if (direction.IsTiny(1e-64)) return Vector3d.Zero;

            return new VectorX(direction).GaussianProject(m_distance) * m_charge;


        }



        #region I/O

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetDouble("X", Location.X);
            writer.SetDouble("Y", Location.Y);
            writer.SetDouble("Z", Location.Z);
            writer.SetDouble("Charge", Charge);
            writer.SetDouble("Distance", Distance);
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // The defaults are set first because TryGetDouble writes into the backing fields only
            // when the key exists; files lacking Charge or Distance therefore keep 1 and 2.
            Charge = 1;
            Distance = 2;
            Location = new Point3d(reader.GetDouble("X"), reader.GetDouble("Y"), reader.GetDouble("Z"));
            reader.TryGetDouble("Charge", ref m_charge);
            reader.TryGetDouble("Distance", ref m_distance);
            return base.Read(reader);
        }


        #endregion





        public override void DrawViewportWires(GH_PreviewWireArgs args)
        {
            double s;
            if (!args.Viewport.GetWorldToScreenScale(Location, out s) || s <= 0)
            {
                args.Pipeline.DrawPoint(Location, Rhino.Display.PointStyle.X, 4, args.Color);
                return;
            }

            Plane nearPlane;
            if (!args.Viewport.GetFrustumNearPlane(out nearPlane))
            {
                args.Pipeline.DrawPoint(Location, Rhino.Display.PointStyle.X, 4, args.Color);
                return;
            }

            nearPlane.Origin = Location;
            // These are screen-constant radii of 3, 8 and 15 pixels, turned into world units by
            // dividing by the pixels-per-unit scale.
            double d1 = 3 / s;
            double d2 = 8 / s;
            double d3 = 15 / s;

            {
                args.Pipeline.DrawCircle(new Circle(nearPlane, d1), args.Color, 2);
                args.Pipeline.DrawCircle(new Circle(nearPlane, d2), args.Color, 2);
                // This circle has radius Distance in world units.
                args.Pipeline.DrawCircle(new Circle(nearPlane, m_distance), args.Color, 1);
                // Zero charge draws a slash instead of markers.
                if (Charge == 0)
                {
                    Point3d pt0 = nearPlane.PointAt(d2, d2, 0);
                    Point3d pt = nearPlane.PointAt(-d2, -d2, 0);
                    args.Pipeline.DrawLine(pt0, pt, args.Color, 2);
                }
                else if (Charge < 0)
                {
                    // For a negative charge, four markers are placed at the 15-pixel corners, each
                    // aimed outward from Location and drawn with angle PI.
                    Point3d pt0 = nearPlane.PointAt(d3, d3, 0);
                    Point3d pt1 = nearPlane.PointAt(-d3, d3, 0);
                    Point3d pt2 = nearPlane.PointAt(-d3, -d3, 0);
                    Point3d pt3 = nearPlane.PointAt(d3, -d3, 0);

                    args.Pipeline.DrawMarker(pt0, (pt0 - Location), args.Color, 2, 10, Math.PI);
                    args.Pipeline.DrawMarker(pt1, (pt1 - Location), args.Color, 2, 10, Math.PI);
                    args.Pipeline.DrawMarker(pt2, (pt2 - Location), args.Color, 2, 10, Math.PI);
                    args.Pipeline.DrawMarker(pt3, (pt3 - Location), args.Color, 2, 10, Math.PI);

                }
                else
                {
                    // For a positive charge, markers are placed at the 8-pixel corners, aimed
                    // outward, with the default angle.
                    Point3d pt0 = nearPlane.PointAt(d2, d2, 0);
                    Point3d pt1 = nearPlane.PointAt(-d2, d2, 0);
                    Point3d pt2 = nearPlane.PointAt(-d2, -d2, 0);
                    Point3d pt3 = nearPlane.PointAt(d2, -d2, 0);
                    args.Pipeline.DrawMarker(pt0, (pt0 - Location), args.Color, 2, 10);
                    args.Pipeline.DrawMarker(pt1, (pt1 - Location), args.Color, 2, 10);
                    args.Pipeline.DrawMarker(pt2, (pt2 - Location), args.Color, 2, 10);
                    args.Pipeline.DrawMarker(pt3, (pt3 - Location), args.Color, 2, 10);
                }
            }
        }



    }

    /// <summary>
    /// Point emitter whose force at a sample comes from VectorX.GaussianProject. It is given the
    /// offset from Location, the emitted Vector, Attenuation, and a span scaled by the vector
    /// length, and the result is multiplied by Charge.
    /// </summary>
    internal class Field_Radio : GH_FieldElement
    {
        public Point3d Location { get; private set; }
        public Vector3d Vector { get; private set; }
        public double Attenuation { get; private set; }
        public double Span { get; private set; }
        public double Charge { get; private set; }

        public Field_Radio()
        {
            // The default state leaves Span and Charge at zero, Vector and Location unset, and
            // Attenuation at 1.
            Vector = Vector3d.Unset;
            Location = Point3d.Unset;
            Attenuation = 1d;
        }

        public Field_Radio(Point3d location, Vector3d vector, double attenuation, double span, double charge)
        {
            Location = location;
            Vector = vector;
            Attenuation = attenuation;
            Span = span;
            Charge = charge;
        }


        public override IGH_FieldElement Duplicate()
        {

            return new Field_Radio()
            {
                IsLimited = IsLimited,
                Limits = Limits,
                Location = Location,
                Vector = Vector,
                Attenuation = Attenuation,
                Span = Span,
                Charge = Charge
            };
        }

        public override Guid ElementGuid
        {
            get { return new Guid("{354F5644-687C-41D5-868F-0A6371882B2A}"); }
        }

        public override BoundingBox BoundingBox
        {
            get { return new BoundingBox(Location, Location); }
        }


        public override bool IsCoincident(Point3d point, double tolerance)
        {
            return Location.DistanceTo(point) <= tolerance;
        }

        public override Vector3d Force(Point3d location)
        {
            Vector3d dif = location - Location;
            // A zero-length vector gives no force.
            if (Vector.Length == 0) return Vector3d.Zero;
            // At the emitter itself the raw Vector is returned without Charge. Elsewhere the span
            // passed on is Span times the length of Vector; for example, Span 2 with length 3
            // gives 6.
            return dif.IsTiny() ? Vector : new VectorX(dif).GaussianProject(Vector, Attenuation, Span * Vector.Length) * Charge;
        }



        #region I/O


        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {


            writer.SetDouble("LX", Location.X);
            writer.SetDouble("LY", Location.Y);
            writer.SetDouble("LZ", Location.Z);

            writer.SetDouble("VX", Vector.X);
            writer.SetDouble("VY", Vector.Y);
            writer.SetDouble("VZ", Vector.Z);

            // Attenuation is stored under the key Power, and Read uses the same key.
            writer.SetDouble("Power", Attenuation);
            writer.SetDouble("Span", Span);
            writer.SetDouble("Charge", Charge);

            return base.Write(writer);


        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            Location = new Point3d(reader.GetDouble("LX"), reader.GetDouble("LY"), reader.GetDouble("LZ"));
            Vector = new Vector3d(reader.GetDouble("VX"), reader.GetDouble("VY"), reader.GetDouble("VZ"));
            Attenuation = reader.GetDouble("Power");
            Span = reader.GetDouble("Span");
            Charge = reader.GetDouble("Charge");
            return base.Read(reader);
        }

        #endregion



        public override void DrawViewportWires(GH_PreviewWireArgs args)
        {
            double s;
            if (!args.Viewport.GetWorldToScreenScale(Location, out s) || s <= 0)
            {
                args.Pipeline.DrawPoint(Location, Rhino.Display.PointStyle.X, 4, args.Color);
                return;
            }

            Plane nearPlane;
            if (!args.Viewport.GetFrustumNearPlane(out nearPlane))
            {
                args.Pipeline.DrawPoint(Location, Rhino.Display.PointStyle.X, 4, args.Color);
                return;
            }

            nearPlane.Origin = Location;
            // 8 pixels converted to world units, as in the other point elements.
            double d2 = 8.0 / s;



            {
                args.Pipeline.DrawCircle(new Circle(nearPlane, d2), args.Color, 2);
                if (Vector == Vector3d.Unset || Vector.IsZero)
                {
                    Point3d pt0 = nearPlane.PointAt(d2, d2, 0.0);
                    Point3d pt = nearPlane.PointAt(-d2, -d2, 0.0);
                    args.Pipeline.DrawLine(pt0, pt, args.Color, 2);
                }
                else
                {
                    double l = Vector.Length;
                    // Scaling by (d2 + l) / l places the marker d2 beyond the vector's tip; for
                    // example, length 2 and d2 = 0.8 put it 2.8 units out, and its size l*s is the
                    // vector's on-screen length in pixels.
                    Point3d pt = Location + ((d2 + l) / l) * Vector;
                    args.Pipeline.DrawMarker(pt, Vector, args.Color, 2, l * s, Math.PI);
                }
            }
        }

    }
}
