/*
 * Rotates a base field's tensor at each location about an axis read from a second field, by an
 * angle taken from a third field and scaled by Factor.
 */
using System;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Heteroptera
{
    class Field_Rotate : GH_FieldElement
    {
        #region Overrides
        public override IGH_FieldElement Duplicate() =>
            new Field_Rotate { BaseField = BaseField, Axis = Axis, Rotary = Rotary, Factor = Factor };

        public override Vector3d Force(Point3d location)
        {
            var baseTensor = BaseField.TensorAt(location);
            var axisTensor = Axis.TensorAt(location);
            // Without a Rotary field the angle is just Factor, in radians: Factor = π/2 turns
            // (1,0,0) about (0,0,1) into (0,1,0).
            var rotaryValue = Rotary?.TensorAt(location).Length ?? 1;
            var angle = rotaryValue * Factor;
            baseTensor.Rotate(angle,axisTensor);
            return baseTensor;
        }

        public override Guid ElementGuid => new Guid("{86F430EE-3B53-44A0-AA8D-71BC4706D787}");
        public override BoundingBox BoundingBox { get; }
        #endregion

        #region Fields
        public GH_Field BaseField;
        public GH_Field Axis;
        public GH_Field Rotary;
        public double Factor;
        #endregion

    }
}
