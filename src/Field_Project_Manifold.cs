/*
 * Builds fields that make a base field follow a geometric datum. The mesh, surface and plane
 * variants move the sample point by the base tensor, project both ends onto the datum and return
 * the difference. The meta-vector and field variants instead build an element match and return its
 * projected or scaled vector. The constructor's absolute flag decides once which function is
 * stored in ForceAt, so Duplicate passes the same flag on to keep that choice.
 */
using System;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Heteroptera
{
    public abstract class Field_Project_Manifold<T> : Field_Project<T>
    {
        protected Field_Project_Manifold(bool absolute)
        {
            IsAbsolute = absolute;
            // Absolute mode samples the base field at the projected point, so the result depends
            // only on where p lands on the datum; relative mode samples it at p itself.
            ForceAt = absolute ? new Func<Point3d, Vector3d>(ABSForce)
                : new Func<Point3d, Vector3d>(SlightForce);
        }

        /// <summary>
        /// Must return the point on the datum nearest x; both force functions call it twice per
        /// sample.
        /// </summary>
        protected abstract Point3d Project(Point3d x);

        protected Vector3d SlightForce(Point3d p)
        {
            var baseTensor = BaseField.TensorAt(p);
            // Example with the plane z=0: p=(0,0,5) and tensor (1,0,1) give Project(1,0,6) -
            // Project(0,0,5) = (1,0,0) - (0,0,0) = (1,0,0), so the part normal to the datum drops
            // out.
            return Project(p + baseTensor) - Project(p);
        }

        protected Vector3d ABSForce(Point3d p)
        {
            var baseTensor = BaseField.TensorAt(Project(p));
            return Project(p + baseTensor) - Project(p);
        }
    }

    public class Field_Project_Mesh : Field_Project_Manifold<Mesh>
    {
        public Field_Project_Mesh(bool isAbsolute) : base(isAbsolute)
        {
        }

        public override IGH_FieldElement Duplicate() => Cloner(new Field_Project_Mesh(IsAbsolute));

        public override Guid ElementGuid => new Guid("{FA5BDED9-2DF3-4012-AC5E-41CC61B93DDD}");

        protected override Point3d Project(Point3d x) => Datum.ClosestPoint(x);
    }

    public class Field_Project_Surface : Field_Project_Manifold<Surface>
    {
        public Field_Project_Surface(bool isAbsolute) : base(isAbsolute)
        {
        }

        public override IGH_FieldElement Duplicate() => Cloner(new Field_Project_Surface(IsAbsolute));

        public override Guid ElementGuid => new Guid("{7FD65F47-E89E-4CC5-A7BF-878C9A63551A}");

        protected override Point3d Project(Point3d x)
        {
            double u, v;
            // The closest-point call yields only the u and v parameters; PointAt turns them into
            // the 3D point.
            Datum.ClosestPoint(x, out u, out v);
            return Datum.PointAt(u, v);
        }
    }

    public class Field_Project_Plane : Field_Project_Manifold<Plane>
    {
        public Field_Project_Plane(bool isAbsolute) : base(isAbsolute)
        {
        }

        public override IGH_FieldElement Duplicate() => Cloner(new Field_Project_Plane(IsAbsolute));

        public override Guid ElementGuid => new Guid("{0172E969-ED96-4493-BC9C-46C060156CFF}");

        protected override Point3d Project(Point3d x) => Datum.ClosestPoint(x);
    }

    public class Field_Project_MetaVector : Field_Project<MetaVector>
    {
        public Field_Project_MetaVector(bool isAbsolute)
        {
            IsAbsolute = isAbsolute;
            ForceAt = isAbsolute
                ? new Func<Point3d, Vector3d>(i => MatchAt(i).ProjectedVector)
                : new Func<Point3d, Vector3d>(i => MatchAt(i).ScaledVector);
        }
        protected MetaVector.ElementMatch MatchAt(Point3d p)
        {
            var baseTensor = BaseField.TensorAt(p);
            // The match is looked up on the datum from the base tensor sampled at p; the
            // constructor then reads ProjectedVector or ScaledVector from it.
            return Datum.ClosestTo(baseTensor);
        }

        public override IGH_FieldElement Duplicate() => Cloner(new Field_Project_MetaVector(IsAbsolute));
        public override Guid ElementGuid => new Guid("{950F1DD4-4828-4C27-8880-8FEC2D7BC755}");
    }

    public class Field_Project_Field : Field_Project<GH_Field>
    {
        public Field_Project_Field(bool isAbsolute)
        {
            IsAbsolute = isAbsolute;
            ForceAt = isAbsolute
                ? new Func<Point3d, Vector3d>(i => MatchAt(i).ProjectedVector)
                : new Func<Point3d, Vector3d>(i => MatchAt(i).ScaledVector);
        }

        protected MetaVector.ElementMatch MatchAt(Point3d p)
        {
            var baseTensor = BaseField.TensorAt(p);
            var datumTensor = Datum.TensorAt(p);
            // Builds the match directly from the datum field's tensor at the same point and the
            // base tensor, with 0 as the middle argument, instead of searching.
            return new MetaVector.ElementMatch(datumTensor, 0, baseTensor);
        }

        public override IGH_FieldElement Duplicate() => Cloner(new Field_Project_Field(IsAbsolute));
        public override Guid ElementGuid => new Guid("{72511757-96A9-43F2-953F-58BC5A5418D9}");
    }
}
