/*
 * Turns a line into a cubic Bezier curve between the same end points, bent by a plane. The bend
 * either heads toward the plane origin, used as a point, or follows one of its axes, used as a
 * direction. The integer mode picks the plane source and so one of the two OrganicDraw overloads.
 * Both overloads fall back to the straight line when the chosen direction nearly matches the
 * line's own unit tangent.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Heteroptera.Properties;
using Rhino.Geometry;

namespace Heteroptera
{
    public class Geometry_OrganicLine : GH_Component
    {
        private const double Factor = 0.5;
        static readonly string[] modes = { "Polar", "X-Axis", "Y-Axis", "Normal" };
        public Geometry_OrganicLine()
            : base("Directional Curve", "DireCurve", "Convert a line to a directional curve based on a plane", Resources.HeteroTitle, Resources.GeoSub)
        {
        }

        public override GH_Exposure Exposure => HExposure.EXP_sweeps;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddLineParameter("Line", "L", "Line to create a curve from", GH_ParamAccess.item);
            pManager.AddPlaneParameter("Plane", "P", "A plane from which the direction is obtained", GH_ParamAccess.item, Plane.WorldXY);
            var i = pManager.AddIntegerParameter("Direction", "D", "A choice number, based on which the the vector is gotten from the plan", GH_ParamAccess.item, 0);
            if (pManager[i] is Param_Integer p) for (var j = 0; j < 4; j++) p.AddNamedValue(modes[j], j);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddCurveParameter("Curve", "C", "Result Curve", GH_ParamAccess.item);
        }

        /// <summary>
        /// The control points are p1, p1+v1, p2+v2 and p2, so the second handle is given relative
        /// to the end point.
        /// </summary>
        static Curve Bezier(Point3d p1, Vector3d v1, Point3d p2, Vector3d v2) => new BezierCurve(new[] { p1, p1 + v1, p2 + v2, p2 }).ToNurbsCurve();

        public static Curve OrganicDraw(Line line, Point3d point)
        {
            var toPoint = point - line.From;
            toPoint.Unitize();
            if (line.UnitTangent.EpsilonEquals(toPoint, 0.05)) return line.ToNurbsCurve();
            var n1 = point - line.From;
            var n2 = line.To - point;
            // k is half the difference of the two leg lengths. Line (0,0,0)-(10,0,0) with point
            // (0,5,0) gives (5 - 11.18)*0.5 ≈ -3.09, and a negative k points both handles opposite
            // to their legs.
            var k = (n1.Length - n2.Length) * Factor;
            n1.Unitize();
            n2.Unitize();
            return Bezier(line.From, n1*k, line.To, n2*k);
        }
        public static Curve OrganicDraw(Line line, Vector3d v)
        {
            v.Unitize();
            if (line.UnitTangent.EpsilonEquals(v, 0.05)) return line.ToNurbsCurve();
            // Vector3d * Vector3d is the dot product, so the handle length follows how far the
            // line runs along v. Line (0,0,0)-(10,0,0) with v (1,1,0) gives 7.07 and the handle
            // (2.5,2.5,0), mirrored at the end for an S shape; a perpendicular v gives zero
            // handles.
            var projection = line.Direction * v;
            var n1 = projection * Factor * v;
            return Bezier(line.From, n1, line.To, -n1);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Line line = Line.Unset;
            var pln = Plane.Unset;
            var mode = 0;
            DA.GetData(0, ref line);
            DA.GetData(1, ref pln);
            DA.GetData(2, ref mode);
            // Wraps non-negative choices into 0–3, so 5 selects X-Axis.
            mode %= 4;
            Message = modes[mode];
            DA.SetData(0, mode switch
            {
                0 => OrganicDraw(line, pln.Origin),
                1 => OrganicDraw(line, pln.XAxis),
                2 => OrganicDraw(line, pln.YAxis),
                3 => OrganicDraw(line, pln.Normal),
                _ => throw new InvalidOperationException()
            });
        }
        protected override Bitmap Icon => Resources.g_Curcd;

        public override Guid ComponentGuid => new Guid("0f03372f-1f18-4488-b4ad-f011add62251");
    }
}
