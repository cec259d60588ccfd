/*
 * Scales a base field down by the strength of a wiper field: the wiper tensor's length is clamped
 * to 0..1 and inverted, so a length of 0.3 keeps 70% of the base tensor and any length of 1 or
 * more gives zero.
 */
using System;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Heteroptera
{
    class Field_Wiper : GH_FieldElement
    {
        public GH_Field BaseField;

        public GH_Field WiperField;

        public override IGH_FieldElement Duplicate() =>
            new Field_Wiper { BaseField = BaseField, WiperField = WiperField };
        public override Vector3d Force(Point3d location)
        {
            var baseTensor = BaseField.TensorAt(location);
            var wipe = WiperField.TensorAt(location).Length;
            if (wipe > 1) wipe = 1;
            if (wipe < 0) wipe = 0;
            wipe = 1 - wipe;
            return baseTensor * wipe;
        }

        public override Guid ElementGuid => new Guid("{50E38ECB-BCB4-4897-8EF5-8D3E70F6B1BB}");
        public override BoundingBox BoundingBox { get; }
    }
}
