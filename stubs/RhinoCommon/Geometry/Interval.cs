// Stand-in for RhinoCommon, written for Heteroptera: Rhino's numeric domain with its real math.
using System;

namespace Rhino.Geometry
{
    public partial struct Interval : IEquatable<Interval>
    {
        private double _t0, _t1;
        public Interval(double t0, double t1) { _t0 = t0; _t1 = t1; }
        public double T0 { get => _t0; set => _t0 = value; }
        public double T1 { get => _t1; set => _t1 = value; }
        public static Interval Unset => new Interval(RhinoMath.UnsetValue, RhinoMath.UnsetValue);
        public double Min => Math.Min(_t0, _t1);
        public double Max => Math.Max(_t0, _t1);
        public double Mid => 0.5 * (_t0 + _t1);
        public double Length => _t1 - _t0;
        public bool IsValid => RhinoMath.IsValidDouble(_t0) && RhinoMath.IsValidDouble(_t1);
        public bool IsIncreasing => IsValid && _t0 < _t1;
        public bool IsDecreasing => IsValid && _t0 > _t1;
        public bool IsSingleton => IsValid && _t0 == _t1;
        public void MakeIncreasing() { if (IsDecreasing) Swap(); }
        public void Swap() { var t = _t0; _t0 = _t1; _t1 = t; }
        public bool IncludesParameter(double t) => IncludesParameter(t, false);
        public bool IncludesParameter(double t, bool strict) =>
            IsValid && (strict ? Min < t && t < Max : Min <= t && t <= Max);
        public bool IncludesInterval(Interval other) => IncludesParameter(other._t0) && IncludesParameter(other._t1);
        public void Grow(double value)
        {
            if (!RhinoMath.IsValidDouble(value)) return;
            if (IsDecreasing) { Swap(); Grow(value); Swap(); return; }
            if (value < _t0) _t0 = value;
            if (value > _t1) _t1 = value;
        }
        public double ParameterAt(double normalized) => (1 - normalized) * _t0 + normalized * _t1;
        public double NormalizedParameterAt(double t) => _t0 == _t1 ? RhinoMath.UnsetValue : (t - _t0) / (_t1 - _t0);
        public static bool operator ==(Interval a, Interval b) => a.Equals(b);
        public static bool operator !=(Interval a, Interval b) => !a.Equals(b);
        public bool Equals(Interval o) => _t0 == o._t0 && _t1 == o._t1;
        public override bool Equals(object obj) => obj is Interval i && Equals(i);
        public override int GetHashCode() => _t0.GetHashCode() ^ (_t1.GetHashCode() * 397);
        public override string ToString() => $"{RhinoMath.Format(_t0)},{RhinoMath.Format(_t1)}";
    }
}
