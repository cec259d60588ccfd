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
            var bs = BaseField.TensorAt(location);
            var wp = WiperField.TensorAt(location).Length;
            if (wp > 1) wp = 1;
            if (wp < 0) wp = 0;
            wp = 1 - wp;
            return bs * wp;
        }

        public override Guid ElementGuid => new Guid("{50E38ECB-BCB4-4897-8EF5-8D3E70F6B1BB}");
        public override BoundingBox BoundingBox { get; }
    }
}
