// Stand-in for Grasshopper, written for Heteroptera: a colour gradient, as the attractors colour their preview points.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Grasshopper.GUI.Gradient
{
    public partial class GH_Gradient
    {
        private readonly List<KeyValuePair<double, Color>> _grips = new List<KeyValuePair<double, Color>>();

        public void AddGrip(double parameter, Color colour)
        {
            _grips.Add(new KeyValuePair<double, Color>(parameter, colour));
            _grips.Sort((a, b) => a.Key.CompareTo(b.Key));
        }

        /// <summary>A ramp from cold (dark) to hot (light).</summary>
        public static GH_Gradient Heat()
        {
            var g = new GH_Gradient();
            g.AddGrip(0.0, Color.FromArgb(40, 0, 0));
            g.AddGrip(0.4, Color.FromArgb(200, 30, 0));
            g.AddGrip(0.8, Color.FromArgb(255, 200, 0));
            g.AddGrip(1.0, Color.FromArgb(255, 255, 220));
            return g;
        }

        /// <summary>The colour at the parameter, blended linearly between the two grips around it.</summary>
        public Color ColourAt(double t)
        {
            if (_grips.Count == 0) return Color.Black;
            if (double.IsNaN(t) || t <= _grips[0].Key) return _grips[0].Value;
            if (t >= _grips[_grips.Count - 1].Key) return _grips[_grips.Count - 1].Value;
            var i = _grips.FindLastIndex(g => g.Key <= t);
            var a = _grips[i]; var b = _grips[i + 1];
            var f = (t - a.Key) / (b.Key - a.Key);
            int Mix(int x, int y) => (int)Math.Round(x + (y - x) * f);
            return Color.FromArgb(Mix(a.Value.A, b.Value.A), Mix(a.Value.R, b.Value.R), Mix(a.Value.G, b.Value.G), Mix(a.Value.B, b.Value.B));
        }
    }
}
