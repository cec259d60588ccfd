/*
 * Field element whose force keeps the base field's direction and lengthens it by the booster
 * field's magnitude raised to BoostValue.
 */
using GH_IO.Serialization;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;

namespace Heteroptera
{
    class Field_Booster : GH_FieldElement
    {
        public GH_Field BaseField;
        public GH_Field Booster;
        public double BoostValue;


        public Field_Booster(GH_Field baseField, GH_Field booster, double boost)
        {
            BaseField = baseField;
            Booster = booster;
            // A negative exponent is clamped to 0, in which case Math.Pow yields 1 and every
            // length grows by exactly 1.
            BoostValue = Math.Max(boost, 0);
            IsLimited = false;
        }

        public override IGH_FieldElement Duplicate()
        {
            // The copy refers to the same base and booster field objects.
            return new Field_Booster(BaseField, Booster, BoostValue);
        }

        public override Vector3d Force(Point3d location)
        {
            var vec = BaseField.TensorAt(location);
            var boost = Booster.TensorAt(location).Length;
            var len = vec.Length;
            vec.Unitize();
            // Example: base length 2, booster magnitude 3 and BoostValue 2 give 2 + 3² = 11.
            var outlen = len + Math.Pow(boost, BoostValue);
            return vec * outlen;
        }

        public override Guid ElementGuid => new Guid("{596A78AB-AA1D-4686-9E6E-333104F5B6F1}");
        public override BoundingBox BoundingBox => BoundingBox.Empty;
    }
}
