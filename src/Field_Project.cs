/*
 * Abstract field element that holds a Datum of type T and a BaseField; Force calls the ForceAt
 * delegate, which derived classes must set before use.
 */
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;

namespace Heteroptera
{
    public abstract class Field_Project<T> : GH_FieldElement
    {
        public T Datum;
        public GH_Field BaseField;
        protected Func<Point3d, Vector3d> ForceAt;


        public bool IsAbsolute = false;
        // default constructor


        public Field_Project()
        {

            IsLimited = false;

        }
        public override Vector3d Force(Point3d location)
        {
            return ForceAt(location);
        }
        public override BoundingBox BoundingBox => BoundingBox.Empty;


        /// <summary>
        /// Copies Datum and BaseField into the given instance and returns it; ForceAt and
        /// IsAbsolute keep the values the target already had.
        /// </summary>
        public Field_Project<T> Cloner(Field_Project<T> m)
        {
            m.Datum = Datum;
            m.BaseField = BaseField;
            return m;

        }
    }
}
