// Stand-in for RhinoCommon, written for Heteroptera: the geometry the Rhino tools add to the document: text
// entities, text dots, points, hatches, and breps made from boxes. Text is measured as a monospace text (each
// character 0.6 of the height wide); a hatch is bounded by one closed planar curve and draws its pattern's
// lines clipped to that boundary.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    public enum TextJustification
    {
        TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight
    }

    /// <summary>A text on a plane; the plane's origin is the point its justification names.</summary>
    public partial class TextEntity : GeometryBase
    {
        public Plane Plane { get; set; } = Plane.WorldXY;
        public string PlainText { get; set; } = "";
        /// <summary>The text; the stand-in keeps no formatting, so it is the plain text.</summary>
        public string Text { get => PlainText; set => PlainText = value; }
        public TextJustification Justification { get; set; } = TextJustification.BottomLeft;
        public double TextHeight { get; set; } = 1;
        public Font Font { get; set; }
        public int FontIndex { get; set; }
        public bool MaskEnabled { get; set; }
        public bool MaskUsesViewportColor { get; set; }
        public double MaskOffset { get; set; }

        /// <summary>Width and height of a text of that height: 0.6 of the height a character, 1.6 heights a line.</summary>
        internal static void Measure(string text, double height, out double width, out double depth)
        {
            var lines = (text ?? "").Split('\n');
            width = 0.6 * height * lines.Max(l => l.Length);
            depth = height * (1 + 1.6 * (lines.Length - 1));
        }

        /// <summary>The four corners of the text's box on its plane.</summary>
        private Point3d[] Corners()
        {
            Measure(PlainText, TextHeight, out var w, out var h);
            var j = (int)Justification;
            var x = j % 3 == 0 ? 0 : j % 3 == 1 ? -w / 2 : -w;
            var y = j / 3 == 2 ? 0 : j / 3 == 1 ? -h / 2 : -h;
            var p = Plane;
            return new[] { p.PointAt(x, y), p.PointAt(x + w, y), p.PointAt(x + w, y + h), p.PointAt(x, y + h) };
        }

        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(Corners());
        /// <summary>The box of the text in the coordinates of the plane.</summary>
        public BoundingBox GetBoundingBox(Plane plane) => new BoundingBox(Corners().Select(c =>
        {
            plane.ClosestParameter(c, out var u, out var v);
            return new Point3d(u, v, plane.DistanceTo(c));
        }));
        public override bool Transform(Transform xform)
        {
            var p = Plane;
            p.Transform(xform);
            Plane = p;
            return true;
        }
        public override GeometryBase Duplicate() => (TextEntity)MemberwiseClone();
    }

    /// <summary>A text shown at a point, facing the view.</summary>
    public partial class TextDot : GeometryBase
    {
        public TextDot(string text, Point3d location) { Text = text; Point = location; }
        public string Text { get; set; }
        public Point3d Point { get; set; }
        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(new[] { Point });
        public override bool Transform(Transform xform) { Point = xform * Point; return true; }
        public override GeometryBase Duplicate() => new TextDot(Text, Point);
    }

    /// <summary>A point object.</summary>
    public partial class Point : GeometryBase
    {
        public Point(Point3d location) { Location = location; }
        public Point3d Location { get; set; }
        public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(new[] { Location });
        public override bool Transform(Transform xform) { Location = xform * Location; return true; }
        public override GeometryBase Duplicate() => new Point(Location);
    }

    /// <summary>A planar region bounded by a closed curve, filled with a hatch pattern of the document.</summary>
    public partial class Hatch : GeometryBase
    {
        private Curve _boundary;
        private Plane _plane;

        public int PatternIndex { get; set; }
        public double PatternRotation { get; set; }
        public double PatternScale { get; set; } = 1;

        /// <summary>One hatch for each closed curve that lies in a plane (within the tolerance).</summary>
        public static Hatch[] Create(IEnumerable<Curve> curves, int hatchPatternIndex, double rotationRadians, double scale, double tolerance)
        {
            var hatches = new List<Hatch>();
            foreach (var curve in curves)
            {
                if (curve == null || !curve.IsClosed) continue;
                var points = Outline(curve);
                Plane.FitPlaneToPoints(points, out var fit);
                if (points.Any(p => Math.Abs(fit.DistanceTo(p)) > Math.Max(tolerance, RhinoMath.SqrtEpsilon))) continue;
                var normal = fit.ZAxis;
                if (normal.Z < 0 || (normal.Z == 0 && normal.X + normal.Y < 0)) normal = -normal;
                var x = Vector3d.XAxis - (Vector3d.XAxis * normal) * normal;
                if (x.Length < 1e-9) x = Vector3d.YAxis - (Vector3d.YAxis * normal) * normal;
                // the world origin projected on the curve's plane: the pattern's lines start from there
                var origin = Point3d.Origin + ((fit.Origin - Point3d.Origin) * normal) * normal;
                hatches.Add(new Hatch
                {
                    _boundary = curve.DuplicateCurve(),
                    _plane = new Plane(origin, x, Vector3d.CrossProduct(normal, x)),
                    PatternIndex = hatchPatternIndex,
                    PatternRotation = rotationRadians,
                    PatternScale = scale
                });
            }
            return hatches.ToArray();
        }

        /// <summary>Points around the curve, its polyline corners or dense samples.</summary>
        private static List<Point3d> Outline(Curve curve) =>
            curve.TryGetPolyline(out var polyline) ? polyline.ToList() : curve.SampleParameters().Select(curve.PointAt).ToList();

        /// <summary>What a viewport draws: the boundary; for a line pattern its lines clipped to the boundary, for a
        /// solid fill a face through the boundary's extent (a trimmed face is not rebuilt).</summary>
        public void CreateDisplayGeometry(HatchPattern pattern, double patternScale, out Curve[] bounds, out Line[] lines, out Brep solidBrep)
        {
            bounds = new[] { _boundary.DuplicateCurve() };
            solidBrep = null;
            var uv = Outline(_boundary).Select(p => { _plane.ClosestParameter(p, out var u, out var v); return new[] { u, v }; }).ToList();
            if (pattern.FillType == HatchPatternFillType.Solid)
            {
                double u0 = uv.Min(p => p[0]), u1 = uv.Max(p => p[0]), v0 = uv.Min(p => p[1]), v1 = uv.Max(p => p[1]);
                solidBrep = Brep.CreateFromSurface(NurbsSurface.CreateFromCorners(
                    _plane.PointAt(u0, v0), _plane.PointAt(u1, v0), _plane.PointAt(u1, v1), _plane.PointAt(u0, v1)));
                lines = new Line[0];
                return;
            }
            var result = new List<Line>();
            foreach (var family in pattern.Lines)
            {
                var angle = family.Key + PatternRotation;
                var spacing = family.Value * PatternScale * patternScale;
                double c = Math.Cos(angle), s = Math.Sin(angle);
                // the outline in coordinates along (a) and across (b) the pattern's lines
                var ab = uv.Select(p => new[] { p[0] * c + p[1] * s, -p[0] * s + p[1] * c }).ToList();
                if (ab[0][0] != ab[ab.Count - 1][0] || ab[0][1] != ab[ab.Count - 1][1]) ab.Add(ab[0]);
                double bMin = ab.Min(p => p[1]), bMax = ab.Max(p => p[1]);
                if (spacing <= 0 || (bMax - bMin) / spacing > 1000) continue;
                for (var k = Math.Ceiling(bMin / spacing); k * spacing <= bMax; k++)
                {
                    var b = k * spacing;
                    var crossings = new List<double>();
                    for (var i = 0; i + 1 < ab.Count; i++)
                    {
                        double[] p = ab[i], q = ab[i + 1];
                        if ((p[1] <= b) == (q[1] <= b)) continue;
                        crossings.Add(p[0] + (b - p[1]) / (q[1] - p[1]) * (q[0] - p[0]));
                    }
                    crossings.Sort();
                    for (var i = 0; i + 1 < crossings.Count; i += 2)
                        result.Add(new Line(
                            _plane.PointAt(crossings[i] * c - b * s, crossings[i] * s + b * c),
                            _plane.PointAt(crossings[i + 1] * c - b * s, crossings[i + 1] * s + b * c)));
                }
            }
            lines = result.ToArray();
        }

        public override BoundingBox GetBoundingBox(bool accurate) => _boundary.GetBoundingBox(accurate);
        public override bool Transform(Transform xform)
        {
            _boundary.Transform(xform);
            _plane.Transform(xform);
            return true;
        }
        public override GeometryBase Duplicate() => new Hatch
        {
            _boundary = _boundary.DuplicateCurve(), _plane = _plane,
            PatternIndex = PatternIndex, PatternRotation = PatternRotation, PatternScale = PatternScale
        };
    }

    public partial class Brep
    {
    }
}

namespace Rhino.Geometry
{
    public partial struct Point3d
    {
        public static explicit operator Vector3d(Point3d point) => new Vector3d(point);
    }
}
