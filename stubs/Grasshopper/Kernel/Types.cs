// Stand-in for Grasshopper, written for Heteroptera: the goo types (Grasshopper's wrapped values) and their
// casting between the common types, as parameters use it when data flows along wires.
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>
    /// Grasshopper's IGH_Goo also extends GH_ISerializable and declares IsValidWhyNot and
    /// EmitProxy; this stub declares none of them, so its goo can neither be written nor read, nor
    /// say why it is invalid.
    /// </summary>
    public interface IGH_Goo
    {
        bool IsValid { get; }
        string TypeName { get; }
        string TypeDescription { get; }
        IGH_Goo Duplicate();
        bool CastFrom(object source);
        bool CastTo<T>(out T target);
        object ScriptVariable();
    }

    /// <summary>Fast conversions of primitive goo; a conversion that does not apply throws InvalidCastException.</summary>
    public interface IGH_QuickCast
    {
        double QC_Num();
        Color QC_Col();
        Point3d QC_Pt();
        Vector3d QC_Vec();
        Complex QC_Complex();
        Interval QC_Interval();
    }

    public abstract partial class GH_Goo<T> : IGH_Goo, IGH_QuickCast
    {
        public T m_value;
        protected GH_Goo() { }
        protected GH_Goo(T value) { m_value = value; }
        public virtual T Value { get => m_value; set => m_value = value; }
        public abstract bool IsValid { get; }
        public abstract string TypeName { get; }
        public abstract string TypeDescription { get; }
        public abstract IGH_Goo Duplicate();
        public override string ToString() => m_value == null ? "Null" : m_value.ToString();
        public virtual object ScriptVariable() => m_value;

        /// <summary>Takes the value of another goo or a raw value of type T.</summary>
        public virtual bool CastFrom(object source)
        {
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (source is T t) { m_value = t; return true; }
            return false;
        }

        /// <summary>Hands the value on when it is, or converts to, a Q.</summary>
        public virtual bool CastTo<Q>(ref Q target)
        {
            if (m_value is Q q) { target = q; return true; }
            if (this is Q self) { target = self; return true; }
            return false;
        }

        private Q QuickCast<Q>()
        {
            var q = default(Q);
            if (CastTo(ref q)) return q;
            throw new InvalidCastException($"{TypeName} can not be cast to {typeof(Q).Name}");
        }
        public double QC_Num() => QuickCast<double>();
        public Color QC_Col() => QuickCast<Color>();
        public Point3d QC_Pt() => QuickCast<Point3d>();
        public Vector3d QC_Vec() => QuickCast<Vector3d>();
        public Complex QC_Complex() => QuickCast<Complex>();
        public Interval QC_Interval() => QuickCast<Interval>();

        bool IGH_Goo.CastTo<Q>(out Q target)
        {
            target = default;
            return CastTo(ref target);
        }

        internal static bool ToDouble(object source, out double value)
        {
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            switch (source)
            {
                case double d: value = d; return true;
                case int i: value = i; return true;
                case bool b: value = b ? 1 : 0; return true;
                case string s: return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
                default: value = 0; return false;
            }
        }
    }

    /// <summary>Goo that holds geometry.</summary>
    public interface IGH_GeometricGoo : IGH_Goo
    {
        /// <summary>
        /// Grasshopper's IGH_GeometricGoo also asks for transforming, morphing and duplicating the
        /// geometry, and for reference ids; this stub asks only for the bounding box.
        /// </summary>
        BoundingBox Boundingbox { get; }
    }

    public abstract partial class GH_GeometricGoo<T> : GH_Goo<T>, IGH_GeometricGoo
    {
        protected GH_GeometricGoo() { }
        protected GH_GeometricGoo(T value) : base(value) { }

        /// <summary>
        /// In Grasshopper each geometric goo type supplies its own box; this stub derives it from
        /// the value with one switch, so a value of a type not listed, or a null value, gives
        /// BoundingBox.Empty.
        /// </summary>
        public BoundingBox Boundingbox
        {
            get
            {
                switch (m_value)
                {
                    case Point3d p: return new BoundingBox(new[] { p });
                    case Plane p: return new BoundingBox(new[] { p.Origin });
                    case Line l: return l.BoundingBox;
                    case Circle c: return c.BoundingBox;
                    case Arc a: return a.BoundingBox();
                    case Rectangle3d r: return r.BoundingBox;
                    case Box b: return b.BoundingBox;
                    case GeometryBase g: return g.GetBoundingBox(true);
                    default: return BoundingBox.Empty;
                }
            }
        }
    }

    public partial class GH_Number : GH_Goo<double>
    {
        public GH_Number() { }
        public GH_Number(double value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Number";
        public override string TypeDescription => "A double precision floating point number";
        public override IGH_Goo Duplicate() => new GH_Number(m_value);
        public override string ToString() => m_value.ToString(CultureInfo.InvariantCulture);
        public override bool CastFrom(object source)
        {
            if (!ToDouble(source, out var d)) return false;
            m_value = d;
            return true;
        }
        public override bool CastTo<Q>(ref Q target)
        {
            if (typeof(Q) == typeof(int)) { target = (Q)(object)(int)Math.Round(m_value); return true; }
            if (typeof(Q) == typeof(GH_Integer)) { target = (Q)(object)new GH_Integer((int)Math.Round(m_value)); return true; }
            if (typeof(Q) == typeof(Complex)) { target = (Q)(object)new Complex(m_value, 0); return true; }
            if (typeof(Q) == typeof(Interval)) { target = (Q)(object)new Interval(0, m_value); return true; }
            return base.CastTo(ref target);
        }
    }

    public partial class GH_Integer : GH_Goo<int>
    {
        public GH_Integer() { }
        public GH_Integer(int value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Integer";
        public override string TypeDescription => "A 32-bit signed integer";
        public override IGH_Goo Duplicate() => new GH_Integer(m_value);
        public override bool CastFrom(object source)
        {
            if (!ToDouble(source, out var d)) return false;
            m_value = (int)Math.Round(d);
            return true;
        }
        public override bool CastTo<Q>(ref Q target)
        {
            if (typeof(Q) == typeof(double)) { target = (Q)(object)(double)m_value; return true; }
            if (typeof(Q) == typeof(GH_Number)) { target = (Q)(object)new GH_Number(m_value); return true; }
            return base.CastTo(ref target);
        }
    }

    public partial class GH_Boolean : GH_Goo<bool>
    {
        public GH_Boolean() { }
        public GH_Boolean(bool value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Boolean";
        public override string TypeDescription => "A boolean value";
        public override IGH_Goo Duplicate() => new GH_Boolean(m_value);
        public override bool CastTo<Q>(ref Q target)
        {
            if (typeof(Q) == typeof(double)) { target = (Q)(object)(m_value ? 1.0 : 0.0); return true; }
            return base.CastTo(ref target);
        }
        public override bool CastFrom(object source)
        {
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (source is string s && bool.TryParse(s, out var b)) { m_value = b; return true; }
            if (!ToDouble(source, out var d)) return false;
            m_value = d != 0;
            return true;
        }
    }

    public partial class GH_String : GH_Goo<string>
    {
        public GH_String() { }
        public GH_String(string value) : base(value) { }
        public override bool IsValid => m_value != null;
        public override string TypeName => "Text";
        public override string TypeDescription => "A string of characters";
        public override IGH_Goo Duplicate() => new GH_String(m_value);
        public override bool CastFrom(object source)
        {
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (source == null) return false;
            m_value = source is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : source.ToString();
            return true;
        }
    }

    public partial class GH_Interval : GH_Goo<Interval>
    {
        public GH_Interval() { }
        public GH_Interval(Interval value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Domain";
        public override string TypeDescription => "A numeric domain";
        public override IGH_Goo Duplicate() => new GH_Interval(m_value);
        public override string ToString() => $"{Format(m_value.T0)} To {Format(m_value.T1)}";
        private static string Format(double x) => x.ToString(CultureInfo.InvariantCulture);
        public override bool CastFrom(object source)
        {
            if (base.CastFrom(source)) return true;
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (source is string s)
            {
                var parts = s.Split(new[] { "To" }, StringSplitOptions.None);
                if (parts.Length == 2 && ToDouble(parts[0].Trim(), out var a) && ToDouble(parts[1].Trim(), out var b))
                { m_value = new Interval(a, b); return true; }
                return false;
            }
            if (!ToDouble(source, out var d)) return false;
            m_value = new Interval(0, d);
            return true;
        }
    }

    public partial class GH_Point : GH_GeometricGoo<Point3d>
    {
        public GH_Point() { }
        public GH_Point(Point3d value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Point";
        public override string TypeDescription => "A 3D point";
        public override IGH_Goo Duplicate() => new GH_Point(m_value);
        public override string ToString() => "{" + m_value + "}";
        public override bool CastFrom(object source)
        {
            if (base.CastFrom(source)) return true;
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (source is Vector3d v) { m_value = new Point3d(v); return true; }
            return false;
        }
        public override bool CastTo<Q>(ref Q target)
        {
            if (typeof(Q) == typeof(Vector3d)) { target = (Q)(object)new Vector3d(m_value); return true; }
            return base.CastTo(ref target);
        }
    }

    public partial class GH_Vector : GH_Goo<Vector3d>
    {
        public GH_Vector() { }
        public GH_Vector(Vector3d value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Vector";
        public override string TypeDescription => "A 3D vector";
        public override IGH_Goo Duplicate() => new GH_Vector(m_value);
        public override string ToString() => "{" + m_value + "}";
        public override bool CastFrom(object source)
        {
            if (base.CastFrom(source)) return true;
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (source is Point3d p) { m_value = new Vector3d(p); return true; }
            return false;
        }
        public override bool CastTo<Q>(ref Q target)
        {
            if (typeof(Q) == typeof(Point3d)) { target = (Q)(object)new Point3d(m_value); return true; }
            return base.CastTo(ref target);
        }
    }

    public partial struct Complex
    {
        public Complex(double real, double imaginary) { Real = real; Imaginary = imaginary; }
        public double Real { get; set; }
        public double Imaginary { get; set; }
        public override string ToString() =>
            Real.ToString(CultureInfo.InvariantCulture) + (Imaginary < 0 ? "-" : "+") + Math.Abs(Imaginary).ToString(CultureInfo.InvariantCulture) + "i";
    }

    public partial struct UVInterval
    {
        public UVInterval(Interval u, Interval v) { U = u; V = v; }
        public Interval U { get; set; }
        public Interval V { get; set; }
        public override string ToString() => $"u:{U.T0} To {U.T1} v:{V.T0} To {V.T1}";
    }

    public partial class GH_Colour : GH_Goo<Color>
    {
        public GH_Colour() { }
        public GH_Colour(Color value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Colour";
        public override string TypeDescription => "An ARGB colour";
        public override IGH_Goo Duplicate() => new GH_Colour(m_value);
        public override string ToString() => $"{m_value.A},{m_value.R},{m_value.G},{m_value.B}";
        public override bool CastFrom(object source)
        {
            if (base.CastFrom(source)) return true;
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (!(source is string s)) return false;
            var parts = s.Split(',');
            if (parts.Length >= 3 && parts.All(x => int.TryParse(x, out _)))
            {
                var c = parts.Select(int.Parse).ToArray();
                m_value = c.Length == 4 ? Color.FromArgb(c[0], c[1], c[2], c[3]) : Color.FromArgb(c[0], c[1], c[2]);
                return true;
            }
            m_value = Color.FromName(s);
            return m_value.IsKnownColor;
        }
    }

    public partial class GH_ComplexNumber : GH_Goo<Complex>
    {
        public GH_ComplexNumber() { }
        public GH_ComplexNumber(Complex value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Complex";
        public override string TypeDescription => "A complex number";
        public override IGH_Goo Duplicate() => new GH_ComplexNumber(m_value);
    }

    public partial class GH_Interval2D : GH_Goo<UVInterval>
    {
        public GH_Interval2D() { }
        public GH_Interval2D(UVInterval value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Domain²";
        public override string TypeDescription => "A two-dimensional domain";
        public override IGH_Goo Duplicate() => new GH_Interval2D(m_value);
    }

    public partial class GH_Line : GH_GeometricGoo<Line>
    {
        public GH_Line() { }
        public GH_Line(Line value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Line";
        public override string TypeDescription => "A straight line segment";
        public override IGH_Goo Duplicate() => new GH_Line(m_value);
        public override string ToString() => $"Line {{{m_value.From}}} {{{m_value.To}}}";
    }

    public partial class GH_Plane : GH_GeometricGoo<Plane>
    {
        public GH_Plane() { }
        public GH_Plane(Plane value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Plane";
        public override string TypeDescription => "A plane";
        public override IGH_Goo Duplicate() => new GH_Plane(m_value);
        public override string ToString() => $"Plane {{{m_value.Origin}}} x{{{m_value.XAxis}}} y{{{m_value.YAxis}}}";
    }

    public partial class GH_Circle : GH_GeometricGoo<Circle>
    {
        public GH_Circle() { }
        public GH_Circle(Circle value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Circle";
        public override string TypeDescription => "A circle";
        public override IGH_Goo Duplicate() => new GH_Circle(m_value);
        public override string ToString() => $"Circle {{{m_value.Center}}} R={RhinoFormat(m_value.Radius)}";
        internal static string RhinoFormat(double x) => x.ToString("0.####", CultureInfo.InvariantCulture);
    }

    public partial class GH_Arc : GH_GeometricGoo<Arc>
    {
        public GH_Arc() { }
        public GH_Arc(Arc value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Arc";
        public override string TypeDescription => "A circular arc";
        public override IGH_Goo Duplicate() => new GH_Arc(m_value);
        public override string ToString() => $"Arc {{{m_value.StartPoint}}} {{{m_value.MidPoint}}} {{{m_value.EndPoint}}}";
    }

    public partial class GH_Rectangle : GH_GeometricGoo<Rectangle3d>
    {
        public GH_Rectangle() { }
        public GH_Rectangle(Rectangle3d value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Rectangle";
        public override string TypeDescription => "A rectangle";
        public override IGH_Goo Duplicate() => new GH_Rectangle(m_value);
        public override string ToString() => $"Rectangle {{{m_value.Corner(0)}}} {{{m_value.Corner(2)}}}";
    }

    public partial class GH_Box : GH_GeometricGoo<Box>
    {
        public GH_Box() { }
        public GH_Box(Box value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Box";
        public override string TypeDescription => "A box";
        public override IGH_Goo Duplicate() => new GH_Box(m_value);
        public override string ToString() => $"Box {m_value.BoundingBox}";
        public override bool CastFrom(object source)
        {
            if (base.CastFrom(source)) return true;
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (source is Brep brep) source = brep.GetBoundingBox(true);
            if (!(source is BoundingBox b)) return false;
            m_value = new Box(b);
            return true;
        }
    }

    public partial class GH_Transform : GH_Goo<Transform>
    {
        public GH_Transform() { }
        public GH_Transform(Transform value) : base(value) { }
        public override bool IsValid => true;
        public override string TypeName => "Transform";
        public override string TypeDescription => "A 4x4 transformation";
        public override IGH_Goo Duplicate() => new GH_Transform(m_value);
    }

    public partial class GH_Curve : GH_GeometricGoo<Curve>
    {
        public GH_Curve() { }
        public GH_Curve(Curve value) : base(value) { }
        public override bool IsValid => m_value != null;
        public override string TypeName => "Curve";
        public override string TypeDescription => "A curve";
        public override IGH_Goo Duplicate() => new GH_Curve(m_value?.DuplicateCurve());
        public override string ToString() => m_value == null ? "Null" :
            $"Curve {{{m_value.PointAtStart}}} .. {{{m_value.PointAtEnd}}} L={GH_Circle.RhinoFormat(m_value.GetLength())}";
        public override bool CastFrom(object source)
        {
            if (base.CastFrom(source)) return true;
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            switch (source)
            {
                case Line l: m_value = new LineCurve(l); return true;
                case Polyline p: m_value = new PolylineCurve(p); return true;
                case Rectangle3d r: m_value = new PolylineCurve(r.ToPolyline()); return true;
                case Circle c: m_value = new ArcCurve(c); return true;
                case Arc a: m_value = new ArcCurve(a); return true;
                default: return false;
            }
        }
    }

    public partial class GH_Mesh : GH_GeometricGoo<Mesh>
    {
        public GH_Mesh() { }
        public GH_Mesh(Mesh value) : base(value) { }
        public override bool IsValid => m_value != null;
        public override string TypeName => "Mesh";
        public override string TypeDescription => "A polygon mesh";
        public override IGH_Goo Duplicate() => new GH_Mesh((Mesh)m_value?.Duplicate());
        public override string ToString() => m_value == null ? "Null" : $"Mesh V={m_value.Vertices.Count} F={m_value.Faces.Count}";
    }

    public partial class GH_Surface : GH_GeometricGoo<Brep>
    {
        public GH_Surface() { }
        public GH_Surface(Brep value) : base(value) { }
        public GH_Surface(Surface value) : base(Brep.CreateFromSurface(value)) { }
        public override bool IsValid => m_value != null;
        public override string TypeName => "Surface";
        public override string TypeDescription => "A surface";
        public override IGH_Goo Duplicate() => new GH_Surface((Brep)m_value?.Duplicate());
        public override string ToString() => m_value == null ? "Null" : $"Surface {m_value.GetBoundingBox(true)}";
        public override bool CastFrom(object source)
        {
            if (base.CastFrom(source)) return true;
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (source is Rectangle3d r) source = NurbsSurface.CreateFromCorners(r.Corner(0), r.Corner(1), r.Corner(2), r.Corner(3));
            if (!(source is Surface s)) return false;
            m_value = Brep.CreateFromSurface(s);
            return true;
        }
    }

    public partial class GH_Brep : GH_GeometricGoo<Brep>
    {
        public GH_Brep() { }
        public GH_Brep(Brep value) : base(value) { }
        public override bool IsValid => m_value != null;
        public override string TypeName => "Brep";
        public override string TypeDescription => "A boundary representation";
        public override IGH_Goo Duplicate() => new GH_Brep((Brep)m_value?.Duplicate());
        public override string ToString() => m_value == null ? "Null" : $"Brep F={m_value.Surfaces.Count} {m_value.GetBoundingBox(true)}";
        public override bool CastFrom(object source)
        {
            if (base.CastFrom(source)) return true;
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (!(source is Surface s)) return false;
            m_value = Brep.CreateFromSurface(s);
            return true;
        }
    }

    /// <summary>Any other object, as a generic parameter carries it.</summary>
    public partial class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper() { }
        public GH_ObjectWrapper(object value) : base(value) { }
        public override bool IsValid => m_value != null;
        public override string TypeName => m_value == null ? "Null" : m_value.GetType().Name;
        public override string TypeDescription => "A wrapped object";
        public override IGH_Goo Duplicate() => new GH_ObjectWrapper(m_value);
        public override bool CastFrom(object source)
        {
            m_value = source is IGH_Goo goo ? goo.ScriptVariable() : source;
            return true;
        }

        /// <summary>Adds the wrapped geometry to the document; false when it is not geometry.</summary>
        public bool BakeGeometry(Rhino.RhinoDoc doc, Rhino.DocObjects.ObjectAttributes att, out Guid obj_guid)
        {
            obj_guid = Guid.Empty;
            return Bake(m_value, doc, att, ref obj_guid);
        }

        /// <summary>Adds a point, line, circle, arc, rectangle (as a polyline) or geometry object to the document.</summary>
        internal static bool Bake(object value, Rhino.RhinoDoc doc, Rhino.DocObjects.ObjectAttributes att, ref Guid obj_guid)
        {
            switch (value)
            {
                case Point3d p: obj_guid = doc.Objects.AddPoint(p, att); return true;
                case Line l: obj_guid = doc.Objects.AddLine(l, att); return true;
                case Circle c: obj_guid = doc.Objects.AddCircle(c, att); return true;
                case Arc a: obj_guid = doc.Objects.AddCurve(new ArcCurve(a), att); return true;
                case Rectangle3d r: obj_guid = doc.Objects.AddCurve(new PolylineCurve(r.ToPolyline()), att); return true;
                case GeometryBase g: obj_guid = doc.Objects.Add(g, att); return true;
                default: return false;
            }
        }
    }
}

namespace Grasshopper.Kernel
{
    using Grasshopper.Kernel.Types;

    public static partial class GH_Convert
    {
        /// <summary>The goo Grasshopper wraps a plain value in.</summary>
        public static IGH_Goo ToGoo(object data)
        {
            switch (data)
            {
                case null: return null;
                case IGH_Goo goo: return goo;
                case double d: return new GH_Number(d);
                case int i: return new GH_Integer(i);
                case bool b: return new GH_Boolean(b);
                case string s: return new GH_String(s);
                case Point3d p: return new GH_Point(p);
                case Vector3d v: return new GH_Vector(v);
                case Interval iv: return new GH_Interval(iv);
                case Color c: return new GH_Colour(c);
                case Complex c: return new GH_ComplexNumber(c);
                case UVInterval uv: return new GH_Interval2D(uv);
                case Line l: return new GH_Line(l);
                case Plane p: return new GH_Plane(p);
                case Circle c: return new GH_Circle(c);
                case Arc a: return new GH_Arc(a);
                case Rectangle3d r: return new GH_Rectangle(r);
                case Box b: return new GH_Box(b);
                case Transform t: return new GH_Transform(t);
                case Curve c: return new GH_Curve(c);
                case Polyline p: return new GH_Curve(new PolylineCurve(p));
                case Mesh m: return new GH_Mesh(m);
                case Brep b: return b.Surfaces.Count == 1 ? (IGH_Goo)new GH_Surface(b) : new GH_Brep(b);
                case Surface s: return new GH_Surface(s);
                default: return new GH_ObjectWrapper(data);
            }
        }
    }
}
