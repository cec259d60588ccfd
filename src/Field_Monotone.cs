/*
 * Defines a field element whose force is the same vector Vforce at every sample point, with no
 * limits and an empty bounding box. The vector is saved and restored as three doubles under the
 * keys X, Y and Z.
 */
using System;

using Rhino.Geometry;


using GH_IO;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper;

namespace Heteroptera
{
    internal class Field_Monotone : GH_FieldElement
    {
        public Vector3d Vforce;

        /// <summary>
        /// Starts unlimited. Duplicate goes through this constructor, so a copy is always unlimited
        /// whatever the source's limits were.
        /// </summary>
        public Field_Monotone(Vector3d v)
        {
            Vforce = v;
            IsLimited = false;
            Limits = Box.Empty;
        }


        public override IGH_FieldElement Duplicate()
        {
            return new Field_Monotone(Vforce);
        }

        public override Vector3d Force(Point3d location)
        {
            return Vforce;
        }

        public override Guid ElementGuid
        {
            get { return new Guid("{2FE8195E-0425-4838-8E62-7E54C904A4DA}"); }
        }

        public override BoundingBox BoundingBox
        {
            get { return BoundingBox.Empty; }
        }

        public override bool Write(GH_IWriter writer)
        {
            writer.SetDouble("X", Vforce.X);
            writer.SetDouble("Y", Vforce.Y);
            writer.SetDouble("Z", Vforce.Z);
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            Vforce = new Vector3d(reader.GetDouble("X"), reader.GetDouble("Y"), reader.GetDouble("Z"));
            return base.Read(reader);
        }
    }
}
