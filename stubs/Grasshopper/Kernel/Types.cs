// Stand-in for Grasshopper, written for Heteroptera: the goo types (Grasshopper's wrapped values) and their
// casting between the common types, as parameters use it when data flows along wires.
using System;
using System.Globalization;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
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

    public abstract class GH_Goo<T> : IGH_Goo
    {
        public T m_value;
        protected GH_Goo() { }
        protected GH_Goo(T value) { m_value = value; }
        public virtual T Value { get => m_value; set => m_value = value; }
        public virtual bool IsValid => m_value != null;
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

    public class GH_Number : GH_Goo<double>
    {
        public GH_Number() { }
        public GH_Number(double value) : base(value) { }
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
            return base.CastTo(ref target);
        }
    }

    public class GH_Integer : GH_Goo<int>
    {
        public GH_Integer() { }
        public GH_Integer(int value) : base(value) { }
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

    public class GH_Boolean : GH_Goo<bool>
    {
        public GH_Boolean() { }
        public GH_Boolean(bool value) : base(value) { }
        public override string TypeName => "Boolean";
        public override string TypeDescription => "A boolean value";
        public override IGH_Goo Duplicate() => new GH_Boolean(m_value);
        public override bool CastFrom(object source)
        {
            if (source is IGH_Goo goo) source = goo.ScriptVariable();
            if (source is string s && bool.TryParse(s, out var b)) { m_value = b; return true; }
            if (!ToDouble(source, out var d)) return false;
            m_value = d != 0;
            return true;
        }
    }

    public class GH_String : GH_Goo<string>
    {
        public GH_String() { }
        public GH_String(string value) : base(value) { }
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

    public class GH_Interval : GH_Goo<Interval>
    {
        public GH_Interval() { }
        public GH_Interval(Interval value) : base(value) { }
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

    public class GH_Point : GH_Goo<Point3d>
    {
        public GH_Point() { }
        public GH_Point(Point3d value) : base(value) { }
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

    public class GH_Vector : GH_Goo<Vector3d>
    {
        public GH_Vector() { }
        public GH_Vector(Vector3d value) : base(value) { }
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

    /// <summary>Any other object, as a generic parameter carries it.</summary>
    public class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper() { }
        public GH_ObjectWrapper(object value) : base(value) { }
        public override string TypeName => m_value == null ? "Null" : m_value.GetType().Name;
        public override string TypeDescription => "A wrapped object";
        public override IGH_Goo Duplicate() => new GH_ObjectWrapper(m_value);
        public override bool CastFrom(object source)
        {
            m_value = source is IGH_Goo goo ? goo.ScriptVariable() : source;
            return true;
        }
    }
}

namespace Grasshopper.Kernel
{
    using Grasshopper.Kernel.Types;

    public static class GH_Convert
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
                default: return new GH_ObjectWrapper(data);
            }
        }
    }
}
