/*
 * Makes MetaVector, a set of vectors, usable as Grasshopper data and lets users pick such sets in
 * the Rhino viewport. GH_MetaVector wraps one MetaVector. It turns a single vector, or anything
 * Grasshopper can convert to one, into a one-element set, and it turns a set back into one
 * averaged vector. MetavectorParam stores these wrappers, and its prompts run GetVectors.
 * GetVectors repeats a VectorGetter pick until Enter ends the set or a cancel discards it. Every
 * vector in a session starts from one shared start point and is previewed as an arrow.
 */
using System.Drawing;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Heteroptera.Properties;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Heteroptera
{

    public class GH_MetaVector : GH_Goo<MetaVector>
    {
        /// <summary>
        /// Wraps the same MetaVector instance in a new wrapper; an empty wrapper gives an empty
        /// one.
        /// </summary>
        public override IGH_Goo Duplicate()
        {
            return Value == null ? new GH_MetaVector() : new GH_MetaVector(Value);
        }

        public GH_MetaVector(MetaVector metavector)
            {Value = metavector;}
        public GH_MetaVector() { }

        /// <summary>
        /// Tries conversions from most to least direct. A MetaVector is stored as is and a
        /// GH_Vector becomes a one-element set. Anything else goes through GH_Vector's own
        /// conversion, so whatever it accepts also becomes a one-element set. Null or unconvertible
        /// input returns false and leaves Value unchanged.
        /// </summary>
        public override bool CastFrom(object source)
        {
            if (source == null) return false;

            if (source is MetaVector v)
            {
                Value = v;
                return true;
            }

            if (source is GH_Vector vector)
            {
                Value = new MetaVector(new [] {vector.Value});
                return true;
            }

            var guest = new GH_Vector();
            if (guest.CastFrom(source))
            {
                Value = new MetaVector(new [] {guest.Value});
                return true;
            }

            return false;
        }

        /// <summary>
        /// The order of these checks matters: any target that can hold a MetaVector, object
        /// included, gets the set itself. Vector targets get Average, which points along the summed
        /// direction and has the mean element length.
        /// </summary>
        public override bool CastTo<Q>(ref Q target)
        {
            if (typeof(Q).IsAssignableFrom(typeof(MetaVector)))
            {
                target = (Q)(object)Value;
                return true;
            }

            if (typeof(Q).IsAssignableFrom(typeof(GH_Vector)))
            {
                var restrained = new GH_Vector(Value.Average());
                target = (Q)(object)restrained;
                return true;
            }

            return false;
        }

        public override string ToString() => Value?.ToString() ?? "Empty Constrain";

        //Attributes
        public override bool IsValid => Value != null && Value.Elements.Length != 0;
        public override string TypeName => Resources.gn_MetaV;
        public override string TypeDescription => Resources.gn_MetaV + " constrain";
    }

    public class MetavectorParam : GH_PersistentParam<GH_MetaVector>
    {
        public MetavectorParam() : base(new GH_InstanceDescription(Resources.gn_MetaV, Resources.gn_MetaV, $"{ Resources.gn_MetaV} Constrain", "Params", "Geometry")){}

        public override System.Guid ComponentGuid => new System.Guid("{73E3BACF-9809-4593-B4EC-3A799168CCA7}");
        protected override Bitmap Icon => Resources.p_MetaVector;

        /// <summary>
        /// A cancelled session returns null, leaving value untouched. A session ended with Enter
        /// before any pick still returns cancel, and one or more picked vectors return success.
        /// </summary>
        protected override GH_GetterResult Prompt_Singular(ref GH_MetaVector value)
        {
            var vecs = GetVectors()?.Select(i=>i.Value).ToList();
            if (vecs == null) return GH_GetterResult.cancel;
            value = new GH_MetaVector(new MetaVector(vecs));
            return vecs.Count > 0 ? GH_GetterResult.success : GH_GetterResult.cancel;
        }

        /// <summary>
        /// Collects one set per pick session until a session is cancelled or ends empty. That last
        /// session adds nothing, and the result is success even with no sets.
        /// </summary>
        protected override GH_GetterResult Prompt_Plural(ref System.Collections.Generic.List<GH_MetaVector> values)
        {
            values = new System.Collections.Generic.List<GH_MetaVector>();
            while (true)
            {
                var vecs = GetVectors()?.Select(i => i.Value).ToList();
                if (vecs != null && vecs.Any())
                    values.Add(new GH_MetaVector(new MetaVector(vecs)));
                else break;
            }

            return GH_GetterResult.success;
        }

        /// <summary>
        /// Asks once for a start point, then asks for end points with a fresh VectorGetter per
        /// pick. Enter returns the vectors gathered so far, which may be none. Cancel or any other
        /// result returns null and drops earlier picks. The preview is disposed on every return.
        /// </summary>
        private static System.Collections.Generic.List<GH_Vector> GetVectors()
        {
            System.Collections.Generic.List<GH_Vector> vectors;
            using (GH_PreviewUtil preview = new GH_PreviewUtil(true))
            {
                Point3d p;
                vectors = new System.Collections.Generic.List<GH_Vector>();
                // If p is not a valid point, VectorGetter bases picks at the world origin instead.
                RhinoGet.GetPoint("Vector start point", true, out p);

                while (true)
                {
                    var gp = new VectorGetter("End point of vector", Plane.Unset, p);
                    switch (gp.Get())
                    {
                        case GetResult.Nothing:
                            return vectors;
                        // The names match the options added in VectorGetter; each adds a
                        // length-one world-axis vector drawn from p.
                        case GetResult.Option:
                            switch (gp.Option().EnglishName)
                            {
                                case "Unit_X":
                                    vectors.Add(new GH_Vector(new Vector3d(1.0, 0.0, 0.0)));
                                    preview.AddVector(new Line(p, new Vector3d(1.0, 0.0, 0.0)));
                                    break;
                                case "Unit_Y":
                                    vectors.Add(new GH_Vector(new Vector3d(0.0, 1.0, 0.0)));
                                    preview.AddVector(new Line(p, new Vector3d(0.0, 1.0, 0.0)));
                                    break;
                                case "Unit_Z":
                                    vectors.Add(new GH_Vector(new Vector3d(0.0, 0.0, 1.0)));
                                    preview.AddVector(new Line(p, new Vector3d(0.0, 0.0, 1.0)));
                                    break;
                            }
                            preview.Redraw();
                            break;
                        case GetResult.Point:
                            // The vector is the picked point minus m_base. For example, base
                            // (1,1,0) and pick (4,5,0) give (3,4,0).
                            gp.m_line = new Line(gp.m_base, gp.Point());
                            vectors.Add(new GH_Vector(gp.m_line.Direction));
                            preview.AddVector(gp.m_line);
                            preview.Redraw();
                            break;
                        default:
                            return null;
                    }
                }

            }
        }

        internal class VectorGetter : GetPoint
        {
            internal Point3d m_base;
            internal Line m_line;
            public VectorGetter(string prompt, Plane base_plane, Point3d base_point)
            {
                SetCommandPrompt(prompt);

                // Lets Enter end the pick with GetResult.Nothing, which GetVectors treats as
                // finishing the set.
                AcceptNothing(true);

                // Plane.Unset is not valid, so the calls from GetVectors leave the pick
                // unconstrained.
                if (base_plane.IsValid)
                    Constrain(base_plane,false);

                m_base = (!base_point.IsValid) ? Point3d.Origin : base_point;
                SetBasePoint(m_base, true);

                AddOption("Unit_X");
                AddOption("Unit_Y");
                AddOption("Unit_Z");

                MouseMove += LocalMouseMove;
                DynamicDraw += LocalDynamicDraw;
            }

            void LocalMouseMove(object sender, GetPointMouseEventArgs e)
            {
                m_line = new Line(m_base, e.Point);
            }

            void LocalDynamicDraw(object sender, GetPointDrawEventArgs e)
            {
                e.Display.DrawPoint(m_base, CentralSettings.PreviewPointStyle,3,Color.DarkBlue);
                // m_line only follows the cursor after MouseMove fires, so until it is a valid
                // line just the base point is drawn.
                if (!m_line.IsValid) return;
                e.Display.DrawArrow(m_line, Color.DarkBlue);
            }
        }



    }
}
